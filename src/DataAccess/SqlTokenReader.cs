/*
 * Splits a statement into tokens and hands them to the statement parsers one at a time. Words,
 * numbers, 'string' literals, [bracketed] or "double-quoted" names, comments and symbols each
 * become a ConstantValue; past the last token the reader returns an empty token.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace DataAccess {
  public enum ValueKind { Empty, Word, Number, Quoted, Symbol, Comment, Null, Boolean }

  /// <summary>
  /// One token of a statement: its text, its kind, and whether it was a quoted name or a named
  /// parameter.
  /// </summary>
  public class ConstantValue {
    public static ConstantValue QUESTION = new ConstantValue("?", ValueKind.Symbol);
    public static ConstantValue Placeholder = QUESTION;
    public static ConstantValue Null = new ConstantValue("NULL", ValueKind.Null);
    internal static ConstantValue EmptyToken = new ConstantValue("", ValueKind.Empty);

    public string Val;
    public ValueKind type;
    /// <summary>True for a name written in brackets or double quotes.</summary>
    public bool quoted;
    /// <summary>True for a named parameter such as @0.</summary>
    public bool isParam;

    public ConstantValue(string val, ValueKind kind) {
      Val = val;
      type = kind;
      // The reader treats '@' as a word character, so "@0" or "@name" arrives as one Word and is
      // marked a parameter here.
      isParam = kind == ValueKind.Word && val != null && val.StartsWith("@");
    }

    public string Text { get { return Val; } set { Val = value; } }
    public string Value { get { return Val; } }
    public ValueKind Kind { get { return type; } }

    public bool IsParameter() {
      return isParam || this == QUESTION;
    }

    public bool IsEmpty() {
      return type == ValueKind.Empty;
    }

    /// <summary>Matches a bare word or symbol by text, ignoring case.</summary>
    public bool Equals(string text) {
      // Quoted names and 'string' literals never match, so [AND] or 'OR' are not taken for
      // keywords.
      return !quoted && type != ValueKind.Quoted && StringUtil.EqualsIgnoreCase(Val, text);
    }

    public override bool Equals(object other) {
      ConstantValue token = other as ConstantValue;
      // A token matches another only when both have the same kind and the same unquoted text;
      // anything else is compared as a string.
      return token != null ? token.type == type && Equals(token.Val) : Equals(other as string);
    }

    public bool IsKeyword(string word) {
      return type == ValueKind.Word && Equals(word);
    }

    public override string ToString() {
      return Val;
    }
  }

  public class SqlTokenReader {
    private List<ConstantValue> tokens = new List<ConstantValue>();
    /// <summary>
    /// Starts at -1, before the first token, so the first NextToken lands on index 0.
    /// </summary>
    private int position = -1;

    public SqlTokenReader(string sql) {
      int i = 0;
      // The whole statement is split up front; the parsers then only move a cursor over the list.
      while (i < sql.Length) {
        char c = sql[i];
        int start = i;
        if (char.IsWhiteSpace(c)) {
          i++;
          continue;
        }
        if (At(sql, i, "--") || At(sql, i, "/*")) {
          int end = c == '-' ? sql.IndexOf('\n', i) : sql.IndexOf("*/", i + 2);
          i = end < 0 ? sql.Length : end + (c == '-' ? 0 : 2);
          tokens.Add(new ConstantValue(sql.Substring(start, i - start), ValueKind.Comment));
        } else if (c == '\'' || c == '[' || c == '"') {
          char close = c == '[' ? ']' : c;
          StringBuilder text = new StringBuilder();
          for (i++; i < sql.Length; i++) {
            if (sql[i] == close) {
              // A doubled closing character stands for one literal character, so 'it''s' reads as
              // it's and [a]]b] as a]b.
              if (!At(sql, i + 1, close.ToString())) break;
              i++;
            }
            text.Append(sql[i]);
          }
          // Steps over the closing quote so the next token starts after it.
          i++;
          // Single quotes make a Quoted literal; brackets and double quotes make a Word flagged as
          // quoted.
          ConstantValue token = new ConstantValue(text.ToString(), c == '\'' ? ValueKind.Quoted : ValueKind.Word);
          token.quoted = c != '\'';
          tokens.Add(token);
        } else if (char.IsDigit(c) || (c == '.' && i + 1 < sql.Length && char.IsDigit(sql[i + 1]))) {
          while (i < sql.Length && (char.IsDigit(sql[i]) || sql[i] == '.')) i++;
          // Any run of digits and dots is one number, as in "1.25" or ".5"; a leading minus
          // becomes its own "-" symbol.
          tokens.Add(new ConstantValue(sql.Substring(start, i - start), ValueKind.Number));
        } else if (IsWordChar(c)) {
          while (i < sql.Length && (IsWordChar(sql[i]) || char.IsDigit(sql[i]) || sql[i] == '.')) i++;
          // Dots stay inside words, so "dbo.Orders" is one token.
          tokens.Add(new ConstantValue(sql.Substring(start, i - start), ValueKind.Word));
        } else {
          // The four two-character comparison operators are kept whole; every other symbol is a
          // single character.
          i += (At(sql, i, "<=") || At(sql, i, ">=") || At(sql, i, "<>") || At(sql, i, "!=")) ? 2 : 1;
          tokens.Add(new ConstantValue(sql.Substring(start, i - start), ValueKind.Symbol));
        }
      }
    }

    private static bool At(string sql, int index, string text) {
      return string.CompareOrdinal(sql, index, text, 0, text.Length) == 0;
    }

    private static bool IsWordChar(char c) {
      return char.IsLetter(c) || c == '_' || c == '@' || c == '$' || c == '#';
    }

    public ConstantValue CurrentToken() {
      return position >= 0 && position < tokens.Count ? tokens[position] : ConstantValue.EmptyToken;
    }

    public ConstantValue NextToken() {
      // The cursor stops at Count, so calls past the end keep returning the empty token.
      if (position < tokens.Count) position++;
      return CurrentToken();
    }

    /// <summary>Returns the next token without consuming it.</summary>
    public ConstantValue NextToCharOrNull() {
      return position + 1 < tokens.Count ? tokens[position + 1] : ConstantValue.EmptyToken;
    }

    public ConstantValue NextToStringOrNull() {
      return NextToken();
    }

    public string NextTokenValue() {
      return NextToken().Val;
    }

    public bool IsAtEnd() {
      // Comment tokens count, so a trailing comment means the reader is not at its end.
      return position + 1 >= tokens.Count;
    }

    public void AssertNextWord(string word) {
      ConstantValue token = NextToken();
      if (!token.Equals(word))
        throw SyntaxError("Expected " + word + " but found: " + (token.IsEmpty() ? "end of statement" : token.Val));
    }

    public Exception SyntaxError(string message) {
      return new DataAccessException("Syntax error: " + message);
    }

    /// <summary>Writes a token back as SQL text, quoting literals and quoted names again.</summary>
    public static string ToString(ConstantValue token) {
      // Reverses the reader's unescaping: the text it's is written back as 'it''s'.
      if (token.type == ValueKind.Quoted)
        return "'" + token.Val.Replace("'", "''") + "'";
      // Names read in double quotes are written back in brackets.
      if (token.quoted)
        return "[" + token.Val.Replace("]", "]]") + "]";
      return token.Val;
    }
  }

  internal static class StringUtil {
    public static bool EqualsIgnoreCase(string a, string b) {
      return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    }
  }
}
