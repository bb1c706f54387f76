/*
 * Static helpers that drive a DbSession for common table operations. Most open the session on
 * demand when it is closed, then run one statement through Prepare and ExecuteNonQuery.
 * BuildSelect only builds text and does not open the session.
 */
using System;
namespace DataAccess {
    internal class SqlHelper {
        private SqlHelper() {
        }
        public static DbSession Create(string providerName, string connectionString) {
            return new DbSession(providerName, connectionString);
        }
        /// <summary>
        /// Existence is checked against the table list from GetTableNames, not by querying the
        /// table.
        /// </summary>
        public static bool TableExists(DbSession session, string tableName) {
            if (session.IsClosed()) {
                session.Open();
            }
            string[] tableNames = session.GetTableNames();
            foreach (string name in tableNames) {
                if (TextHelper.EqualsIgnoreCase(name, tableName)) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// The session must already be open, because QuoteIdentifier reads the provider. The where
        /// clause is appended verbatim: with bracket quoting, "Orders" and "id = 1" give SELECT *
        /// FROM [Orders] WHERE id = 1. A null or empty clause adds no WHERE.
        /// </summary>
        public static string BuildSelect(DbSession session, string tableName, string whereClause) {
            string sql = "SELECT * FROM " + session.QuoteIdentifier(tableName);
            if (!(whereClause == null || whereClause.Equals(""))) {
                sql = sql + " WHERE " + whereClause;
            }
            return sql;
        }
        public static void DropTable(DbSession session, string tableName) {
            if (session.IsClosed()) {
                session.Open();
            }
            // A missing table is not an error; nothing is executed.
            if (TableExists(session, tableName)) {
                string sql = "DROP TABLE " + session.QuoteIdentifier(tableName);
                session.Prepare(sql);
                session.ExecuteNonQuery();
            }
        }
        public static void ExecuteScript(DbSession session, string sql) {
            if (session.IsClosed()) {
                session.Open();
            }
            session.Prepare(sql);
            session.ExecuteNonQuery();
        }
        public static void ExecuteWithValues(DbSession session, string sql, ObjectList values) {
            if (session.IsClosed()) {
                session.Open();
            }
            session.Prepare(sql);
            // Every value is bound as DbType.String and left unnamed, so the SQL must refer to
            // them as the provider prefix followed by p1, p2 and so on.
            for (int i = 0; i < values.Size(); i++) {
                session.AddTypedParameter(DbSession.StringType, values.Get(i));
            }
            session.ExecuteNonQuery();
        }
    }
}
