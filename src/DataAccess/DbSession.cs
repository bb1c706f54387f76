/*
 * Wraps one provider connection and one prepared command at a time, together with the reader and
 * pending parameters that belong to it. The expected order is Open, then Prepare, then optional
 * AddParameter, AddTypedParameter or SetBehavior calls, then ExecuteQuery or ExecuteNonQuery.
 * Results are read afterwards through GetReader, ReadNext and GetValue, or through
 * GetRowsAffected. Each Prepare discards the previous command, reader, parameters and behavior.
 * QuoteIdentifier, GetSqlTypeName and GetTableNames use provider, so Open must have run first.
 */
using System;
using System.Data;
using System.Data.Common;
namespace DataAccess {
    public class DbSession {
        private DbConnection connection;
        private DbDataReader reader;
        /// <summary>
        /// -1 means no row count; Prepare and Execute reset it, and only a non-query sets it.
        /// </summary>
        private int rowsAffected;
        private DbCommand command;
        private DatabaseProvider provider;
        /// <summary>
        /// Pending parameters for the next Execute. They are bound in list order and cleared by
        /// Prepare and after each execution that returns.
        /// </summary>
        private ItemList<QueryParameter> parameters = new ItemList<QueryParameter>();
        private string connectionString;
        private string providerName;
        private CommandBehavior behavior;
        private DbTransaction transaction = null;
        public DbSession(string providerName, string connectionString) {
            if (connectionString == null) {
                throw new InvalidOperationException("Connection string can not be null.");
            }
            this.connectionString = connectionString;
            this.providerName = providerName;
        }
        public string GetProviderName() {
            return providerName;
        }
        public bool IsClosed() {
            if (connection == null) {
                return true;
            }
            return connection.State == ConnectionState.Closed;
        }
        public void Open() {
            // Does nothing while the connection is already open, so callers may call it before
            // every use.
            if (!IsClosed()) {
                return;
            }
            // A null or empty provider name falls back to the SQLite invariant name. The field is
            // updated so GetProviderName reports the provider actually used.
            if (providerName == null || providerName.Length == 0) {
                providerName = DefaultProvider;
            }
            provider = DatabaseProvider.GetProvider(providerName);
            connection = provider.CreateConnection(connectionString);
            // A provider may hand back a connection that is already open, as SqlDialect does, so
            // Open is only called when the connection is still closed.
            if (connection.State == ConnectionState.Closed) {
                connection.Open();
            }
            ConfigureSqlite();
        }
        private void ConfigureSqlite() {
            if (!SqliteProvider.ProviderInvariantName.ToLower().Equals(GetProviderName().ToLower())) {
                return;
            }
            try {
                ExecuteStatement("PRAGMA journal_mode = OFF;");
                ExecuteStatement("PRAGMA synchronous = OFF;");
                ExecuteStatement("PRAGMA auto_vacuum = 1;");
                ExecuteStatement("PRAGMA count_changes = 0;");
            } catch (Exception) {
            }
        }
        private void ExecuteStatement(string sql) {
            Prepare(sql);
            ExecuteNonQuery();
        }
        public void Commit() {
            if (transaction != null) {
                transaction.Commit();
            }
        }
        public void Rollback() {
            if (transaction != null) {
                transaction.Rollback();
            }
        }
        public void SetBehavior(CommandBehavior behavior) {
            this.behavior = behavior;
        }
        /// <summary>
        /// Releases the reader, command, connection and then transaction, each in its own try so a
        /// failure in one step does not stop the rest. Afterwards IsClosed is true and Open can
        /// start a new connection.
        /// </summary>
        public void ReleaseResources() {
            CloseReader();
            try {
                if (command != null) {
                    command.Dispose();
                    command = null;
                }
            } catch (Exception) {
            }
            try {
                if (connection != null) {
                    connection.Close();
                    connection.Dispose();
                    connection = null;
                }
            } catch (Exception) {
            }
            try {
                if (transaction != null) {
                    transaction.Dispose();
                    transaction = null;
                }
            } catch (Exception) {
            }
        }
        /// <summary>Releases the session once a reader over its result is done with it.</summary>
        public void Release() {
            ReleaseResources();
        }
        public void Prepare(string sql) {
            EnsureOpen();
            CloseReader();
            if (command != null) {
                try {
                    command.Dispose();
                } catch (Exception) {
                }
            }
            parameters.Clear();
            rowsAffected = -1;
            // Behavior returns to Default here, so SetBehavior must be called after Prepare to
            // take effect.
            behavior = CommandBehavior.Default;
            command = connection.CreateCommand();
            command.CommandText = sql;
        }
        /// <summary>
        /// The reader reference is dropped in finally even if Close throws, so the result methods
        /// then report that no result set is available.
        /// </summary>
        private void CloseReader() {
            try {
                try {
                    if (reader != null) {
                        reader.Close();
                    }
                } catch (Exception) {
                }
            } finally {
                reader = null;
            }
        }
        public void ExecuteNonQuery() {
            Execute(false);
        }
        public void ExecuteQuery() {
            Execute(true);
        }
        public void AddTypedParameter(DbType dbType, object value) {
            parameters.Add(new QueryParameter(dbType, value));
        }
        public void AddParameter(QueryParameter parameter) {
            parameters.Add(parameter);
        }
        public IDataReader GetReader() {
            EnsureResultSet();
            return reader;
        }
        private void Execute(bool query) {
            if (command == null) {
                throw new InvalidOperationException("No prepared statement to execute.");
            }
            string prefix = GetParameterPrefix();
            command.Parameters.Clear();
            CloseReader();
            rowsAffected = -1;
            int index = 1;
            for (int i = 0; i < parameters.Size(); i++) {
                QueryParameter parameter = parameters.Get(i);
                object value = provider.ConvertParameterValue(parameter.GetValue(), parameter.GetDbType());
                DbParameter dbParameter = command.CreateParameter();
                if (parameter.HasName()) {
                    dbParameter.ParameterName = prefix + parameter.GetName();
                } else {
                    dbParameter.ParameterName = prefix + "p" + index++;
                }
                dbParameter.DbType = parameter.GetDbType();
                dbParameter.Value = value == null ? DBNull.Value : value;
                command.Parameters.Add(dbParameter);
            }
            if (query) {
                reader = command.ExecuteReader(behavior);
            } else {
                rowsAffected = command.ExecuteNonQuery();
            }
            // Parameters are cleared only after the execute call returns, so running the same
            // command again needs them added again.
            parameters.Clear();
        }
        public int GetFieldCount() {
            EnsureResultSet();
            return reader.FieldCount;
        }
        public bool ReadNext() {
            EnsureResultSet();
            return reader.Read();
        }
        public string GetColumnName(int index) {
            EnsureResultSet();
            return reader.GetName(index);
        }
        public int GetRowsAffected() {
            return rowsAffected;
        }
        public object GetValue(int index) {
            EnsureResultSet();
            return reader.GetValue(index);
        }
        /// <summary>
        /// Returns null or empty names unchanged. When the provider uses prefixed parameters, a
        /// name without whitespace is returned unquoted. Otherwise, embedded closing delimiters are
        /// doubled: under bracket quoting "a]b" becomes "[a]]b]". With no bracket or backtick in
        /// OpenQuote, the double-quote form is used.
        /// </summary>
        public string QuoteIdentifier(string name) {
            if (name == null || name.Length == 0) {
                return name;
            }
            string quote = provider.OpenQuote();
            if (provider.UsesPrefixedParameters() && !ContainsWhitespace(name)) {
                return name;
            }
            if (quote.Contains("[")) {
                return "[" + name.Replace("]", "]]") + "]";
            }
            if (quote.Contains("`")) {
                return "`" + name.Replace("`", "``") + "`";
            }
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }
        private bool ContainsWhitespace(string text) {
            for (int i = 0; i < text.Length; i++) {
                if (char.IsWhiteSpace(text[i])) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// A null or empty type name is treated as "string", and byte and bool share the tiny-int
        /// type. Any type not listed falls through to text of at least length 2000: length 50 gives
        /// VarCharTypeName(2000), and length 4000 gives VarCharTypeName(4000).
        /// </summary>
        public string GetSqlTypeName(string typeName, int length) {
            if (typeName == null || typeName.Length == 0) {
                typeName = "string";
            }
            Type type = ParameterLookup.ToType(typeName);
            if (type == typeof(byte) || type == typeof(bool)) {
                return provider.TinyIntTypeName();
            }
            if (type == typeof(int)) {
                return provider.IntTypeName();
            }
            if (type == typeof(long)) {
                return provider.BigIntTypeName();
            }
            if (type == typeof(double)) {
                return provider.FloatTypeName();
            }
            if (type == typeof(DateTime)) {
                return provider.DateTimeTypeName();
            }
            if (type == typeof(decimal)) {
                return provider.DecimalTypeName();
            }
            if (type == typeof(TimeSpan)) {
                return provider.TimeTypeName();
            }
            return provider.VarCharTypeName(Math.Max(2000, length));
        }
        /// <summary>
        /// Uses a connection separate from the session's own, so an open reader on the session is
        /// left alone. That connection is closed in finally, even when listing fails.
        /// </summary>
        public string[] GetTableNames() {
            DbConnection tableConnection = null;
            try {
                tableConnection = provider.CreateConnection(connectionString);
                if (tableConnection.State == ConnectionState.Closed) {
                    tableConnection.Open();
                }
                return provider.GetTableNames(tableConnection);
            } finally {
                if (tableConnection != null) {
                    tableConnection.Close();
                }
            }
        }
        public string GetParameterPrefix() {
            return provider.ParameterPrefix();
        }
        private void EnsureOpen() {
            if (connection == null) {
                throw new InvalidOperationException("You cannot operate on a JavaDb before opening it.");
            }
        }
        private void EnsureResultSet() {
            if (reader == null) {
                throw new InvalidOperationException("No result set is currently available.");
            }
        }
        public QuoteStyle GetConnectionKind() {
            if (TextHelper.EqualsIgnoreCase(SqlServerProvider.ProviderInvariantName, providerName)) {
                return QuoteStyle.DoubleQuoting;
            }
            return QuoteStyle.Brackets;
        }
        /// <summary>
        /// Shorthand DbType values for AddTypedParameter; SqlHelper.ExecuteWithValues binds every
        /// value as StringType.
        /// </summary>
        public static DbType StringType = DbType.String;
        public static DbType Int32Type = DbType.Int32;
        public static DbType DoubleType = DbType.Double;
        public static DbType Int64Type = DbType.Int64;
        public static DbType DateTimeType = DbType.DateTime;
        public static DbType DecimalType = DbType.Decimal;
        public static DbType TimeType = DbType.Time;
        private static string DefaultProvider = SqliteProvider.ProviderInvariantName;
    }
}
