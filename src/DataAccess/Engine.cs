/*
 * Query results as the executor hands them back: CommandBase is what callers read rows through,
 * QueryResult is the base of the readers, and EmptyCommand and ProcedureResult are the results of
 * a change and of a plan without clauses.
 */
using System.Collections.Generic;
using System.Data;

namespace DataAccess {
  internal abstract class CommandBase {
    /// <summary>Row limit copied from the session; 0 or less means none.</summary>
    public int MaxRows;

    public abstract DataTable GetSchemaTable();
    public abstract bool Read();
    public abstract object GetValue(int index);
    public abstract void Close();
    public virtual List<RSBItem> GetItems() { return null; }
  }

  internal abstract class QueryResult : CommandBase {
    /// <summary>Names the next page of rows; null when the rows are all there.</summary>
    public string NextPageToken;

    public abstract bool HasCurrentRow();
    public abstract bool HasRows();
  }

  /// <summary>The result of an insert, update or delete: no columns and no rows.</summary>
  internal class EmptyCommand : CommandBase {
    public override DataTable GetSchemaTable() { return new DataTable(); }
    public override bool Read() { return false; }
    public override object GetValue(int index) { return null; }
    public override void Close() { }
  }

  /// <summary>Rows of a plan without clauses, read by the column names given.</summary>
  internal class ProcedureResult : CommandBase {
    private readonly ItemList<string> columns;
    private ItemList<RSBItem> items;
    private int position = -1;

    public ProcedureResult(string name, ItemList<string> columns, ItemList<RSBItem> items, RSBItem lastItem, DataSession session) {
      this.columns = columns;
      this.items = items;
    }

    public override DataTable GetSchemaTable() {
      DataTable table = new DataTable();
      for (int i = 0; i < ColumnAttributes.SchemaColumnNames.Length; i++) table.Columns.Add(ColumnAttributes.SchemaColumnNames[i], ColumnAttributes.SchemaColumnTypes[i]);
      for (int i = 0; i < columns.Count; i++) table.Rows.Add(columns[i], columns[i], i, i + 1, typeof(string), false, true, 255, "", "");
      return table;
    }

    public override bool Read() { return items != null && ++position < items.Count; }
    public override object GetValue(int index) { return items[position].GetAttr(columns[index]); }
    public override void Close() { items = null; }
  }
}
