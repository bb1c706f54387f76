/*
 * Implements a DatabaseProvider that learns its SQL dialect from the open connection's schema
 * metadata. The first CreateConnection call opens the connection and runs DetectTypes. DetectTypes
 * reads the DataTypes schema once into a cached lowercase list and picks a type name for each
 * column kind from fallback chains. It then reads DataSourceInformation to choose identifier
 * quotes. The type-name getters and OpenQuote only return fields filled by that detection, so they
 * give null until a connection has been created.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
namespace DataAccess {
    internal sealed class SqlDialect
        : DatabaseProvider {
        private string varCharType;
        private string tinyIntType;
        private string intType;
        private string bigIntType;
        private string floatType;
        private string dateTimeType;
        private string timeType;
        private string decimalType;
        private string openQuote;
        private string providerName = "";
        /// <summary>
        /// Set once detection succeeds, so later connections from the same instance skip the schema
        /// queries. If DetectTypes throws, it stays false and the next connection tries again,
        /// reusing the typeNames list if it was read.
        /// </summary>
        private bool typesDetected = false;
        private ItemList<string> typeNames = null;
        public SqlDialect(string providerName) {
            this.providerName = providerName;
        }
        public override string GetProviderName() {
            return providerName;
        }
        public override string DateTimeTypeName() {
            return dateTimeType;
        }
        public override string FloatTypeName() {
            return floatType;
        }
        public override string DecimalTypeName() {
            return decimalType;
        }
        public override string BigIntTypeName() {
            return bigIntType;
        }
        public override string IntTypeName() {
            return intType;
        }
        public override string TinyIntTypeName() {
            return tinyIntType;
        }
        public override string TimeTypeName() {
            return timeType;
        }
        /// <summary>
        /// Example: with nvarchar detected and length 2000, this gives "nvarchar(2000)".
        /// </summary>
        public override string VarCharTypeName(int length) {
            return varCharType + "(" + length + ")";
        }
        /// <summary>
        /// Tests the driver's QuotedIdentifierPattern regex, which matches the text between the
        /// quotes, against sample quote characters: the quote is the sample it cannot match whole.
        /// The bracket is tried first, so a pattern refusing both "[" and a double quote yields
        /// brackets. The value "[]" holds both delimiters and is recognised in
        /// DbSession.QuoteIdentifier by Contains("["). With no rows or a DBNull pattern, the
        /// double-quote default stands.
        /// </summary>
        private string DetectQuote(DbConnection connection) {
            string quote = "\"";
            DataTable info = connection.GetSchema("DataSourceInformation");
            if (info.Rows.Count > 0) {
                object pattern = info.Rows[0]["QuotedIdentifierPattern"];
                if (pattern != DBNull.Value) {
                    Regex regex = new Regex("^(?:" + pattern + ")$");
                    if (!regex.IsMatch("[")) {
                        quote = "[]";
                    } else if (!regex.IsMatch("`")) {
                        quote = "`";
                    } else if (!regex.IsMatch("\"")) {
                        quote = "\"";
                    }
                }
            }
            return quote;
        }
        /// <summary>
        /// Each fallback chain takes the first name the driver lists; for example, a driver
        /// offering smallint but not tinyint gets tinyIntType "smallint". Only the text type is
        /// required: if neither nvarchar nor varchar is listed, detection throws before any later
        /// type or the quote is set. bigint, decimal and time are assigned without checking.
        /// </summary>
        private void DetectTypes(DbConnection connection) {
            if (SupportsType(connection, "nvarchar")) {
                varCharType = "nvarchar";
            } else if (SupportsType(connection, "varchar")) {
                varCharType = "varchar";
            } else {
                throw new Exception("No suitable text column type can be loaded with driver: " + providerName);
            }
            if (SupportsType(connection, "tinyint")) {
                tinyIntType = "tinyint";
            } else if (SupportsType(connection, "smallint")) {
                tinyIntType = "smallint";
            } else {
                tinyIntType = "int";
            }
            if (SupportsType(connection, "int")) {
                intType = "int";
            } else {
                intType = "integer";
            }
            bigIntType = "bigint";
            decimalType = "decimal";
            timeType = "time";
            if (SupportsType(connection, "float")) {
                floatType = "float";
            } else {
                floatType = "double";
            }
            if (SupportsType(connection, "datetime")) {
                dateTimeType = "datetime";
            } else {
                dateTimeType = "timestamp";
            }
            openQuote = DetectQuote(connection);
        }
        private bool SupportsType(DbConnection connection, string typeName) {
            // The list is loaded on the first check and reused for every later one, including
            // detection on other connections.
            if (typeNames == null) {
                typeNames = LoadTypeNames(connection);
            }
            // Stored names were lowercased in LoadTypeNames, so the query is lowercased to match.
            typeName = typeName.ToLower();
            ItemEnumerator<string> enumerator = typeNames.Iterator();
            try {
                while (enumerator.MoveNext()) {
                    if (TextHelper.EqualsIgnoreCase(enumerator.Current, typeName)) {
                        return true;
                    }
                }
            } finally {
                if (enumerator != null) {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            return false;
        }
        private ItemList<string> LoadTypeNames(DbConnection connection) {
            ItemList<string> names = new ItemList<string>();
            // A failure reading the schema is thrown on, so no list is kept and the next
            // connection reads the schema again.
            try {
                DataTable types = connection.GetSchema("DataTypes");
                foreach (DataRow row in types.Rows) {
                    string name = row["TypeName"].ToString();
                    names.Add(name.ToLower());
                }
            } catch (Exception) {
                throw;
            }
            return names;
        }
        public override DbConnection CreateConnection(string connectionString) {
            DbConnection connection = base.CreateConnection(connectionString);
            // The connection is opened before detection because GetSchema works on an open
            // connection.
            connection.Open();
            if (!typesDetected) {
                // A connection whose detection fails is closed before the error goes on.
                try {
                    DetectTypes(connection);
                } catch (Exception) {
                    connection.Dispose();
                    throw;
                }
                typesDetected = true;
            }
            return connection;
        }
        public override string OpenQuote() {
            return openQuote;
        }
    }
}
