/*
 * Parses CACHE statements: an optional cache name, then the options WITH TRUNCATE, SCHEMA ONLY and
 * DROP EXISTING in that order, then a full SELECT read by the inherited clause parser. When no
 * name is given, the cache name falls back to the selected table. ToSql writes the prefix and
 * options ahead of the native form of the SELECT.
 */
using System;
using System.Text;
using System.Data.Common;

namespace DataAccess {
  public class CacheStatement : SelectStatement {
    public bool WithTruncate = false;
    public bool SchemaOnly = false;
    public bool DropExisting = false;
    public String CacheName = "";

    /* Constructors */
    public CacheStatement() { }
    public CacheStatement(SqlTokenReader tokenizer) {
      ParseClauses(tokenizer);
    }

    /* Cache Functions */
    protected internal override void ParseClauses(SqlTokenReader tokenizer) {
      ParseIntoTable(tokenizer);
      ParseOptions(tokenizer);
      ParseSelectStatement(tokenizer);
    }

    /// <summary>
    /// Unlike the other statement classes, the new instance receives the cache name and the three
    /// option flags.
    /// </summary>
    protected internal override QueryCommand CreateInstance() {
      CacheStatement retval = new CacheStatement();
      retval.WithTruncate = this.WithTruncate;
      retval.SchemaOnly = this.SchemaOnly;
      retval.CacheName = CacheName;
      retval.DropExisting = DropExisting;
      QueryCommand ret = retval;
      return ret;
    }

    public override string ToSql(QuoteStyle style) {
      StringBuilder cacheSql = new StringBuilder();

      cacheSql.Append("CACHE ").Append(ConvertName(CacheName, style));
      if (WithTruncate) {
        cacheSql.Append(" WITH TRUNCATE");
      }
      if (SchemaOnly) {
        cacheSql.Append(" SCHEMA ONLY");
      }
      if (DropExisting) {
        cacheSql.Append(" DROP EXISTING ");
      }
      cacheSql.Append(" ");
      // Calling ToSql here would re-enter this override, so the SELECT text comes from
      // ToNativeSelect.
      cacheSql.Append(this.ToNativeSelect());
      return cacheSql.ToString();
    }

    /*
     * Parse Select
     */
    private void ParseSelectStatement(SqlTokenReader tokenizer) {
      tokenizer.AssertNextWord("SELECT");
      base.ParseClauses(tokenizer);

      // For CACHE SELECT * FROM t no name was read, so CacheName becomes t.
      if (CacheName.Equals("")) {
        CacheName = this.tableName;
      }
    }

    private void ParseOptions(SqlTokenReader tokenizer) {
      ConstantValue sqlToken = tokenizer.NextToCharOrNull();
      if (sqlToken.IsEmpty())
        return;

      // Options are recognized only in this order. With CACHE c SCHEMA ONLY WITH TRUNCATE, WITH is
      // left unread and the SELECT assertion that follows fails on it.
      if (sqlToken.Equals("WITH")) {
        tokenizer.NextToken();
        tokenizer.AssertNextWord("TRUNCATE");
        sqlToken = tokenizer.NextToCharOrNull();
        this.WithTruncate = true;
      }
      if (sqlToken.Equals("SCHEMA")) {
        tokenizer.NextToken();
        tokenizer.AssertNextWord("ONLY");
        sqlToken = tokenizer.NextToCharOrNull();
        this.SchemaOnly = true;
      }
      if (sqlToken.Equals("DROP")) {
        tokenizer.NextToken();
        tokenizer.AssertNextWord("EXISTING");
        DropExisting = true;
      }
    }

    private void ParseIntoTable(SqlTokenReader tokenizer) {
      ConstantValue sqlToken = tokenizer.NextToCharOrNull();
      if (sqlToken.IsEmpty()) {
        throw tokenizer.SyntaxError("Expected table name but statement ended prematurely.");
      }

      // A leading SELECT or option keyword means the name was omitted, so the token is left for
      // the next step.
      if(sqlToken.Equals("SELECT") || sqlToken.Equals("WITH") ||
          sqlToken.Equals("SCHEMA") || sqlToken.Equals("DROP")) {
        return;
      }

      CacheName = sqlToken.Val;
      tokenizer.NextToken();
    }
  }
}
