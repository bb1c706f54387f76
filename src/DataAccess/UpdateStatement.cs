/*
 * Parses an UPDATE statement into a table name, a list of column assignments, an optional WHERE
 * condition and a row limit, and writes it back as SQL. Assignments are stored as column entries
 * whose value token ToSql later renders. Placeholders are replaced by numbered parameter names
 * during parsing.
 */
using System;
using System.Text;
using System.Data.Common;

namespace DataAccess {
  public class UpdateStatement : QueryCommand {
    public UpdateStatement() { }

    /*
     * "UPDATE" <table name> "SET".
     * Points to first token of <table name>
     */
    public UpdateStatement(SqlTokenReader tokenizer) {
      ParseUpdateTable(tokenizer);
      ParseSetClauses(tokenizer);
      ParseWhere(tokenizer, true);
      SetTopClause(tokenizer);
    }

    protected internal override QueryCommand CreateInstance() {
      QueryCommand u = new UpdateStatement();
      return u;
    }

    public override string ToSql(QuoteStyle style) {
      StringBuilder retval = new StringBuilder();
      retval.Append("UPDATE ").Append(ConvertName(tableName, style)).Append(" SET ");
      // Assignments are written in parse order as name = value, separated by commas.
      for (int i = 0; i < columnList.Count; i++) {
        if (i > 0)
          retval.Append(", ");

        retval.Append(ConvertName(columnList[i].name, style)).Append(" = ");

        if (columnList[i].value.isParam) {
          retval.Append(columnList[i].value.Val);
        }
        else {
          retval.Append(SqlTokenReader.ToString(columnList[i].value));
        }
      }

      if (whereClause != null) {
        retval.Append(" WHERE ");
        ParsedSqlToString(retval);
      }
      return retval.ToString();
    }

    /*
     * Parse: "UPDATE" <table name>
     * Points to first token of <table name>
     */
    public void ParseUpdateTable(SqlTokenReader tokenizer) {
      ConstantValue sqlToken = tokenizer.NextToken();
      if (sqlToken.IsEmpty())
        throw tokenizer.SyntaxError("Expected table name but statement ended prematurely.");

      tableName = sqlToken.Val;
    }

    /*
     * Parse SET <column name> = <value>
     */
    public void ParseSetClauses(SqlTokenReader tokenizer) {
      tokenizer.AssertNextWord("SET");
      while (true) {
        // Each assignment is read as exactly three tokens: the column, the operator and a
        // single-token value.
        ConstantValue sqlToken = tokenizer.NextToken();
        ConstantValue equals = tokenizer.NextToken();
        ConstantValue value = tokenizer.NextToken();
        if (sqlToken.IsEmpty() || equals.IsEmpty() || value.IsEmpty()) {
          throw tokenizer.SyntaxError("Expected column=value expression but statement ended prematurely.");
        }

        // A ? value becomes @ plus the next paramCount, so placeholders are numbered in the order
        // they appear across the SET list.
        if (value.Equals(ConstantValue.QUESTION)) {
          string paramName = "@" + (paramCount++);
          value = new ConstantValue(paramName, ValueKind.Word);
        }

        columnList.Add(new ColumnAlias(sqlToken.Val, "", value));
        // The following token is inspected without being consumed. End of input or WHERE ends the
        // list and leaves WHERE for ParseWhere, while a comma is consumed before the next
        // assignment.
        ConstantValue nextToken = tokenizer.NextToCharOrNull();
        if (nextToken.IsEmpty()) {
          break;
        }
        else if (nextToken.Equals("WHERE")) {
          break;
        }
        else if (!nextToken.Equals(",")) {
          throw tokenizer.SyntaxError("Expected ',' but found: " + nextToken);
        }
        else {
          tokenizer.NextToken();
        }
      }
    }
  }
}
