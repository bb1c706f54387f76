/*
 * A parsed statement ready for the executor: QueryPlan picks the statement class from the leading
 * keyword, and the statement's WHERE tokens become an Expression tree of comparisons joined by AND
 * and OR, which the executor walks for the values a change needs.
 */
using System.Collections.Generic;

namespace DataAccess {
  public class QueryPlan {
    public QueryCommand command;

    public QueryCommand Clauses { get { return command; } }

    /// <summary>Parses one statement; a keyword no statement starts with is a syntax error ("Unknown statement").</summary>
    public static QueryPlan Parse(string sql) {
      SqlTokenReader reader = new SqlTokenReader(sql);
      QueryPlan plan = new QueryPlan();
      switch (reader.NextTokenValue().ToUpperInvariant()) {
        case "SELECT": plan.command = new SelectStatement(reader); break;
        case "INSERT": plan.command = new InsertStatement(reader); break;
        case "UPDATE": plan.command = new UpdateStatement(reader); break;
        case "DELETE": plan.command = new DeleteStatement(reader); break;
        case "CACHE": plan.command = new CacheStatement(reader); break;
        case "GETDELETED": plan.command = new GetDeletedStatement(reader); break;
        case "METAQUERY":
          // A metadata query reads every column of the sys_ table of its name: 'tables' or 'tablecolumns'.
          plan.command = new MetaQueryStatement(reader);
          plan.command.tableName = "sys_" + ((MetaQueryStatement)plan.command).QueryName;
          plan.command.columnList.Add(new ColumnAlias("*", "", new ConstantValue(null, ValueKind.Empty)));
          break;
        default: throw reader.SyntaxError("Unknown statement: " + reader.CurrentToken().Val);
      }
      return plan;
    }
    public SelectStatement GetSelect() { return command as SelectStatement; }
    public InsertStatement GetInsert() { return command as InsertStatement; }
    public UpdateStatement GetUpdate() { return command as UpdateStatement; }
    public DeleteStatement GetDelete() { return command as DeleteStatement; }
    /// <summary>A statement run for the rows it answers without being a SELECT: GETDELETED or METAQUERY.</summary>
    public QueryCommand GetExec() { return command is GetDeletedStatement || command is MetaQueryStatement ? command : null; }
    public string GetProcedureName() { return command.tableName; }
  }

  public enum ParamDirection { Input }

  public abstract class Expression {
    /// <summary>
    /// Builds the tree for a WHERE token list: OR binds loosest, then AND, then brackets;
    /// each leaf is a column, an operator and a value.
    /// </summary>
    public static Expression Parse(TokenList tokens) {
      if (tokens == null) return null;
      int position = 0;
      Expression result = ParseOr(tokens, ref position);
      if (position < tokens.Count)
        throw new DataAccessException("Syntax error: Unexpected token: " + tokens[position].Val);
      return result;
    }

    private static Expression ParseOr(TokenList tokens, ref int position) {
      Expression left = ParseAnd(tokens, ref position);
      while (position < tokens.Count && tokens[position].IsKeyword("OR")) {
        position++;
        left = new CompoundExpression(left, "OR", ParseAnd(tokens, ref position));
      }
      return left;
    }

    private static Expression ParseAnd(TokenList tokens, ref int position) {
      Expression left = ParseTerm(tokens, ref position);
      while (position < tokens.Count && tokens[position].IsKeyword("AND")) {
        position++;
        left = new CompoundExpression(left, "AND", ParseTerm(tokens, ref position));
      }
      return left;
    }

    private static Expression ParseTerm(TokenList tokens, ref int position) {
      if (position >= tokens.Count)
        throw new DataAccessException("Syntax error: Expected a condition but found: end of statement");
      if (tokens[position].Equals("(")) {
        position++;
        Expression inner = ParseOr(tokens, ref position);
        if (position >= tokens.Count || !tokens[position].Equals(")"))
          throw new DataAccessException("Syntax error: Expected ')'");
        position++;
        return inner;
      }
      ConstantValue left = tokens[position++];
      string op = position < tokens.Count ? tokens[position++].Val.ToUpperInvariant() : "";
      if (op == "NOT" || ((op == "<" || op == ">" || op == "!") && position < tokens.Count && tokens[position].type == ValueKind.Symbol && tokens[position].Val != "("))
        op += tokens[position++].Val.ToUpperInvariant();
      if (op == "IS" && position < tokens.Count && tokens[position].IsKeyword("NOT")) {
        op = "IS NOT";
        position++;
      }
      if (position >= tokens.Count)
        throw new DataAccessException("Syntax error: Expected a value after " + left.Val + " " + op);
      ConstantValue right = tokens[position++];
      if (right.IsKeyword("NULL")) right = ConstantValue.Null;
      return new Comparison(left, op, right);
    }
  }

  public class Comparison : Expression {
    public ConstantValue Left;
    public string Operator;
    public ConstantValue Right;

    public Comparison(ConstantValue left, string op, ConstantValue right) {
      Left = left;
      Operator = op;
      Right = right;
    }
  }

  /// <summary>Two conditions joined by AND or OR.</summary>
  public class CompoundExpression : Expression {
    public Expression Left;
    public string Operator;
    public Expression Right;

    public CompoundExpression(Expression left, string op, Expression right) {
      Left = left;
      Operator = op;
      Right = right;
    }
  }

  /// <summary>A select item that asks for the last identity the session created.</summary>
  public class IdentityMarker : ColumnAlias {
    public IdentityMarker(string name) : base(name, "", null) { }
  }
}
