/*
 * Parses a DELETE FROM statement into a table name, an optional WHERE condition and a row limit,
 * and writes it back as SQL for a given quoting style. The constructor's calls run in grammar
 * order because each one reads the tokenizer where the previous one stopped.
 */
using System.Text;
using System.Data.Common;

namespace DataAccess {
  public class DeleteStatement : QueryCommand {
    public DeleteStatement() { }
    public DeleteStatement(SqlTokenReader tokenizer) {
      ParseFromTarget(tokenizer);
      ParseWhere(tokenizer, true);
      SetTopClause(tokenizer);
    }
    
    protected internal override QueryCommand CreateInstance() {
      QueryCommand d = new DeleteStatement();
      return d;
    }

    public override string ToSql(QuoteStyle style) {
      StringBuilder retval = new StringBuilder();
      retval.Append("DELETE FROM ").Append(ConvertName(tableName, style));
      if (whereClause != null) {
        retval.Append(" WHERE ");
        this.ParsedSqlToString(retval);
      }
      return retval.ToString();
    }

    /* DELETE FROM <table> */
    public void ParseFromTarget(SqlTokenReader tokenizer) {
      tokenizer.AssertNextWord("FROM");
      ConstantValue sqlToken = tokenizer.NextToken();

      // An empty token here means the statement ended right after FROM.
      if (sqlToken.IsEmpty())
        throw tokenizer.SyntaxError("Expected table name but statement ended prematurely.");

      tableName = sqlToken.Val;
    }
  }
}
