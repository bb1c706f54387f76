/*
 * Parses SELECT statements into a column list, the table and its aliases, joins, WHERE, ORDER BY,
 * GROUP BY and row limits, and writes them back as SQL for a QuoteStyle. ParseClauses reads
 * clauses in a fixed order, and each step starts from the token the previous one left current,
 * which is why the ORDER, GROUP and LIMIT checks look at CurrentToken. The row limit from TOP or
 * LIMIT is kept in maxTop and locationTop. It is emitted as TOP or as LIMIT, depending on which
 * one the target style supports. ParseClauses is virtual, so CacheStatement can parse its own
 * prefix first.
 */
using System;
using System.Text;
using System.Data.Common;

namespace DataAccess {
  public class SelectStatement : QueryCommand {    
    /* Fields */
    public bool Distinct = false;
    /// <summary>Read the rows from the session's cache instead of the data source.</summary>
    public bool FromCache = false;

    /* Constructors */
    public SelectStatement() { }
    public SelectStatement(SqlTokenReader tokenizer) {
      ParseClauses(tokenizer);
    }

    /* Select Functions */
    protected internal virtual void ParseClauses(SqlTokenReader tokenizer) {
      ParseSelectModifiers(tokenizer);
      ParseColumnList(tokenizer, "FROM");
      // A statement with no FROM ends here after its column list; tableName then stays empty and
      // ToSql stops after the columns.
      if (tokenizer.CurrentToken().IsEmpty())
        return;

      ParseFromClause(tokenizer);
      ParseJoins(tokenizer);
      ParseWhere(tokenizer, false);

      // ORDER BY is checked before GROUP BY. ORDER BY stops at GROUP, but GROUP BY accepts only
      // LIMIT, a comment or the end after it, so GROUP BY followed by ORDER BY raises a syntax
      // error.
      if (tokenizer.CurrentToken().Equals("ORDER")) {
        ParseOrderByClause(tokenizer);
      }

      if (tokenizer.CurrentToken().Equals("GROUP")) {
        ParseGroupByClause(tokenizer);
      }

      if (tokenizer.CurrentToken().Equals("LIMIT")) {
        ParseLimit(tokenizer);
      }
      SetTopClause(tokenizer);
    }

    protected internal override QueryCommand CreateInstance() {
      QueryCommand retval = new SelectStatement();
      return retval;
    }

    /*
     * Converts to Native SQL for this SELECT.
     */
    public override string ToSql(QuoteStyle style) {
      StringBuilder selectSQL = new StringBuilder();

      selectSQL.Append("SELECT ");
      // A parsed _LAST_ modifier is written straight after SELECT.
      if (useRowLocation) {
        selectSQL.Append("_LAST_ ");
      }

      // The row limit is written either here as TOP or at the end as LIMIT, chosen by the style's
      // flags, and only when maxTop is not negative; for example, TOP 5 under DoubleQuoting gives
      // SELECT TOP 5.
      if (style.TopSupported && maxTop >= 0) {
        selectSQL.Append("TOP ").Append(maxTop);
      }
      ParsedColumnsToString(selectSQL, style);

      if (tableName == null || tableName.Length == 0) {
        return selectSQL.ToString();
      }

      selectSQL.Append(" FROM ").Append(ConvertName(tableName, style));
      if (whereClause != null) {
        selectSQL.Append(" WHERE ");
        ParsedSqlToString(selectSQL);
      }

      if (orderByList.Count > 0) {
        selectSQL.Append(" ORDER BY ");
        for (int i = 0; i < orderByList.Count; i++) {
          if (i > 0)
            selectSQL.Append(", ");
          // Each item gets an explicit direction, so ORDER BY a is written as ORDER BY a ASC.
          selectSQL.Append(ConvertName(orderByList[i].colName, style)).Append(" ").Append(SortDirectionToString(orderByList[i].direction));
        }
      }

      if (groupByList.Count > 0) {
        selectSQL.Append(" GROUP BY ");
        for (int i = 0; i < groupByList.Count; i++) {
          if (i > 0)
            selectSQL.Append(", ");
          selectSQL.Append(ConvertName(groupByList[i].Val, style));
        }
      }

      if (style.LimitSupported && maxTop >= 0) {
        selectSQL.Append(" LIMIT ");
        // locationTop is written only when it is not -1, putting the row position before the count
        // as in LIMIT 10,5.
        if (locationTop != -1) {
          selectSQL.Append(locationTop + ",");
        }
        selectSQL.Append(maxTop);
      }

      return selectSQL.ToString();
    }

    private string SortDirectionToString(SortDirection sd) {
      string direction;
      if (sd == SortDirection.DESCENDING)
        direction = "DESC";
      else
        direction = "ASC";

      return direction;
    }

    /*
     * Reads the optional '_LAST_', 'TOP n' or 'DISTINCT' after SELECT.
     */
    public void ParseSelectModifiers(SqlTokenReader tokenizer) {
      // Only one modifier is recognized, and it is consumed only when it is _LAST_, TOP or
      // DISTINCT. After TOP is consumed it is still the current token, which is what ParseRowLimit
      // checks for.
      ConstantValue sqlToken = tokenizer.NextToCharOrNull();

      if (sqlToken.IsKeyword("_LAST_")) {
        tokenizer.NextToken();
        useRowLocation = true;
      }       
      else if (sqlToken.IsKeyword("TOP")){
        tokenizer.NextToken();
        ParseTopClause(tokenizer);
      }
      else if(sqlToken.IsKeyword("DISTINCT")) {
        tokenizer.NextToken();
        Distinct = true;
      }
    }

    /*
     * Parses [FULL | LEFT | RIGHT] [INNER | OUTER] JOIN <table> [<alias>] ON <condition>
     */
    public void ParseJoins(SqlTokenReader tokenizer) {
      while (true) {
        // Each pass handles one join, and the loop ends at the first token that neither starts a
        // join type nor is JOIN. For LEFT OUTER JOIN b x ON ..., joinType becomes LEFT OUTER, b is
        // the table and x its alias.
        ConstantValue token = tokenizer.NextToCharOrNull();
        bool hasJoinType = false;
        string joinType = "";

        if (token.Equals("FULL") || token.Equals("LEFT") || token.Equals("RIGHT")) {
          joinType += token.Val.ToUpper();
          tokenizer.NextToken();
          token = tokenizer.NextToCharOrNull();
          hasJoinType = true;
        }

        if (token.Equals("INNER") || token.Equals("OUTER")) {
          if (hasJoinType)
            joinType += " ";
          joinType += token.Val.ToUpper();
          tokenizer.NextToken();
          token = tokenizer.NextToCharOrNull();
          hasJoinType = true;
        }

        // An explicit type must be followed by JOIN, otherwise AssertNextWord fails; a bare JOIN
        // gives an empty joinType.
        if (hasJoinType) {
          tokenizer.AssertNextWord("JOIN");
        }
        else if (token.Equals("JOIN")) {
          tokenizer.NextToken();
        }
        else {
          break;
        }

        token = tokenizer.NextToken();
        JoinClause join = new JoinClause();
        join.joinType = joinType;
        join.tableName = token.Val;

        token = tokenizer.NextToCharOrNull();
        // Any single token between the joined table and ON is taken as its alias and recorded in
        // tableAliases.
        if (!token.Equals("ON")) {
          string alias = token.Val;
          tableAliases.Add(join.tableName, alias);
          tokenizer.NextToken();
        }

        tokenizer.AssertNextWord("ON");
        // The ON condition is read by the same condition-list parser that GETDELETED uses for its
        // WHERE clause.
        join.condition = ParseWhereConditionList(tokenizer);
        joinList.Add(join);
      }
    }

    /*
     * Parses FROM <table> [[AS] <alias>] [, <table> [[AS] <alias>]]...
     */
    public void ParseFromClause(SqlTokenReader tokenizer) {
      // FROM must already be the current token after the column list, so it is checked rather than
      // read.
      if (!tokenizer.CurrentToken().Equals("FROM"))
        throw tokenizer.SyntaxError("Expected FROM but found: " + tokenizer.CurrentToken());

      ConstantValue token = tokenizer.NextToken();
      if (token.IsEmpty())
        throw tokenizer.SyntaxError("Expected table name but statement ended prematurely.");

      if (!IsTableNameToken(token) || IsFromTerminator(token))
        throw tokenizer.SyntaxError("Expected table name but found: " + token.Val);

      // names collects the current table and, if present, its alias, and AddTableAlias flushes it
      // into tableAliases at a comma or a clause terminator. Only the first table becomes
      // tableName.
      ObjectList names = new ObjectList();
      names.Add(token.Val);
      tableName = token.Val;
      bool hasAs = false;

      // For FROM a x, b WHERE ..., x is added as a's alias and the comma stores a with alias x and
      // clears names. b then starts a new entry, and WHERE stores b with an empty alias and ends
      // the loop.
      do {
        token = tokenizer.NextToCharOrNull();
        if (IsFromTerminator(token)) {
          // A terminator right after AS or a comma leaves no table name current, so input such as
          // FROM a AS WHERE is rejected.
          if (hasAs || !IsTableNameToken(tokenizer.CurrentToken()))
            throw tokenizer.SyntaxError("Expected table name but found: " + token.Val);

          AddTableAlias(names);
          break;
        }

        if (token.IsKeyword("AS")) {
          if (hasAs || names.Count == 0)
            throw tokenizer.SyntaxError("Expected table name but found: " + token.Val);

          tokenizer.NextToken();
          hasAs = true;
        }
        else if (token.Equals(",")) {
          if (hasAs || names.Count == 0)
            throw tokenizer.SyntaxError("Expected table name but found: " + token.Val);

          tokenizer.NextToken();
          AddTableAlias(names);
        }
        else {
          if (!IsTableNameToken(token))
            throw tokenizer.SyntaxError("Expected table name but found: " + token.Val);

          // A third word in one entry, as in FROM a x y, means a comma is missing.
          if (names.Count > 1)
            throw tokenizer.SyntaxError("Expected ',' but found: " + token.Val);

          tokenizer.NextToken();
          names.Add(token.Val);
          hasAs = false;
        }
      } while (!tokenizer.IsAtEnd());
      // A statement that ends in the FROM list keeps its last table and alias too.
      AddTableAlias(names);
    }

    private bool IsTableNameToken(ConstantValue token) {
      return token.type == ValueKind.Word || token.type == ValueKind.Quoted;
    }

    /// <summary>
    /// Tokens that end the FROM list: end of input, a comment, or a keyword that begins a WHERE,
    /// LIMIT, GROUP, ORDER, HAVING or join clause.
    /// </summary>
    private bool IsFromTerminator(ConstantValue token) {
      return token.IsEmpty() || token.IsKeyword("WHERE") || token.IsKeyword("LIMIT") || token.type == ValueKind.Comment ||
        token.IsKeyword("GROUP") || token.IsKeyword("ORDER") || token.IsKeyword("HAVING") || token.IsKeyword("JOIN") ||
        token.IsKeyword("INNER") || token.IsKeyword("OUTER") || token.IsKeyword("LEFT") || token.IsKeyword("RIGHT") ||
        token.IsKeyword("FULL");
    }

    /* Stores the collected table name and its optional alias, then clears the list */
    private void AddTableAlias(ObjectList names) {
      // A second collected entry is the alias; otherwise the table is stored with an empty alias.
      if (names.Count > 0) {
        string alias = "";
        if (names.Count > 1) {
          alias = (string)names[1];
        }
        tableAliases.Add((string)names[0], alias);
        names.Clear();
      }
    }

    /*
     * Parse Order By Clause
     */
    private void ParseOrderByClause(SqlTokenReader tokenizer) {
      ConstantValue sqlToken = tokenizer.CurrentToken();
      if (sqlToken.IsEmpty())
        return;
      if (!sqlToken.Equals("ORDER")) {
        throw tokenizer.SyntaxError("Expected ORDER but found: " + sqlToken);
      }

      tokenizer.AssertNextWord("BY");

      // Advances past BY to the first column. StoreTokens then reads the current token as the
      // column and consumes an optional ASC or DESC, leaving the next token current for the checks
      // below.
      tokenizer.NextToStringOrNull();
      while (true) {
        OrderByItem orderby = StoreTokens(tokenizer);
        orderByList.Add(orderby);

        ConstantValue token = tokenizer.CurrentToken();
        if (token.IsEmpty())
          break;

        string tokenStr = token.Val;
        if (StringUtil.EqualsIgnoreCase(tokenStr, ",")) {
          tokenizer.NextToken();
          continue;
        }

        /* A following GROUP BY or LIMIT clause, or a comment, ends the ORDER BY clause. */
        if ((StringUtil.EqualsIgnoreCase(tokenStr, "GROUP") && !token.quoted) ||
            (StringUtil.EqualsIgnoreCase(tokenStr, "LIMIT") && !token.quoted) ||
            token.type == ValueKind.Comment) {
          break;
        }
        throw tokenizer.SyntaxError("Expected column name or ',', found '" + token + "' instead.");
      }
    }

    /*
     * Stores the relevant tokens from the ORDER BY clause into
     * an OrderByItem, which contains the column name and the direction
     * of the order.
     */
    private OrderByItem StoreTokens(SqlTokenReader tokenizer) {
      ConstantValue sqlToken = tokenizer.CurrentToken();
      string colname = sqlToken.Val;
      // Without ASC or DESC the item is ascending, and the token after the column name stays
      // current.
      SortDirection direction = SortDirection.ASCENDING;

      ConstantValue token = tokenizer.NextToken();
      if (token.Equals("ASC")) {
        direction = SortDirection.ASCENDING;
        tokenizer.NextToken();
      }
      else if (token.Equals("DESC")) {
        direction = SortDirection.DESCENDING;
        tokenizer.NextToken();
      }

      OrderByItem scmap = new OrderByItem(colname, direction);
      return scmap;
    }

    /* Sets the TOP clause values */
    private void ParseTopClause(SqlTokenReader tokenizer) {
      ParseRowLimit(tokenizer, "TOP");
    }

    /* Sets the LIMIT clause values */
    private void ParseLimit(SqlTokenReader tokenizer) {
      ParseRowLimit(tokenizer, "LIMIT");
    }

    /* If there is one value, it's the MaxTop value. If there are two
     * values, the first is the row position and the second is the MaxTop value. */
    private void ParseRowLimit(SqlTokenReader tokenizer, string keyword) {
      ConstantValue sqlToken = tokenizer.CurrentToken();
      if (sqlToken.IsEmpty())
        return;
      if (!sqlToken.Equals(keyword)) {
        throw tokenizer.SyntaxError("Expected " + keyword + " but found: " + sqlToken.Val);
      }

      ConstantValue token = tokenizer.NextToken();
      bool success;
      int val1 = ParseToken(token, out success);
      // A single value fills both slots, so LIMIT 5 gives maxTop 5 and leaves locationTop
      // untouched, while LIMIT 10, 5 gives locationTop 10 and maxTop 5.
      int val2 = val1;
      if (!success) {
        throw tokenizer.SyntaxError("Expecting number ',', found '" + token.Val + "' instead.");
      }

      ConstantValue sqlToken1 = tokenizer.NextToCharOrNull();
      if (sqlToken1.Equals(",")) {
        tokenizer.NextToken();
        token = tokenizer.NextToken();
        val2 = ParseToken(token, out success);
        if (!success) {
          throw tokenizer.SyntaxError("Expecting number ',', found '" + token.Val + "' instead.");
        }

        locationTop = val1; //val1 Row Location
      }
      maxTop = val2; //val2 MaxTop
    }

    /*
     * Parses a single token, attempts to convert to an integer
     * Success is set to true on correct parsing
     */
    private Int32 ParseToken(ConstantValue token, out bool success) {
      Int32 retVal = -1;
      success = false;

      try {
        // Only Number tokens are parsed. A value such as 1.5 raises FormatException and yields
        // success false, while a number beyond the Int32 range raises OverflowException, which is
        // not caught here.
        if (token.type == ValueKind.Number) {
          retVal = Int32.Parse(token.Val);
          success = true;
        }
      }
      catch (FormatException) { }
      return retVal;
    }

    /*
     * Parse Group By Clause
     */
    private void ParseGroupByClause(SqlTokenReader tokenizer) {
      ConstantValue sqlToken = tokenizer.CurrentToken();
      if (sqlToken.IsEmpty())
        return;
      if (!sqlToken.Equals("GROUP")) {
        throw tokenizer.SyntaxError("Expected GROUP but found: " + sqlToken);
      }
      tokenizer.AssertNextWord("BY");
      while (true) {
        // Every column is read with NextToStringOrNull, so after a comma the loop reads the next
        // name. The token after each name must be a comma, LIMIT, a comment or the end.
        ConstantValue token = tokenizer.NextToStringOrNull();
        groupByList.Add(token);
        sqlToken = tokenizer.NextToken();
        if (sqlToken.IsEmpty()) {
          break;
        }

        String sql = sqlToken.Val;
        if (sql.Equals(",")) {
          continue;
        }
        else if ((StringUtil.EqualsIgnoreCase(sql, "LIMIT") && !sqlToken.quoted) || sqlToken.type == ValueKind.Comment) {
          break;      // "LIMIT" should never be quoted - colname = "limit" is ok
        }
        else {
          throw tokenizer.SyntaxError("Expected column name or ',', found '" + sqlToken + "' instead.");
        }
      }
    }
  }
}
