/*
 * Parses an INSERT INTO statement and writes it back as SQL. Parsing reads the table, then either
 * DEFAULT VALUES or a parenthesized column list followed by a VALUES list of the same length. Each
 * value is stored on the column entry at the same position, so the column list must be parsed
 * first. ToSql rebuilds the statement from the table name and those column entries.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Data.Common;

namespace DataAccess {
  public class InsertStatement : QueryCommand {
    /* Constructors */
    public InsertStatement() { }

    /* Parse INSERT */
    /*
      "INSERT INTO" <table name>
       ( "DEFAULT VALUES"
        | "(" <column list> ")" "VALUES" "(" <value list> ")"
        )
     */
    public InsertStatement(SqlTokenReader tokenizer) {
      ParseIntoTable(tokenizer);
      // When DEFAULT VALUES is present, no column or value lists are read, and the defaults flag
      // alone shapes the VALUES part of ToSql.
      bool retval = ParseDefaultValues(tokenizer);
      if (!retval) {
        ParseColumnList(tokenizer);
        ParseValues(tokenizer);
      }
      SetTopClause(tokenizer);
    }

    /* Insert Functions */
    protected internal override QueryCommand CreateInstance() {
      QueryCommand i = new InsertStatement();
      return i;
    }
    public override string ToSql(QuoteStyle style) {
      StringBuilder retval = new StringBuilder();
      retval.Append("INSERT INTO ").Append(ConvertName(tableName, style));

      // After DEFAULT VALUES the column list stays empty, so this block and the VALUES block both
      // drop out and only DEFAULT VALUES follows the table name.
      if (columnList.Count > 0) {
        retval.Append(" (");
        for (int i = 0; i < columnList.Count; i++) {
          if (i > 0)
            retval.Append(", ");
          
          retval.Append(ConvertName(columnList[i].name, style));
        }
        retval.Append(")");
      }

      if (defaults) {
        retval.Append(" DEFAULT VALUES");
      }
      else if (columnList.Count > 0) {
        retval.Append(" VALUES (");
        for (int i = 0; i < columnList.Count; i++) {
          if (i > 0)
            retval.Append(", ");

          // Parameter values such as @0 are written as their bare name; other values are rendered
          // by SqlTokenReader.ToString.
          if (columnList[i].value.isParam)
            retval.Append(columnList[i].value.Val);
          else
            retval.Append(SqlTokenReader.ToString(columnList[i].value));
        }
        retval.Append(")");
      }

      return retval.ToString();
    }

    /*
     * Parse: "INTO" <table name>
     * Points to <table name>
     */
    public void ParseIntoTable(SqlTokenReader tokenizer) {
      tokenizer.AssertNextWord("INTO");
      ConstantValue sqlToken = tokenizer.NextToken();

      if (sqlToken.IsEmpty())
        throw tokenizer.SyntaxError("Expected table name but statement ended prematurely.");

      tableName = sqlToken.Val;
    }

    /*
     * Parse: ( "DEFAULT VALUES"
     */
    public bool ParseDefaultValues(SqlTokenReader tokenizer) {
      ConstantValue sqlToken = tokenizer.NextToCharOrNull();
      // The next token is checked first and consumed only when it is DEFAULT, so an opening
      // parenthesis stays available for ParseColumnList.
      if (sqlToken.Equals("DEFAULT")) {
        tokenizer.NextToken();
        tokenizer.AssertNextWord("VALUES");
        defaults = true;
        return true;
      }

      return false;
    }

    /*
     * Parse the column names for the insert.
     * Parse: "(" <column list> ")"
     */
    public void ParseColumnList(SqlTokenReader tokenizer) {
      //Opening Paren
      bool isEqual = tokenizer.NextToken().Equals("(");
      // After the opening parenthesis, the two-argument ParseColumnList reads names up to the
      // closing one into columnList, which ParseValues then fills by position.
      if (!isEqual)
        throw tokenizer.SyntaxError("Expected '(' but found: " + tokenizer.CurrentToken());

      //Column List
      ParseColumnList(tokenizer, ")");
    }

    /*
     * Parse VALUES list.
     * "VALUES" "(" <value list> ")"
     */
    public void ParseValues(SqlTokenReader tokenizer) {
      //Advance to opening paren of VALUES list.
      bool isEqual;
      isEqual = tokenizer.NextToken().Equals("VALUES");
      if (!isEqual)
        throw tokenizer.SyntaxError("Expected 'VALUES' but found: " + tokenizer.CurrentToken());

      //Advance past opening paren of VALUES list.
      isEqual = tokenizer.NextToken().Equals("(");
      if (!isEqual)
        throw tokenizer.SyntaxError("Expected '(' but found: " + tokenizer.CurrentToken());

      int index = 0;
      ConstantValue sqlToken;
      while (true) {
        sqlToken = tokenizer.NextToken();
        if (sqlToken.IsEmpty())
          throw tokenizer.SyntaxError("Expected value but statement ended prematurely.");

        // Checked before storing, so an extra value is reported instead of indexing past
        // columnList; for example, (a, b) VALUES (1, 2, 3) fails on the third value.
        if (index >= columnList.Count) {
          throw tokenizer.SyntaxError("VALUE clause has more values than the column list.");
        }

        // Each ? placeholder becomes @ plus the current paramCount, which then advances, so two
        // placeholders get consecutive numbers such as @0 and @1 when the count starts at zero.
        if (sqlToken.Equals(ConstantValue.QUESTION)) {
          string paramName = "@" + (paramCount++);
          sqlToken = new ConstantValue(paramName, ValueKind.Word);
        }
        columnList[index].value = sqlToken;
        index++;
        sqlToken = tokenizer.NextToken();
        if (sqlToken == null) {
          throw tokenizer.SyntaxError("Expected ')' but statement ended prematurely.");
        }
        else if (sqlToken.Equals(")")) {
          break;
        }
        else if (!sqlToken.Equals(",")) {
          throw tokenizer.SyntaxError("Expected ',' but found: " + sqlToken);
        }
      }

      // Catches (a, b) VALUES (1): the closing parenthesis ends the loop with index 1, short of
      // the two columns.
      if (index < columnList.Count) {
        throw tokenizer.SyntaxError("VALUES clause has fewer values than the column list.");
      }
    }
  }
}
