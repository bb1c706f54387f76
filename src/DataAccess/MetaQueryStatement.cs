/*
 * Parses a METAQUERY statement holding one query name and writes it back as METAQUERY followed by
 * that name as a quoted token.
 */
using System;
using System.Data.Common;

namespace DataAccess {
  public class MetaQueryStatement : QueryCommand {
    public String QueryName;
    
    /* Constructors */
    public MetaQueryStatement() { }
    public MetaQueryStatement(SqlTokenReader tokenizer) {
      QueryName = tokenizer.NextTokenValue();
      SetTopClause(tokenizer);
    }

    /* Sends MetaQuery SQL straight through the connection */
    public override string ToSql(QuoteStyle style) {
      // The style argument does not affect the output.
      string metaSql = "METAQUERY " + SqlTokenReader.ToString(new ConstantValue(QueryName, ValueKind.Quoted));
      return metaSql;
    }

    protected internal override QueryCommand CreateInstance() {
      QueryCommand retval = new MetaQueryStatement();
      return retval;
    }
  }
}
