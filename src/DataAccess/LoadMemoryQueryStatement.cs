/*
 * Parses a LOADMEMORYQUERY statement carrying one query name and writes it back as the keyword
 * followed by that name as a quoted token; the quoting style does not change the output.
 */
using System;
using System.Data.Common;

namespace DataAccess {
  public class LoadMemoryQueryStatement : QueryCommand {
    public String QueryName;
    
    /* Constructors */
    public LoadMemoryQueryStatement() { }
    public LoadMemoryQueryStatement(SqlTokenReader tokenizer) {
      QueryName = tokenizer.NextTokenValue();
      SetTopClause(tokenizer);
    }

    /* Sends LoadMemoryQuery SQL straight through the connection */
    public override string ToSql(QuoteStyle style) {
      string metaSql = "LOADMEMORYQUERY " + SqlTokenReader.ToString(new ConstantValue(QueryName, ValueKind.Quoted));
      return metaSql;
    }

    protected internal override QueryCommand CreateInstance() {
      QueryCommand retval = new LoadMemoryQueryStatement();
      return retval;
    }
  }
}
