/*
 * Parses GETDELETED statements of the form FROM table WHERE conditions and writes them back with
 * the table name quoted for the target style. The WHERE clause is required, and its condition list
 * is rendered by the where-clause object itself.
 */
using System;
using System.Text;
using System.Data.Common;

namespace DataAccess {
    public class GetDeletedStatement : QueryCommand {
        /* Constructors */
        public GetDeletedStatement() { }
        public GetDeletedStatement(SqlTokenReader tokenizer) {
            tokenizer.AssertNextWord("FROM");
            SetTable(tokenizer);
            tokenizer.AssertNextWord("WHERE");
            // Everything after WHERE is parsed as one condition list.
            this.whereClause = this.ParseWhereConditionList(tokenizer);
        }

        /* Table Parsing */
        private void SetTable(SqlTokenReader tokenizer) {
            // The token is inspected first so that a missing name, or WHERE in its place, gives a
            // specific error; only then is it consumed.
            ConstantValue sqlToken = tokenizer.NextToCharOrNull();
            if(sqlToken.IsEmpty())
                throw tokenizer.SyntaxError("Expected table name but statement ended prematurely.");
            if (sqlToken.Equals("WHERE"))
                throw tokenizer.SyntaxError("Expected table name before WHERE keyword.");

            this.tableName = sqlToken.Val;
            tokenizer.NextToken();
        }

        /* Clone Function */
        protected internal override QueryCommand CreateInstance() {
            QueryCommand retval = new GetDeletedStatement();
            return retval;
        }

        /* Form SQL Function */
        public override string ToSql(QuoteStyle style) {
            StringBuilder deletedSql = new StringBuilder();
            deletedSql.Append("GETDELETED FROM ").Append(ConvertName(tableName, style));
            if (whereClause != null) {
                deletedSql.Append(" WHERE ");
                whereClause.ConvertTokensToSqlString(deletedSql);
            }
            return deletedSql.ToString();
        }
    }
}
