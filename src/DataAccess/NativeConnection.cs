/*
 * Thin wrappers over the SQLite driver (Mono.Data.Sqlite) that SqliteConnection opens and binds
 * through. NativeConnection answers the schema requests of the SQLite operations from the
 * database's own catalog: "tables" and "views" give the sqlite_master rows (type, name, tbl_name,
 * rootpage, sql), and "columns" with a table name gives its table_info rows (cid, name, type,
 * notnull, dflt_value, pk).
 */
namespace DataAccess
{
    using System;
    using System.Data;
    using System.Data.Common;
    using Driver = Mono.Data.Sqlite;

    /// <summary>
    /// Every connection member forwards to the driver's connection. Commands come back wrapped in
    /// NativeCommand, and GetSchema answers tables, views and columns itself from the catalog
    /// rather than from the driver.
    /// </summary>
    internal sealed class NativeConnection : DbConnection
    {
        /// <summary>
        /// Created unopened with the wrapper; the ConnectionString setter writes straight to it, so
        /// the string has to be set before Open.
        /// </summary>
        private readonly Driver.SqliteConnection inner = new Driver.SqliteConnection();

        public override string ConnectionString { get { return inner.ConnectionString; } set { inner.ConnectionString = value; } }
        public override string Database { get { return inner.Database; } }
        public override string DataSource { get { return inner.DataSource; } }
        public override string ServerVersion { get { return inner.ServerVersion; } }
        public override ConnectionState State { get { return inner.State; } }
        public override void ChangeDatabase(string databaseName) { inner.ChangeDatabase(databaseName); }
        public override void Open() { inner.Open(); }
        public override void Close() { inner.Close(); }
        protected override DbTransaction BeginDbTransaction(IsolationLevel level) { return inner.BeginTransaction(level); }
        /// <summary>
        /// The command the driver creates is bound to this same inner connection, and the wrapper
        /// adds GetParameters on top of it.
        /// </summary>
        protected override DbCommand CreateDbCommand() { return new NativeCommand(inner.CreateCommand()); }

        /// <summary>
        /// Forwards with an empty restriction array.
        /// </summary>
        public override DataTable GetSchema(string collectionName) { return GetSchema(collectionName, new string[0]); }

        public override DataTable GetSchema(string collectionName, string[] restrictionValues)
        {
            Driver.SqliteCommand command = inner.CreateCommand();
            switch (collectionName.ToLowerInvariant())
            {
                case "tables":
                case "views":
                    command.CommandText = "SELECT type, name, tbl_name, rootpage, sql FROM sqlite_master WHERE type = @type ORDER BY name";
                    // sqlite_master stores singular type names, so "tables" becomes "table" and
                    // "views" becomes "view". The value goes in as a bound parameter rather than
                    // as text in the query.
                    command.Parameters.Add(new Driver.SqliteParameter("@type", collectionName.ToLowerInvariant() == "tables" ? "table" : "view"));
                    break;
                case "columns":
                    // PRAGMA takes no bound parameters: the table name goes in as a quoted identifier.
                    command.CommandText = "PRAGMA table_info(\"" + restrictionValues[0].Replace("\"", "\"\"") + "\")";
                    break;
                default:
                    // Any other collection goes to the driver's own schema support with the
                    // caller's restrictions unchanged, and is not wrapped in a new table here.
                    return inner.GetSchema(collectionName, restrictionValues);
            }
            // The table takes the collection name as the caller wrote it, in its original case.
            DataTable table = new DataTable(collectionName);
            // Load builds the columns from the reader's schema, in the query's column order, and
            // reads every row. The using blocks then dispose the reader and the command even if
            // Load throws.
            using (command)
            using (IDataReader reader = command.ExecuteReader())
                table.Load(reader);
            return table;
        }
    }

    internal sealed class NativeCommand : DbCommand
    {
        private readonly Driver.SqliteCommand inner;
        private readonly NativeParameters parameters;

        /// <summary>
        /// One parameter wrapper is made per command over the same driver command. GetParameters
        /// and DbParameterCollection therefore read and add to one shared collection.
        /// </summary>
        public NativeCommand(Driver.SqliteCommand inner) { this.inner = inner; parameters = new NativeParameters(inner); }

        /// <summary>The command's parameters.</summary>
        public NativeParameters GetParameters() { return parameters; }

        public override string CommandText { get { return inner.CommandText; } set { inner.CommandText = value; } }
        public override int CommandTimeout { get { return inner.CommandTimeout; } set { inner.CommandTimeout = value; } }
        public override CommandType CommandType { get { return inner.CommandType; } set { inner.CommandType = value; } }
        /// <summary>
        /// Always false; anything set is ignored.
        /// </summary>
        public override bool DesignTimeVisible { get { return false; } set { } }
        public override UpdateRowSource UpdatedRowSource { get { return inner.UpdatedRowSource; } set { inner.UpdatedRowSource = value; } }
        /// <summary>
        /// The setter casts, so assigning a connection that is not the driver's SqliteConnection
        /// throws InvalidCastException; the transaction setter below behaves the same way.
        /// </summary>
        protected override DbConnection DbConnection { get { return inner.Connection; } set { inner.Connection = (Driver.SqliteConnection)value; } }
        protected override DbParameterCollection DbParameterCollection { get { return inner.Parameters; } }
        protected override DbTransaction DbTransaction { get { return inner.Transaction; } set { inner.Transaction = (Driver.SqliteTransaction)value; } }
        public override void Cancel() { inner.Cancel(); }
        public override int ExecuteNonQuery() { return inner.ExecuteNonQuery(); }
        public override object ExecuteScalar() { return inner.ExecuteScalar(); }
        public override void Prepare() { inner.Prepare(); }
        protected override DbParameter CreateDbParameter() { return inner.CreateParameter(); }
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { return inner.ExecuteReader(behavior); }
    }

    internal sealed class NativeParameters
    {
        private readonly Driver.SqliteCommand command;

        public NativeParameters(Driver.SqliteCommand command) { this.command = command; }

        /// <summary>
        /// Looks the name up in the driver command's collection, so parameters added by either
        /// route are found.
        /// </summary>
        public DbParameter this[string name] { get { return command.Parameters[name]; } }

        /// <summary>Binds a parameter to the command.</summary>
        public void Add(NativeParameter param)
        {
            // The four values are copied into a new driver parameter. Changing the NativeParameter
            // after Add does not change what is bound.
            Driver.SqliteParameter bound = new Driver.SqliteParameter(param.Name, param.DbType);
            bound.Direction = param.Direction;
            bound.Value = param.Value;
            bound.Size = param.Size;
            command.Parameters.Add(bound);
        }
    }

    internal sealed class NativeParameter
    {
        /// <summary>
        /// Name and type are fixed when the parameter is built; direction, value and size are set
        /// afterwards, before Add copies them.
        /// </summary>
        public NativeParameter(string name, DbType dbType) { Name = name; DbType = dbType; }

        public string Name { get; private set; }
        public DbType DbType { get; private set; }
        public ParameterDirection Direction { get; set; }
        public object Value { get; set; }
        public int Size { get; set; }
    }
}
