/*
 * Column descriptions as the engine passes them: a ColumnItem is an item whose attributes name one
 * column (columnname, datatype, iskey, ...), AttributeBag carries those attributes between items,
 * ColumnAttributes names the schema table's columns and builds column items, and ColumnHelper reads
 * them back.
 */
using System;
using System.Collections.Generic;

namespace DataAccess {
  /// <summary>
  /// String constants naming the attributes a column item carries; SourceTableName is stored under
  /// the attribute name "basetablename".
  /// </summary>
  internal static class ColumnAttributes {
    public const string ColumnName = "columnname";
    public const string BaseColumnName = "basecolumnname";
    public const string ColumnOrdinal = "columnordinal";
    public const string ProviderOrdinal = "providerordinal";
    public const string ColumnPosition = "columnposition";
    public const string DataType = "datatype";
    public const string ProviderType = "providertype";
    public const string IsKey = "iskey";
    public const string IsReadOnly = "isreadonly";
    public const string NumericScale = "numericscale";
    public const string Description = "description";
    public const string IsExpression = "isexpression";
    public const string Expression = "expression";
    public const string DefaultValue = "defaultvalue";
    public const string SourceColumnName = "sourcecolumnname";
    public const string SourceTableName = "basetablename";

    /// <summary>
    /// SchemaColumnNames and SchemaColumnTypes are parallel arrays of ten entries, where index i of
    /// one gives the type of index i of the other, so a name added to one needs a type at the same
    /// index in the other.
    /// </summary>
    public static readonly string[] SchemaColumnNames = { ColumnName, BaseColumnName, ColumnOrdinal, ColumnPosition, DataType, IsKey, IsReadOnly, NumericScale, Description, SourceTableName };
    public static readonly Type[] SchemaColumnTypes = { typeof(string), typeof(string), typeof(int), typeof(int), typeof(Type), typeof(bool), typeof(bool), typeof(int), typeof(string), typeof(string) };

    /// <summary>
    /// Only the statement's column list is checked: no columns, or exactly one named "*", selects
    /// all, so "SELECT *" is true and "SELECT *, Name" is false.
    /// </summary>
    public static bool IsSelectAll(QueryCommand statement) {
      return statement.Columns.Count == 0 || (statement.Columns.Count == 1 && statement.Columns[0].Name.Equals("*"));
    }

    /// <summary>A column item; 255 as the numeric scale means no rounding.</summary>
    public static RSBItem CreateColumn(string table, string name, int ordinal, string type, bool isKey, bool readOnly, string description) {
      // Every value is stored as text: the ordinal through int.ToString, the flags through
      // bool.ToString, and the scale always as "255".
      ColumnItem item = new ColumnItem(new AttributeBag());
      item.SetAttr(SourceTableName, table);
      item.SetAttr(ColumnName, name);
      item.SetAttr(ColumnOrdinal, ordinal.ToString());
      item.SetAttr(DataType, type);
      item.SetAttr(IsKey, isKey.ToString());
      item.SetAttr(IsReadOnly, readOnly.ToString());
      item.SetAttr(NumericScale, "255");
      item.SetAttr(Description, description);
      return item;
    }

    /// <summary>String columns named after every attribute the records carry, in first-seen order.</summary>
    public static ItemList<RSBItem> BuildColumns(ItemList<RSBItem> records, RSBItem tableInfo, QueryCommand command) {
      // names holds the attribute names seen so far, and each new name's position in it becomes
      // its ordinal: records {a, b} and {b, c} give a as 0, b as 1 and c as 2. No records gives no
      // columns, and names differing only in case become separate columns.
      ItemList<RSBItem> columns = new ItemList<RSBItem>();
      List<string> names = new List<string>();
      foreach (RSBItem record in records) {
        foreach (string name in record.ListAttrs()) {
          if (names.Contains(name)) continue;
          names.Add(name);
          columns.Add(CreateColumn(command.TableName, name, names.Count - 1, "string", false, false, ""));
        }
      }
      return columns;
    }
  }

  /// <summary>
  /// Read-side aliases of the same attribute names, so both classes address one set of attributes.
  /// </summary>
  internal static class ColumnHelper {
    public const string ColumnName = ColumnAttributes.ColumnName;
    public const string DataType = ColumnAttributes.DataType;
    public const string ColumnOrdinal = ColumnAttributes.ColumnOrdinal;
    public const string IsKeyAttribute = ColumnAttributes.IsKey;
    public const string DefaultValue = ColumnAttributes.DefaultValue;
    public const string Expression = ColumnAttributes.Expression;
    public const string NoDefaultValue = "";
    public const string ProcedureNameAttribute = "procedurename";

    public static string GetColumnName(RSBItem column) { return column.GetAttr(ColumnName); }
    public static bool IsKey(RSBItem column) { return RSBUtils.GetAsBool(column.GetAttr(IsKeyAttribute)); }
    public static bool IsExpression(RSBItem column) { return RSBUtils.GetAsBool(column.GetAttr(ColumnAttributes.IsExpression)); }
    /// <summary>
    /// A column without a datatype attribute reads as "string".
    /// </summary>
    public static string GetDataType(RSBItem column) { return column.GetAttr(DataType) ?? "string"; }

    public static RSBItem CreateColumn(string table, string name, int ordinal, string type, bool isKey, bool readOnly, string description) {
      return ColumnAttributes.CreateColumn(table, name, ordinal, type, isKey, readOnly, description);
    }

    /// <summary>True when there is no select, or it selects every column.</summary>
    public static bool SelectsAll(SelectStatement select) {
      // A missing select is treated like SELECT *.
      return select == null || ColumnAttributes.IsSelectAll(select);
    }

    /// <summary>
    /// Needs at least two characters with matching brackets or double quotes: "[x]" and "[]" are
    /// quoted, but "[" and "[x\"" are not.
    /// </summary>
    public static bool IsQuoted(string name) {
      return name.Length > 1 && ((name[0] == '[' && name[name.Length - 1] == ']') || (name[0] == '"' && name[name.Length - 1] == '"'));
    }

    /// <summary>
    /// Drops the first and last character, so callers check IsQuoted first: "[Name]" gives "Name",
    /// and a one-character name makes Substring throw.
    /// </summary>
    public static string Unquote(string name) {
      return name.Substring(1, name.Length - 2);
    }
  }

  /// <summary>Attribute names and values, in order, to build or copy a ColumnItem from.</summary>
  internal class AttributeBag {
    /// <summary>
    /// A list rather than a dictionary, so attributes keep their order; Merge avoids duplicate
    /// names, but direct additions to Values can create them.
    /// </summary>
    public readonly List<KeyValuePair<string, string>> Values = new List<KeyValuePair<string, string>>();

    /// <summary>Adds the other bag's values; with replace, a name already held takes the other's value.</summary>
    public void Merge(AttributeBag other, bool replace) {
      foreach (KeyValuePair<string, string> value in other.Values) {
        // Names match exactly, including case; with replace, a matched entry keeps its position
        // and only takes the new value.
        int index = Values.FindIndex(v => v.Key == value.Key);
        if (index < 0) Values.Add(value);
        else if (replace) Values[index] = value;
      }
    }

    /// <summary>
    /// Merging into an empty bag, replace matters only when the source repeats a name: true keeps
    /// the last value at the first position, false keeps the first value.
    /// </summary>
    public static AttributeBag Copy(AttributeBag source, bool replace) {
      AttributeBag copy = new AttributeBag();
      copy.Merge(source, replace);
      return copy;
    }
  }

  internal class ColumnItem : RSBItem {
    public bool IsColumn;
    public bool IsJoined;

    public ColumnItem(AttributeBag attributes) {
      // Attributes are set in the bag's order, so a later duplicate name overwrites an earlier
      // one.
      foreach (KeyValuePair<string, string> value in attributes.Values) SetAttr(value.Key, value.Value);
    }

    public AttributeBag GetAttributes() {
      AttributeBag bag = new AttributeBag();
      // The bag lists attributes in ListAttrs order, so it can rebuild an equal ColumnItem through
      // the constructor.
      foreach (string name in ListAttrs()) bag.Values.Add(new KeyValuePair<string, string>(name, GetAttr(name)));
      return bag;
    }
    public void SetColumn(bool value) { IsColumn = value; }
    public void SetJoined(bool value) { IsJoined = value; }
  }
}
