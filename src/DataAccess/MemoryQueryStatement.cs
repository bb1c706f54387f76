/*
 * Parses MEMORYQUERY statements made of a table name and a query name, and writes them back with
 * the table as a plain word and the query name quoted.
 */
using System;
using System.Data.Common;

namespace DataAccess {
  public class MemoryQueryStatement : QueryCommand {
    public String QueryName;
    
    /* Constructors */
    public MemoryQueryStatement() { }
    public MemoryQueryStatement(string tableName, string connName) {
      this.tableName = tableName;
      this.QueryName = connName;
    }
    public MemoryQueryStatement(SqlTokenReader tokenizer) {
      this.tableName = tokenizer.NextToStringOrNull().Val;
      QueryName = tokenizer.NextTokenValue();
      SetTopClause(tokenizer);
    }
    
    public override string ToSql(QuoteStyle style) {
      string metaSql = "MEMORYQUERY " + SqlTokenReader.ToString(new ConstantValue(tableName, ValueKind.Word)) +
        " " + SqlTokenReader.ToString(new ConstantValue(QueryName, ValueKind.Quoted));
      return metaSql;
    }
    protected internal override QueryCommand CreateInstance() {
      // Unlike the other meta statements, the copy is built with both values already set.
      QueryCommand retval = new MemoryQueryStatement(tableName, QueryName);
      return retval;
    }
  }
}
