/*
 * The SQL engine's connection to QuickBooks. ConnectionBase holds the connection string settings
 * and the trial state; DataSession knows the tables (QuickBooksTables.xml), turns a statement's
 * record of column values into a QBXML add, modify, query or delete request, sends it to the
 * QuickBooks program named by the CompanyFile setting and returns the rows it answers. The
 * sys_tables and sys_tablecolumns tables describe the tables themselves.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Xml.Linq;

// The example host and the tests start statements the way the engine does.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("example")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace DataAccess {
  internal abstract class ConnectionBase : IDisposable {
    public const string ValueFormatProperty = "ValueFormat";
    private readonly LookupMap<string, string> settings = new LookupMap<string, string>();
    /// <summary>Without a licence the session runs as a trial: rows past TrialRowLimit show no text.</summary>
    public bool IsTrial = true;
    public int TrialRowLimit = 10;

    public void SetSetting(string name, string value) { settings.Put(name.ToLowerInvariant(), value); }
    public string GetSetting(string name) { return settings.Get(name.ToLowerInvariant()) ?? ""; }

    public abstract void Open();
    public abstract void Close();
    /// <summary>The column items of a table.</summary>
    public abstract ItemList<RSBItem> GetColumns(string table);

    /// <summary>Every request answers in full, so there is never a next page.</summary>
    public virtual List<RSBItem> FetchNextPage(QueryResult reader) { return new List<RSBItem>(); }

    /// <summary>The session defines no formulas or constants.</summary>
    public Formula FindFormula(string name) { return null; }
    public ConstantValue FindConstant(string name) { return null; }

    public void Dispose() { Close(); }
  }

  internal abstract class Formula {
    public abstract FormulaInfo GetInfo();
    public abstract string Evaluate(RSBItem record);
  }

  internal class FormulaInfo {
    public string Name;
    public string ResultType;
  }

  internal enum StatementKind { Standard, Direct }

  internal enum SchemaObjectKind { Procedures }

  internal static class ServerFlags {
    public static bool IsServer = false;
  }

  internal static class FunctionRegistry {
    /// <summary>No functions are registered.</summary>
    public static object Find(string name) { return null; }
  }

  internal static class IdentifierHelper {
    public static string Normalize(string name) {
      return ColumnHelper.IsQuoted(name) ? ColumnHelper.Unquote(name) : name;
    }
  }

  /// <summary>
  /// The database CACHE statements copy rows into, named by the CacheConnection setting (a SQLite
  /// file by default, or the provider CacheProvider names). A cached table is named after the
  /// CACHE name, else after the table.
  /// </summary>
  internal class SessionCache {
    private readonly DbSession database;

    public SessionCache(string provider, string connection) {
      database = SqlHelper.Create(provider, connection);
    }

    /// <summary>Copies the rows, creating the table from the columns and their types first.</summary>
    public void Store(CacheStatement cache, List<KeyValuePair<string, string>> columns, ItemList<RSBItem> rows) {
      string name = cache.CacheName.Length > 0 ? cache.CacheName : cache.tableName;
      try {
        if (cache.DropExisting) SqlHelper.DropTable(database, name);
        if (!SqlHelper.TableExists(database, name))
          SqlHelper.ExecuteScript(database, "CREATE TABLE " + database.QuoteIdentifier(name) + " ("
            + string.Join(", ", columns.Select(c => database.QuoteIdentifier(c.Key) + " " + database.GetSqlTypeName(c.Value, 2000))) + ")");
        if (cache.WithTruncate) SqlHelper.ExecuteScript(database, "DELETE FROM " + database.QuoteIdentifier(name));
        if (cache.SchemaOnly) return;
        string insert = "INSERT INTO " + database.QuoteIdentifier(name) + " (" + string.Join(", ", columns.Select(c => database.QuoteIdentifier(c.Key)))
          + ") VALUES (" + string.Join(", ", columns.Select((c, i) => database.GetParameterPrefix() + "p" + (i + 1))) + ")";
        foreach (RSBItem row in rows) {
          ObjectList values = new ObjectList();
          foreach (KeyValuePair<string, string> column in columns) values.Add(row.GetAttr(column.Key));
          SqlHelper.ExecuteWithValues(database, insert, values);
        }
      } finally {
        database.ReleaseResources();
      }
    }

    public ItemList<RSBItem> Read(string table) {
      ItemList<RSBItem> rows = new ItemList<RSBItem>();
      try {
        database.Open();
        database.Prepare(SqlHelper.BuildSelect(database, table, null));
        database.ExecuteQuery();
        while (database.ReadNext()) {
          RSBItem row = new RSBItem();
          for (int i = 0; i < database.GetFieldCount(); i++) row.SetAttr(database.GetColumnName(i), StringHelper.ToText(database.GetValue(i)));
          rows.Add(row);
        }
      } finally {
        database.ReleaseResources();
      }
      return rows;
    }

    /// <summary>A change to a table drops its cached copy, which a later CACHE builds again.</summary>
    public void Invalidate(string table) {
      try {
        SqlHelper.DropTable(database, table);
      } finally {
        database.ReleaseResources();
      }
    }
  }

  internal abstract class DataSession : ConnectionBase {
    private static XElement tables;
    private bool open;
    private RSBItem lastItem;
    private string lastIdentity;
    public int ResultMode = 0;
    /// <summary>Null until a CacheConnection is set.</summary>
    public SessionCache Cache;

    protected DataSession(string name, string appRoot, string appBin) { }

    protected internal abstract void Initialize();

    /// <summary>Loads the table descriptions and checks the licence; a refused licence leaves the trial on.</summary>
    public void tG() {
      if (tables == null)
        tables = XDocument.Load(typeof(DataSession).Assembly.GetManifestResourceStream("DataAccess.QuickBooksTables.xml")).Root;
      int evalMethod = 0;
      try {
        LicenseStore.D(14, typeof(DataSession), LicenseStore.Si(14, typeof(DataSession), ref evalMethod), ref evalMethod);
        IsTrial = false;
      } catch (LicenseException) {
      }
    }

    public override void Open() {
      if (open) return;
      Initialize();
      if (GetSetting("CacheConnection").Length > 0) Cache = new SessionCache(GetSetting("CacheProvider"), GetSetting("CacheConnection"));
      open = true;
    }

    public override void Close() { open = false; }
    public bool IsOpen() { return open; }
    public bool TablesLoaded() { return tables != null; }

    public int MaxRows {
      get { int rows; return int.TryParse(GetSetting("MaxRows"), out rows) ? rows : -1; }
    }

    public void BeginRequest() { lastItem = null; }
    public RSBItem GetLastItem() { return lastItem; }
    public void ApplyResult(RSBItem last, DataRecord record, string target, int mode) { lastItem = last; }
    public void OnTableChanged(string table, ItemList<RSBItem> items) {
      if (items.Count > 0) lastIdentity = items[items.Count - 1].GetAttr(IdName(Table(table)));
    }

    public ItemList<RSBItem> GetLastIdentity() {
      RSBItem item = new RSBItem();
      item.SetAttr("SCOPE_IDENTITY", lastIdentity);
      return new ItemList<RSBItem>(new[] { item });
    }

    public ItemList<RSBItem> GetCachedItems(string table) {
      if (Cache == null) throw new DataAccessException("No CacheConnection is set.");
      return Cache.Read(table);
    }

    public ItemList<RSBItem> GetSchemaObjects(SchemaObjectKind kind) { return new ItemList<RSBItem>(); }

    /// <summary>The table's name as QuickBooksTables.xml spells it; the record needs no table field.</summary>
    public string ResolveTableName(string name, bool isText, bool[] hasTable) {
      hasTable[0] = false;
      return IsSystemTable(name) ? name.ToLowerInvariant() : (string)Table(name).Attribute("name");
    }
    public ItemList<RSBItem> GetTableColumns(string table) { return GetColumnItems(table, 0); }
    public override ItemList<RSBItem> GetColumns(string table) { return GetColumnItems(table, 0); }

    public ItemList<RSBItem> GetColumnItems(string table, int kind) {
      ItemList<RSBItem> columns = new ItemList<RSBItem>();
      if (IsSystemTable(table)) {
        string[] names = table.ToLowerInvariant() == "sys_tables" ? new[] { "TableName", "Entity" } : new[] { "TableName", "ColumnName", "DataType", "IsKey", "IsReadOnly" };
        for (int i = 0; i < names.Length; i++) columns.Add(ColumnAttributes.CreateColumn(table, names[i], i, "string", false, true, ""));
        return columns;
      }
      XElement description = Table(table);
      foreach (XElement column in description.Elements("Column")) {
        columns.Add(ColumnAttributes.CreateColumn((string)description.Attribute("name"), (string)column.Attribute("name"), columns.Count,
          (string)column.Attribute("type") ?? "string", (bool?)column.Attribute("key") ?? false, (bool?)column.Attribute("readonly") ?? false, ""));
        columns[columns.Count - 1].SetAttr(ColumnAttributes.IsExpression, ((bool?)column.Attribute("computed") ?? false).ToString());
      }
      return columns;
    }

    /// <summary>
    /// Runs one statement: operation 0 queries, 1 adds, 2 modifies, 3 deletes and 4 lists the rows
    /// deleted (GETDELETED), with the computed columns of the table. The record holds
    /// the column values given, and for a modify or delete the key or the columns that pick the rows.
    /// </summary>
    public ObjectList ExecuteStatement(string target, DataRecord record, int operation, StatementKind kind) {
      ObjectList rows = new ObjectList();
      if (IsSystemTable(target)) {
        foreach (XElement table in tables.Elements("Table")) {
          string name = (string)table.Attribute("name");
          if (target == "sys_tables") {
            rows.Add(Row("TableName", name, "Entity", (string)table.Attribute("entity")));
            continue;
          }
          foreach (RSBItem column in GetColumnItems(name, 0))
            rows.Add(Row("TableName", name, "ColumnName", column.GetAttr(ColumnAttributes.ColumnName), "DataType", column.GetAttr(ColumnAttributes.DataType),
              "IsKey", column.GetAttr(ColumnAttributes.IsKey), "IsReadOnly", column.GetAttr(ColumnAttributes.IsReadOnly)));
        }
        return rows;
      }
      XElement description = Table(target);
      string entity = (string)description.Attribute("entity");
      string id = IdName(description);
      string list = id == "ListID" ? "List" : "Txn";
      if (operation == 4) {
        foreach (XElement deleted in Send(new XElement(list + "DeletedQueryRq", new XElement(list + "DelType", entity)), list + "DeletedRet"))
          rows.Add(ToRow(deleted));
        return rows;
      }
      if (operation == 1) {
        rows.Add(ToRow(Send(new XElement(entity + "AddRq", new XElement(entity + "Add", Fields(record, id))), entity + "Ret").Single()));
        return rows;
      }
      foreach (XElement found in Send(Query(entity, id, operation == 2 ? record.Get(id) as string : null), entity + "Ret")) {
        // A delete takes the rows whose columns equal the record's; a modify finds its row by the
        // key alone, and a query's condition is applied whole by Arrange.
        if (operation == 3 && !Matches(found, record)) continue;
        if (operation == 2) {
          XElement mod = new XElement(entity + "Mod", new XElement(id, (string)found.Element(id)), new XElement("EditSequence", (string)found.Element("EditSequence")), Fields(record, id));
          rows.Add(ToRow(Send(new XElement(entity + "ModRq", mod), entity + "Ret").Single()));
        } else if (operation == 3) {
          Send(new XElement(list + "DelRq", new XElement(list + "DelType", entity), new XElement(id, (string)found.Element(id))), null);
          rows.Add(ToRow(found));
        } else {
          rows.Add(ToRow(found));
        }
      }
      return rows;
    }

    /// <summary>
    /// Shapes the rows of a SELECT: keeps those the WHERE condition holds for, sorts them by ORDER
    /// BY, keeps the first LIMIT rows and copies each aliased column's value to its alias. A CACHE
    /// statement then copies the rows into the cache.
    /// </summary>
    public ItemList<RSBItem> Arrange(ItemList<RSBItem> rows, QueryCommand clauses, ItemList<ParameterValue> parameters) {
      rows = Join(rows, clauses, parameters);
      Expression condition = clauses.Condition;
      IEnumerable<RSBItem> kept = rows.Where(row => condition == null || Holds(condition, row, parameters));
      IOrderedEnumerable<RSBItem> sorted = null;
      foreach (OrderByItem order in clauses.orderByList) {
        Func<RSBItem, string> key = row => row.GetAttr(IdentifierHelper.Normalize(order.colName));
        bool descending = order.direction == SortDirection.DESCENDING;
        sorted = sorted == null
          ? (descending ? kept.OrderByDescending(key, ValueComparer.Instance) : kept.OrderBy(key, ValueComparer.Instance))
          : (descending ? sorted.ThenByDescending(key, ValueComparer.Instance) : sorted.ThenBy(key, ValueComparer.Instance));
      }
      kept = sorted ?? kept;
      if (clauses.maxTop >= 0) kept = kept.Take(clauses.maxTop);
      ItemList<RSBItem> result = new ItemList<RSBItem>(kept);
      foreach (RSBItem row in result)
        foreach (ColumnAlias column in clauses.Columns)
          if (column.alias.Length > 0) row.SetAttr(column.alias, row.GetAttr(IdentifierHelper.Normalize(column.name)));
      CacheStatement cache = clauses as CacheStatement;
      if (cache != null) {
        if (Cache == null) throw new DataAccessException("No CacheConnection is set.");
        List<KeyValuePair<string, string>> columns = new List<KeyValuePair<string, string>>();
        foreach (RSBItem column in GetColumnItems(cache.tableName, 0)) {
          string name = ColumnHelper.GetColumnName(column);
          if (ColumnAttributes.IsSelectAll(cache)) columns.Add(new KeyValuePair<string, string>(name, ColumnHelper.GetDataType(column)));
          else foreach (ColumnAlias selected in cache.Columns)
            if (TextHelper.EqualsIgnoreCase(IdentifierHelper.Normalize(selected.name), name)) columns.Add(new KeyValuePair<string, string>(selected.OutputName, ColumnHelper.GetDataType(column)));
        }
        Cache.Store(cache, columns, result);
      }
      return result;
    }

    /// <summary>
    /// Gives each row's columns also under "alias.column" (the table's name where it has no alias),
    /// then pairs the rows with those of each joined table that its ON condition holds for: an INNER
    /// join keeps the pairs alone, a LEFT join also each left row that pairs with none, a RIGHT join
    /// each such right row, and a FULL join both.
    /// </summary>
    private ItemList<RSBItem> Join(ItemList<RSBItem> rows, QueryCommand clauses, ItemList<ParameterValue> parameters) {
      HashSet<string> columns = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
      rows = Qualify(rows, clauses, clauses.tableName, columns);
      foreach (JoinClause join in clauses.Joins) {
        ItemList<RSBItem> right = Qualify(ItemFactory.ToItemList(ExecuteStatement(join.tableName, new DataRecord(), 0, StatementKind.Standard)), clauses, join.tableName, columns);
        Expression on = Expression.Parse(join.condition);
        CheckColumns(on, columns);
        ItemList<RSBItem> pairs = new ItemList<RSBItem>();
        HashSet<RSBItem> paired = new HashSet<RSBItem>();
        foreach (RSBItem left in rows) {
          bool found = false;
          foreach (RSBItem row in right) {
            RSBItem pair = Row();
            QueryHelper.CopyAttributes(left, pair);
            QueryHelper.CopyAttributes(row, pair);
            if (!Holds(on, pair, parameters)) continue;
            pairs.Add(pair);
            paired.Add(row);
            found = true;
          }
          if (!found && (join.joinType.StartsWith("LEFT") || join.joinType.StartsWith("FULL"))) pairs.Add(left);
        }
        if (join.joinType.StartsWith("RIGHT") || join.joinType.StartsWith("FULL"))
          pairs.AddRange(right.Where(row => !paired.Contains(row)));
        rows = pairs;
      }
      return rows;
    }

    private ItemList<RSBItem> Qualify(ItemList<RSBItem> rows, QueryCommand clauses, string table, HashSet<string> columns) {
      string alias = clauses.tableAliases[table] as string;
      string prefix = (string.IsNullOrEmpty(alias) ? table : alias) + ".";
      foreach (RSBItem column in GetColumnItems(table, 0)) columns.Add(prefix + ColumnHelper.GetColumnName(column));
      foreach (RSBItem row in rows)
        foreach (string name in row.ListAttrs()) row.SetAttr(prefix + name, row.GetAttr(name));
      return rows;
    }

    /// <summary>Each column an ON condition names must be a column of the tables joined so far.</summary>
    private static void CheckColumns(Expression expression, HashSet<string> columns) {
      CompoundExpression compound = expression as CompoundExpression;
      if (compound != null) {
        CheckColumns(compound.Left, columns);
        CheckColumns(compound.Right, columns);
        return;
      }
      foreach (ConstantValue side in new[] { ((Comparison)expression).Left, ((Comparison)expression).Right })
        if (side.type == ValueKind.Word && !side.IsParameter() && !columns.Contains(side.Val))
          throw ErrorMessages.CreateExceptionWithDetail(400, "Column \"" + side.Val + "\" doesn't exist.");
    }

    private static bool Holds(Expression expression, RSBItem row, ItemList<ParameterValue> parameters) {
      CompoundExpression compound = expression as CompoundExpression;
      if (compound != null) {
        bool left = Holds(compound.Left, row, parameters);
        return compound.Operator == "AND" ? left && Holds(compound.Right, row, parameters) : left || Holds(compound.Right, row, parameters);
      }
      Comparison comparison = (Comparison)expression;
      string value = row.GetAttr(IdentifierHelper.Normalize(comparison.Left.Val));
      if (string.IsNullOrEmpty(value)) value = null;
      string wanted = comparison.Right.Val;
      if (comparison.Right.IsParameter()) {
        ParameterValue parameter = ParameterLookup.Find(parameters, comparison.Right.Val);
        if (parameter == null) throw new DataAccessException("No value was given for parameter " + comparison.Right.Val + ".");
        wanted = parameter.Value;
      } else if (comparison.Right.type == ValueKind.Word) {
        // A name on the right, as in ON c.Phone = v.Phone, is the row's value of that column.
        wanted = row.GetAttr(IdentifierHelper.Normalize(wanted));
      }
      switch (comparison.Operator) {
        case "IS": return value == null;
        case "IS NOT": return value != null;
        case "LIKE": return value != null && Like(value, wanted);
        case "NOTLIKE": return value != null && !Like(value, wanted);
      }
      if (value == null || comparison.Right.Kind == ValueKind.Null) return false;
      int order = ValueComparer.Instance.Compare(value, wanted);
      switch (comparison.Operator) {
        case "=": return order == 0;
        case "<>": case "!=": return order != 0;
        case "<": return order < 0;
        case ">": return order > 0;
        case "<=": return order <= 0;
        case ">=": return order >= 0;
      }
      throw new DataAccessException("Syntax error: Unknown operator: " + comparison.Operator);
    }

    private static bool Like(string value, string pattern) {
      string regex = "^" + System.Text.RegularExpressions.Regex.Escape(pattern).Replace("%", ".*").Replace("_", ".") + "$";
      return System.Text.RegularExpressions.Regex.IsMatch(value, regex, System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
    }

    /// <summary>Compares as numbers when both sides are numbers, else as text ignoring case; no value sorts first.</summary>
    private sealed class ValueComparer : IComparer<string> {
      public static readonly ValueComparer Instance = new ValueComparer();
      public int Compare(string a, string b) {
        double x, y;
        if (a == null || b == null) return a == null ? (b == null ? 0 : -1) : 1;
        if (double.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out x) && double.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out y)) return x.CompareTo(y);
        return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
      }
    }

    private static bool IsSystemTable(string name) {
      return TextHelper.EqualsIgnoreCase(name, "sys_tables") || TextHelper.EqualsIgnoreCase(name, "sys_tablecolumns");
    }

    private static XElement Table(string name) {
      XElement table = tables.Elements("Table").FirstOrDefault(t => TextHelper.EqualsIgnoreCase((string)t.Attribute("name"), IdentifierHelper.Normalize(name)));
      if (table == null) throw new DataAccessException("Table \"" + name + "\" doesn't exist.");
      return table;
    }

    private static string IdName(XElement table) {
      return table.Elements("Column").Any(c => (string)c.Attribute("name") == "ListID") ? "ListID" : "TxnID";
    }

    private static RSBItem Row(params string[] values) {
      RSBItem row = new RSBItem();
      for (int i = 0; i < values.Length; i += 2) row.SetAttr(values[i], values[i + 1]);
      return row;
    }

    /// <summary>A query for the row with the key given, else for every row of the kind.</summary>
    private static XElement Query(string entity, string id, string key) {
      XElement query = new XElement(entity + "QueryRq");
      if (key != null) query.Add(new XElement(id, key));
      return query;
    }

    /// <summary>Leaves out the key, which QuickBooks assigns, and the record's table field.</summary>
    private static IEnumerable<XElement> Fields(DataRecord record, string id) {
      foreach (System.Collections.DictionaryEntry entry in record) {
        string name = (string)entry.Key;
        if (name == id || name == "Table") continue;
        IEnumerable<string> values = entry.Value as ItemList<string> ?? new List<string> { (string)entry.Value };
        foreach (string value in values) yield return new XElement(name, value);
      }
    }

    /// <summary>True when every column in the record equals the row's value ignoring case.</summary>
    private static bool Matches(XElement row, DataRecord record) {
      foreach (System.Collections.DictionaryEntry entry in record) {
        string name = (string)entry.Key;
        if (!(entry.Value is string)) continue;
        if (!TextHelper.EqualsIgnoreCase((string)row.Element(name), (string)entry.Value)) return false;
      }
      return true;
    }

    /// <summary>The row's fields; a field with parts, such as an address, gives Field_Part columns.</summary>
    private static RSBItem ToRow(XElement ret) {
      RSBItem row = new RSBItem();
      foreach (XElement field in ret.Elements()) {
        if (!field.HasElements) row.SetAttr(field.Name.LocalName, field.Value);
        else foreach (XElement part in field.Elements()) row.SetAttr(field.Name.LocalName + "_" + part.Name.LocalName, part.Value);
      }
      return row;
    }

    /// <summary>Sends one request and returns the answer's elements of the given name; an error status is thrown.</summary>
    private IEnumerable<XElement> Send(XElement request, string returned) {
      XDocument document = new XDocument(new XProcessingInstruction("qbxml", "version=\"13.0\""),
        new XElement("QBXML", new XElement("QBXMLMsgsRq", new XAttribute("onError", "stopOnError"), request)));
      XElement response = XDocument.Parse(QuickBooks.Host.Process(GetSetting("CompanyFile"), document.ToString())).Descendants("QBXMLMsgsRs").Elements().First();
      string status = (string)response.Attribute("statusCode");
      if (status != "0" && status != "1")
        throw new DataAccessException((string)response.Attribute("statusMessage"));
      return returned == null ? Enumerable.Empty<XElement>() : response.Elements(returned).ToList();
    }
  }

  internal class ConnectionHolder {
    public readonly List<ConnectionBase> Connections = new List<ConnectionBase>();
    public void AddWrapper(ConnectionBase connection) { Connections.Add(connection); }
  }

  /// <summary>One run of a query: the executor, its session and parameters, and the action that parsed it.</summary>
  internal class QueryState {
    public StatementExecutor executor;
    public DataSession session;
    public ItemList<ParameterValue> parameters;
    public int action;
    /// <summary>The command behavior passed to the executor.</summary>
    public int behavior;

    public CommandBase Execute(QueryPlan plan) {
      executor.SetQuery(plan);
      return executor.Execute(behavior, parameters, new int[1]);
    }
  }
}
