/*
 * The parsed form shared by every statement class: the table, its aliases and joins, the column
 * list, the WHERE tokens, ORDER BY and GROUP BY lists and the row limit, with the parsing steps
 * and SQL writers that more than one statement uses.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;

namespace DataAccess {
  public abstract class QueryCommand {
    public string tableName = "";
    public TokenList whereClause;
    public ItemList<ColumnAlias> columnList = new ItemList<ColumnAlias>();
    public List<OrderByItem> orderByList = new List<OrderByItem>();
    public List<ConstantValue> groupByList = new List<ConstantValue>();
    public ItemList<JoinClause> joinList = new ItemList<JoinClause>();
    /// <summary>Table name to alias, empty when the table has none.</summary>
    public OrderedDictionary tableAliases = new OrderedDictionary();
    /// <summary>Row count and first row of TOP or LIMIT; -1 when not given.</summary>
    public int maxTop = -1;
    public int locationTop = -1;
    public bool useRowLocation;
    public bool defaults;
    /// <summary>Numbers the ? placeholders as @0, @1 and so on.</summary>
    public int paramCount;

    public string TableName { get { return tableName; } }
    public ItemList<ColumnAlias> Columns { get { return columnList; } }
    public ItemList<ColumnAlias> Items { get { return columnList; } }
    public ItemList<JoinClause> Joins { get { return joinList; } }
    public OrderedDictionary TableAliases { get { return tableAliases; } }
    /// <summary>The table aliases as a map from table name to alias.</summary>
    public LookupMap<string, string> AliasMap {
      get {
        LookupMap<string, string> map = new LookupMap<string, string>();
        foreach (System.Collections.DictionaryEntry entry in tableAliases) map.Put((string)entry.Key, (string)entry.Value);
        return map;
      }
    }
    /// <summary>The WHERE condition as a tree; null when the statement has none.</summary>
    public Expression Condition { get { return Expression.Parse(whereClause); } }

    protected internal abstract QueryCommand CreateInstance();

    public abstract string ToSql(QuoteStyle style);

    /// <summary>
    /// Reads the token after the previous clause, leaving it current. WHERE starts a condition
    /// list; after it, only the end, a comment, LIMIT or, when whereEndsStatement is false, ORDER
    /// or GROUP may follow.
    /// </summary>
    public void ParseWhere(SqlTokenReader tokenizer, bool whereEndsStatement) {
      ConstantValue token = tokenizer.NextToken();
      if (token.IsKeyword("WHERE")) {
        whereClause = ParseWhereConditionList(tokenizer);
        token = tokenizer.NextToken();
      }
      if (token.IsEmpty() || token.type == ValueKind.Comment || token.IsKeyword("LIMIT"))
        return;
      if (whereEndsStatement || !(token.IsKeyword("ORDER") || token.IsKeyword("GROUP")))
        throw tokenizer.SyntaxError("Unexpected token: " + token.Val);
    }

    /// <summary>
    /// Consumes the tokens of a condition up to the end, a comment or the keyword of the next
    /// clause, which stays unread. Each ? becomes the next numbered parameter.
    /// </summary>
    public TokenList ParseWhereConditionList(SqlTokenReader tokenizer) {
      TokenList conditions = new TokenList();
      int depth = 0;
      while (true) {
        ConstantValue token = tokenizer.NextToCharOrNull();
        if (token.IsEmpty() || token.type == ValueKind.Comment || (depth == 0 && IsClauseKeyword(token)))
          break;
        tokenizer.NextToken();
        if (token.Equals("(")) depth++;
        else if (token.Equals(")")) depth--;
        if (token.Equals(ConstantValue.QUESTION))
          token = new ConstantValue("@" + (paramCount++), ValueKind.Word);
        conditions.Add(token);
      }
      if (conditions.Count == 0)
        throw tokenizer.SyntaxError("Expected a condition but found: " + tokenizer.NextToCharOrNull().Val);
      return conditions;
    }

    private static bool IsClauseKeyword(ConstantValue token) {
      foreach (string word in new string[] { "WHERE", "ORDER", "GROUP", "LIMIT", "HAVING", "JOIN", "INNER", "OUTER", "LEFT", "RIGHT", "FULL" }) {
        if (token.IsKeyword(word)) return true;
      }
      return false;
    }

    /// <summary>
    /// Reads comma-separated columns, each with an optional [AS] alias, up to the terminator,
    /// which is left current, or to the end of the statement.
    /// </summary>
    public void ParseColumnList(SqlTokenReader tokenizer, string terminator) {
      while (true) {
        List<ConstantValue> parts = new List<ConstantValue>();
        int depth = 0;
        ConstantValue token = tokenizer.NextToken();
        while (!token.IsEmpty() && !(depth == 0 && (token.Equals(",") || token.Equals(terminator)))) {
          if (token.Equals("(")) depth++;
          else if (token.Equals(")")) depth--;
          parts.Add(token);
          token = tokenizer.NextToken();
        }
        if (parts.Count == 0)
          throw tokenizer.SyntaxError("Expected column name but found: " + (token.IsEmpty() ? "end of statement" : token.Val));

        string alias = "";
        int count = parts.Count;
        if (count >= 3 && parts[count - 2].IsKeyword("AS")) {
          alias = parts[count - 1].Val;
          count -= 2;
        } else if (count == 2 && parts[0].type == ValueKind.Word && parts[1].type == ValueKind.Word) {
          alias = parts[1].Val;
          count = 1;
        }
        columnList.Add(new ColumnAlias(count == 1 ? parts[0].Val : JoinTokens(parts, count), alias, null));
        if (!token.Equals(","))
          break;
      }
    }

    private static string JoinTokens(List<ConstantValue> parts, int count) {
      StringBuilder text = new StringBuilder();
      for (int i = 0; i < count; i++) {
        text.Append(SqlTokenReader.ToString(parts[i]));
      }
      return text.ToString();
    }

    /// <summary>
    /// Reads an optional trailing LIMIT n into maxTop, then expects the statement to end, comments
    /// aside.
    /// </summary>
    public void SetTopClause(SqlTokenReader tokenizer) {
      if (tokenizer.CurrentToken().IsKeyword("LIMIT")) {
        ConstantValue count = tokenizer.NextToken();
        if (count.type != ValueKind.Number)
          throw tokenizer.SyntaxError("Expecting number, found '" + count.Val + "' instead.");
        maxTop = int.Parse(count.Val);
      }
      while (tokenizer.NextToCharOrNull().type == ValueKind.Comment) {
        tokenizer.NextToken();
      }
      if (!tokenizer.IsAtEnd())
        throw tokenizer.SyntaxError("Unexpected token: " + tokenizer.NextToCharOrNull().Val);
    }

    /// <summary>Quotes a name for the style; *, expressions and empty names stay as they are.</summary>
    public string ConvertName(string name, QuoteStyle style) {
      if (string.IsNullOrEmpty(name) || name == "*" || name.Contains("("))
        return name;
      return style.OpenQuote + name.Replace(style.CloseQuote.ToString(), new string(style.CloseQuote, 2)) + style.CloseQuote;
    }

    public void ParsedSqlToString(StringBuilder sql) {
      whereClause.ConvertTokensToSqlString(sql);
    }

    public void ParsedColumnsToString(StringBuilder sql, QuoteStyle style) {
      if (sql[sql.Length - 1] != ' ')
        sql.Append(' ');
      for (int i = 0; i < columnList.Count; i++) {
        if (i > 0)
          sql.Append(", ");
        sql.Append(ConvertName(columnList[i].name, style));
        if (columnList[i].alias.Length > 0)
          sql.Append(" AS ").Append(ConvertName(columnList[i].alias, style));
      }
    }

    /// <summary>Writes the parsed SELECT part, as a plain SelectStatement would, in brackets.</summary>
    protected string ToNativeSelect() {
      SelectStatement select = new SelectStatement();
      select.tableName = tableName;
      select.whereClause = whereClause;
      select.columnList = columnList;
      select.orderByList = orderByList;
      select.groupByList = groupByList;
      select.maxTop = maxTop;
      select.locationTop = locationTop;
      select.useRowLocation = useRowLocation;
      return select.ToSql(QuoteStyle.Brackets);
    }
  }

  /// <summary>The tokens of a WHERE or ON condition, in statement order.</summary>
  public class TokenList : List<ConstantValue> {
    public void ConvertTokensToSqlString(StringBuilder sql) {
      for (int i = 0; i < Count; i++) {
        if (i > 0)
          sql.Append(' ');
        sql.Append(SqlTokenReader.ToString(this[i]));
      }
    }
  }

  /// <summary>A column with its alias and, in INSERT and UPDATE, the value it is given.</summary>
  public class ColumnAlias {
    public string name;
    public string alias;
    public ConstantValue value;

    public ColumnAlias(string name, string alias) : this(name, alias, null) { }

    public string Name { get { return name; } }
    /// <summary>The name the column is output under: its alias, else its name.</summary>
    public string OutputName { get { return alias.Length > 0 ? alias : name; } }
    public ConstantValue Value { get { return value; } }
    public ParamDirection Direction { get { return ParamDirection.Input; } }

    public ColumnAlias(string name, string alias, ConstantValue value) {
      this.name = name;
      this.alias = alias;
      this.value = value;
    }
  }

  public class JoinClause {
    public string joinType;
    public string tableName;
    public TokenList condition;

    public string TableName { get { return tableName; } }
  }

  public enum SortDirection { ASCENDING, DESCENDING }

  public class OrderByItem {
    public string colName;
    public SortDirection direction;

    public OrderByItem(string colName, SortDirection direction) {
      this.colName = colName;
      this.direction = direction;
    }
  }
}
