/*
 * Serves query results from records already fetched into memory, one RSBItem per row, described by
 * a schema table built from the statement's select list. BuildSchemaTable turns each selected
 * column, alias, formula or constant into a schema row and keeps a map from joined output names to
 * table-qualified paths. It then rejects select-list names it did not record. Read walks the
 * records and asks the connection for the next page when the current page is spent. GetValue
 * resolves the attribute to read for an index, evaluates formulas or constants, parses text to the
 * column type and rounds to the column's scale. ErrorMessages turns numeric codes into exception
 * messages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MelmeTro;

namespace DataAccess
{

    internal class PendingColumn
    {
     
    }

    /// <summary>
    /// A result built from fetched records and a schema table describing the selected columns.
    /// </summary>
    internal class TableDataReader : QueryResult
    {
        /// <summary>
        /// Index of the current record.
        /// </summary>
        private int position = -1;
        /// <summary>
        /// Incremented on every Read of an open result, across fetched pages, and never reset;
        /// GetValue compares it with the trial row limit.
        /// </summary>
        private int rowsRead = 0;
        private ConnectionBase connection;

        private List<PendingColumn> pendingColumns = new List<PendingColumn>();

        /// <summary>
        /// The fetched records.
        /// </summary>
        private List<RSBItem> records;
        /// <summary>
        /// Ordinal for the next schema row; AddSchemaRow advances it and BuildSchemaTable zeroes it
        /// once all rows are added.
        /// </summary>
        private int ordinal = 0;
        /// <summary>
        /// Names of the columns added to the schema table.
        /// </summary>
        private List<string> columnNames = new List<string>();
        /// <summary>
        /// Aliases of the selected columns, keyed by column name.
        /// </summary>
        private Dictionary<string, List<string>> aliases = new Dictionary<string, List<string>>();
        /// <summary>
        /// The table describing the columns.
        /// </summary>
        private DataTable schemaTable;
        internal QueryCommand command;
        /// <summary>
        /// Maps the lower-cased output name of a joined column to its 'tableAlias.column' path;
        /// GetValue reads that path instead of the schema row's base name.
        /// </summary>
        private Dictionary<string, string> columnMap = new Dictionary<string, string>();
        /// <summary>
        /// The connection's value-format setting, passed to TypeMapper when schema values and
        /// record text are parsed.
        /// </summary>
        private string valueFormat = "";

        /// <summary>
        /// Initializes a new instance of the <see cref="TableDataReader" /> class.
        /// </summary>
        /// <param name="records">The records.</param>
        /// <param name="tableColumns">The columns of each table.</param>
        /// <param name="command">The command.</param>
        /// <param name="connection">The connection.</param>
        /// <param name="tableInfo">The table description.</param>
        public TableDataReader(List<RSBItem> records, KeyedCache<string, ItemList<RSBItem>> tableColumns, QueryCommand command, ConnectionBase connection, RSBItem tableInfo)
        {
            this.records = records;
            this.command = command;
            this.connection = connection;
            this.valueFormat = connection.GetSetting(ConnectionBase.ValueFormatProperty);

            // Aliases are collected before the schema table is built, because the select-list
            // branch of BuildSchemaTable reads them.
            if (this.command is SelectStatement)
            {
                this.CollectAliases((SelectStatement)this.command);
            }

            // When no table columns are supplied, they are derived from the records and the table
            // description and stored under the lower-cased table name, which is the key
            // BuildSchemaTable looks up for a single table.
            if (tableColumns == null || tableColumns.Count == 0)
            {
                ItemList<RSBItem> columns = ColumnAttributes.BuildColumns((ItemList<RSBItem>)records, tableInfo, command);
                tableColumns = new KeyedCache<string, ItemList<RSBItem>>();
                tableColumns.Put(this.command.TableName.ToLowerInvariant(), columns);
            }

            this.schemaTable = this.BuildSchemaTable(tableColumns, this.command);
        }

        /// <summary>
        /// Takes a ready schema table. Unlike the other constructor, it builds no column map and
        /// does not check the select list against the table, but it still collects aliases.
        /// </summary>
        public TableDataReader(List<RSBItem> records, DataTable schemaTable, QueryCommand command, ConnectionBase connection)
        {
            this.records = records;
            this.command = command;
            this.connection = connection;
            this.valueFormat = connection.GetSetting(ConnectionBase.ValueFormatProperty);

            if (this.command is SelectStatement)
            {
                this.CollectAliases((SelectStatement)this.command);
            }

            this.schemaTable = schemaTable;
        }

        public override DataTable GetSchemaTable()
        {
            return this.schemaTable;
        }

        /// <summary>
        /// Groups aliases by upper-cased column name. A column selected twice, as in amount AS a
        /// and amount AS b, yields AMOUNT mapped to [a, b]. A select-all statement leaves the map
        /// empty.
        /// </summary>
        private void CollectAliases(SelectStatement statement)
        {
            if (ColumnAttributes.IsSelectAll(statement))
            {
                return;
            }

            for (int i = 0; i < statement.Columns.Count; i++)
            {
                ColumnAlias column = statement.Columns[i];

                if (this.aliases.TryGetValue(column.Name.ToUpper(), out List<string> list))
                {
                    list.Add(column.OutputName);
                }
                else
                {
                    this.aliases.Add(column.Name.ToUpper(), new List<string>(new string[] { column.OutputName }));
                }
            }
        }



        /// <summary>
        /// Appends one schema row. ColumnName and BaseColumnName both get the output name, and the
        /// ordinal columns get the running ordinal, with ColumnPosition one-based. Every other
        /// schema column is filled from the item's attribute of the same name, converted to that
        /// column's type. The upper-cased baseName is recorded for the select-list check at the end
        /// of BuildSchemaTable.
        /// </summary>
        private void AddSchemaRow(string name, string baseName, DataTable table, RSBItem item)
        {
            if (!this.columnNames.Contains(baseName.ToUpper()))
            {
                this.columnNames.Add(baseName.ToUpper());
            }

            DataRow row = table.NewRow();

            foreach (DataColumn column in table.Columns)
            {
                string columnName = column.ColumnName;

                if (columnName.Equals(ColumnAttributes.ColumnName) || columnName.Equals(ColumnAttributes.BaseColumnName))
                {
                    row[columnName] = name;
                }
                else if (columnName.Equals(ColumnAttributes.ColumnOrdinal) || columnName.Equals(ColumnAttributes.ProviderOrdinal))
                {
                    row[columnName] = this.ordinal;
                }
                else if (columnName.Equals(ColumnAttributes.ColumnPosition))
                {
                    row[columnName] = this.ordinal + 1;
                }
                else
                {
                    row[columnName] = TypeMapper.ToColumnValue(item.GetAttr(columnName), column.DataType, this.valueFormat);
                }

            }


            // BaseColumnName is the table's primary key, so adding a second row with the same
            // output name throws a ConstraintException.
            table.Rows.Add(row);
            this.ordinal++;
        }

        /// <summary>
        /// Returns baseName if no mapped name equals it ignoring case; otherwise it tries
        /// baseName1, baseName2 and so on, and maps the chosen name to path. Example: with 'id' and
        /// 'id1' taken, it returns 'id2'.
        /// </summary>
        private string GetUniqueName(string baseName, string path)
        {
            string name = baseName;
            for (int suffix = 1; ; suffix++)
            {
                bool exists = this.columnMap.ContainsKey(name.ToLowerInvariant());
                if (!exists)
                {
                    break;
                }
                // The suffix is appended to the original base name each time, not to the previous
                // attempt.
                name = baseName + suffix;
            }

            this.columnMap[name.ToLowerInvariant()] = path;
            string result = name;
            return result;
        }

        /// <summary>
        /// Builds the schema table in one of three ways. A GetDeletedStatement gets only the
        /// table's computed columns. SELECT * gets every column of the single table, or of every
        /// joined table under unique names. Any other statement gets one row per selected alias,
        /// resolved as formula, constant, table column or joined column. Afterwards every
        /// select-list name must have been recorded.
        /// </summary>
        private DataTable BuildSchemaTable(KeyedCache<string, ItemList<RSBItem>> tableColumns, QueryCommand command)
        {
            DataTable table = new DataTable();
            for (int i = 0; i < ColumnAttributes.SchemaColumnNames.Length; i++)
            {
                DataColumn column = new DataColumn(ColumnAttributes.SchemaColumnNames[i], ColumnAttributes.SchemaColumnTypes[i]);
                table.Columns.Add(column);
            }

            // The primary key keeps output names unique within the table.
            table.PrimaryKey = new DataColumn[]
			{
				table.Columns[ColumnAttributes.BaseColumnName]
			};

            if (command is GetDeletedStatement)
            {
                List<RSBItem> items = (List<RSBItem>)tableColumns.Get(command.TableName.ToLower());
                foreach (RSBItem item in items)
                {
                    ColumnInfo info = new ColumnInfo(item);
                    if (info.IsComputed())
                    {
                        this.AddSchemaRow(info.GetName(), info.GetName(), table, item);
                    }
                }
            }
            else if (command.Columns.Count == 1 && command.Columns[0].Name.Equals("*"))
            {
                // Single table: columns keep their own names and order.
                if (command.Joins == null || command.Joins.GetCount() < 1)
                {
                    List<RSBItem> items = (List<RSBItem>)tableColumns.Get(command.TableName.ToLowerInvariant());
                    for (int i = 0; i < items.Count; i++)
                    {
                        RSBItem item = items[i];
                        string name = item.GetAttr(ColumnAttributes.ColumnName);
                        this.AddSchemaRow(name, name, table, item);
                    }
                }
                else
                {
                    // Joined tables: a column named like one already added gets a numeric suffix,
                    // and its output name is mapped to the table alias path so GetValue reads the
                    // right attribute.
                    foreach (DictionaryEntry entry in tableColumns)
                    {
                        string tableKey = (string)entry.Key;
                        string tableAlias = tableKey;
                        ItemList<RSBItem> items = (ItemList<RSBItem>)entry.Value;
                        // The table's alias is the last non-empty alias entry whose key matches
                        // the table key, ignoring case; without one, the key itself is used.
                        foreach (DictionaryEntry aliasEntry in command.TableAliases)
                        {
                            if (((string)aliasEntry.Key).Equals(tableKey, StringComparison.InvariantCultureIgnoreCase) && aliasEntry.Value != null && !((string)aliasEntry.Value).Equals(""))
                            {
                                tableAlias = (string)aliasEntry.Value;
                            }
                        }
                        for (int i = 0; i < items.Count; i++)
                        {
                            // A new ColumnItem is built from the cached item's attributes, marked
                            // joined, and given the output name, source column name and source
                            // table name.
                            RSBItem item = new ColumnItem(AttributeBag.Copy(((ColumnItem)items[i]).GetAttributes(), false));
                            ((ColumnItem)item).SetJoined(true);
                            string sourceName = item.GetAttr(ColumnAttributes.ColumnName);
                            string uniqueName = this.GetUniqueName(sourceName, tableAlias + "." + sourceName);
                            item.SetAttr(ColumnAttributes.ColumnName, uniqueName);
                            item.SetAttr(ColumnAttributes.SourceColumnName, sourceName);
                            item.SetAttr(ColumnAttributes.SourceTableName, tableKey);
                            this.AddSchemaRow(uniqueName, sourceName, table, item);
                        }
                    }
                }
            }
            else
            {
                // Each alias is tried first as a formula name, then as a constant, and only then
                // as a column; with no connection, both lookups are skipped.
                foreach (string key in this.aliases.Keys)
                {
                    List<string> aliasList = this.aliases[key.ToUpper()];
                    foreach (string alias in aliasList)
                    {
                        Formula formula = null;
                        if (this.connection != null)
                        {
                            formula = this.connection.FindFormula(alias);
                        }

                        if (formula != null)
                        {
                            FormulaInfo info = formula.GetInfo();
                            // The item is typed by the formula's result type; its schema row is
                            // named by the alias, and the selected name is recorded for the check.
                            RSBItem item = ColumnAttributes.CreateColumn(command.TableName, key, this.ordinal, info.ResultType, false, false, "This column is automatically generated and maps to the formula " + info.Name);
                            this.AddSchemaRow(alias, key, table, item);
                        }
                        else
                        {
                            ConstantValue constant = null;
                            if (this.connection != null)
                            {
                                constant = this.connection.FindConstant(alias);
                            }

                            if (constant != null)
                            {
                                // A constant's type is inferred. A number that parses as an int
                                // gives 'int' (e.g. '42'), any other number gives 'double' (e.g.
                                // '4.5'), a boolean gives 'bool', and anything else gives
                                // 'string'.
                                string typeName = "string";

                                if (constant.Kind == ValueKind.Number)
                                {
                                    int number = -1;
                                    if (int.TryParse(constant.Value, out number))
                                    {
                                        typeName = "int";
                                    }
                                    else
                                    {
                                        typeName = "double";
                                    }
                                }
                                else if (constant.Kind == ValueKind.Boolean)
                                {
                                    typeName = "bool";
                                }

                                RSBItem item = ColumnAttributes.CreateColumn(command.TableName, key, this.ordinal, typeName, false, false, "This column ia automatically generated and maps to a constant.");
                                this.AddSchemaRow(alias, key, table, item);

                            }
                            else if (command.Joins == null || command.Joins.GetCount() < 1)
                            {
                                // Without joins, the first table column whose name equals the
                                // selected name, ignoring case and any 'table.' or 'alias.' before
                                // it, is used; if none matches, no row is added.
                                List<RSBItem> items = (List<RSBItem>)tableColumns.Get(command.TableName.ToLowerInvariant());
                                string name = key.Substring(key.IndexOf('.') + 1);
                                for (int i = 0; i < items.Count; i++)
                                {
                                    RSBItem item = items[i];
                                    if (string.Compare(item.GetAttr(ColumnAttributes.ColumnName), name, true) != 0)
                                    {
                                        continue;
                                    }
                                    this.AddSchemaRow(alias, name, table, item);
                                    break;
                                }
                            }
                            else
                            {
                                // With joins, the selected name must be the qualified form
                                // 'tableAlias.column', compared ignoring case; the alias becomes
                                // the output name and is mapped to that path.
                                foreach (DictionaryEntry entry in tableColumns)
                                {
                                    string tableKey = (string)entry.Key;
                                    string tableAlias = tableKey;
                                    ItemList<RSBItem> items = (ItemList<RSBItem>)entry.Value;
                                    foreach (DictionaryEntry aliasEntry in command.TableAliases)
                                    {
                                        if (((string)aliasEntry.Key).Equals(tableKey, StringComparison.InvariantCultureIgnoreCase) && aliasEntry.Value != null && !((string)aliasEntry.Value).Equals(""))
                                        {
                                            tableAlias = (string)aliasEntry.Value;
                                        }
                                    }
                                    for (int i = 0; i < items.Count; i++)
                                    {
                                        RSBItem item = new ColumnItem(AttributeBag.Copy(((ColumnItem)items[i]).GetAttributes(), false));
                                        ((ColumnItem)item).SetJoined(true);
                                        string sourceName = item.GetAttr(ColumnAttributes.ColumnName);
                                        if (string.Compare(tableAlias + "." + sourceName, key, true) == 0)
                                        {
                                            this.columnMap[alias.ToLowerInvariant()] = tableAlias + "." + sourceName;
                                            item.SetAttr(ColumnAttributes.ColumnName, alias);
                                            item.SetAttr(ColumnAttributes.SourceColumnName, sourceName);
                                            item.SetAttr(ColumnAttributes.SourceTableName, tableKey);
                                            this.AddSchemaRow(alias, sourceName, table, item);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Each selected name, stripped of everything up to its first dot, must be among the
            // recorded base names, or a 400 error is thrown. Example: 't.amount' is checked as
            // AMOUNT, and '*' is exempt.
            using (ColumnEnumerator<ColumnAlias> enumerator = command.Columns.Enumerate())
            {
                while (enumerator.MoveNext())
                {
                    ColumnAlias column = enumerator.Current;
                    string name = (column.Name.IndexOf(".") != -1) ? column.Name.Substring(column.Name.IndexOf(".") + 1) : column.Name;
                    if (!this.columnNames.Contains(name.ToUpper()) & !name.Equals("*"))
                    {
                        throw ErrorMessages.CreateExceptionWithDetail(400, "Column \"" + column.Name + "\" doesn't exist.");
                    }
                }
            }

            this.ordinal = 0;
            DataTable result = table;
            return result;
        }

        /// <summary>
        /// Returns true if there was another Record
        /// </summary>
        /// <returns></returns>
        public override bool HasCurrentRow()
        {

            // True only between a successful Read and the end of the records. It is false after
            // Close (records null), before the first Read (position -1) and once position reaches
            // Count.
            bool result;
            if (this.records == null)
            {
                result = false;
            }
            else
            {
                bool beforeStart = this.position < 0;
                if (beforeStart)
                {
                    result = false;
                }
                else
                {
                    bool pastEnd = this.position >= this.records.Count;
                    if (pastEnd)
                    {
                        result = false;
                    }
                    else
                    {
                        result = true;
                    }
                }
            }
            return result;

        }

        /// <summary>
        /// Reads the next Record if found.
        /// </summary>
        public override bool Read()
        {
            // After Close, records is null and Read keeps returning false.
            bool result;
            bool closed = this.records == null;
            if (closed)
            {
                result = false;
            }
            else
            {
                this.position++;
                this.rowsRead++;

                // When the current page is spent and a next-page token exists, the connection
                // supplies the next page and reading restarts at its first record; an empty page
                // ends the read. Example: with 3 records, the fourth Read moves position to 3 and
                // fetches.
                if (this.position >= this.records.Count && this.NextPageToken != null)
                {
                    this.records = (List<RSBItem>)this.connection.FetchNextPage(this);
                    this.position = 0;
                }

                result = this.position < this.records.Count;
            }
            return result;
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public override void Close()
        {
            // Clearing records makes Read and HasCurrentRow report false; GetValue needs the
            // schema table, so it can no longer be used afterwards.
            this.records = null;
            this.schemaTable = null;
            this.position = -1;
        }

        /// <summary>
        /// Reads the column.
        /// </summary>
        /// <param name="index">The column index.</param>
        /// <returns></returns>
        public override object GetValue(int index)
        {

            // Reads column index of the current record. Read must have returned true first, since
            // the record is taken by position without a check.
            string baseColumnName = "";
            string columnName = "";
            string typeName = "string";
            // The schema row at index supplies this column's names, type, key flag and scale.
            DataRow row = this.schemaTable.Rows[index];
            baseColumnName = (row["basecolumnname"] as string);
            columnName = (row["columnname"] as string);

            if (string.IsNullOrEmpty(baseColumnName))
            {
                baseColumnName = "";
            }
            if (string.IsNullOrEmpty(columnName))
            {
                columnName = "";
            }
            columnName = columnName.ToLowerInvariant();
            // A joined column's output name maps to its 'tableAlias.column' path, which replaces
            // the base name as the attribute to read.
            bool notMapped = this.columnMap.Count <= 0 || !this.columnMap.ContainsKey(columnName);
            if (!notMapped)
            {
                baseColumnName = this.columnMap[columnName];
            }

            // In server mode, for tables whose name doesn't start with 'sys_', the output name is
            // read directly instead.
            bool useColumnName = ServerFlags.IsServer && this.command != null && !this.command.TableName.StartsWith("sys_");
            if (useColumnName)
            {
                baseColumnName = columnName;
            }

            // Names registered as functions are read as they are; other names are normalized
            // first.
            bool notFunction = FunctionRegistry.Find(baseColumnName) == null;
            if (notFunction)
            {
                baseColumnName = IdentifierHelper.Normalize(baseColumnName);
            }

            // The type comes from DataType, else ProviderType; a missing or non-Type value falls
            // back to 'string'.
            Type type = typeof(string);
            if (row.Table.Columns.Contains(ColumnAttributes.DataType))
            {
                type = (row[ColumnAttributes.DataType] as Type);
            }
            else if (row.Table.Columns.Contains(ColumnAttributes.ProviderType))
            {
                type = (row[ColumnAttributes.ProviderType] as Type);
            }
            if (type != null)
            {
                typeName = TypeMapper.ToTypeName(type);
            }
            else
            {
                typeName = "string";
            }
            bool isKey = RSBUtils.GetAsBool(row[ColumnAttributes.IsKey].ToString());

            // In trial builds, once more rows have been read than TrialRowLimit, non-key string
            // columns return a fixed placeholder. Example: with a limit of 10, string values from
            // the 11th Read on are masked, while key and non-string columns still come through.
            bool isTrial = this.connection != null && this.connection.IsTrial && this.rowsRead > this.connection.TrialRowLimit && !isKey && typeName.ToLower().Equals("string");
            object result;
            if (isTrial)
            {
                result = "N/A-Trial Version";
            }
            else
            {
                RSBItem record = this.records[this.position];
                object value = null;

                // The record's raw text for the column; a formula or constant below may replace
                // it.
                string text = record.GetAttr(baseColumnName);
                Formula formula = null;
                if (this.connection != null)
                {
                    formula = this.connection.FindFormula(columnName);
                }

                // A formula named like the output column is evaluated against the whole record; in
                // server mode, only SCOPE_IDENTITY is evaluated here.
                if (formula != null && (!ServerFlags.IsServer || formula.GetInfo().Name.Equals("SCOPE_IDENTITY")))
                {
                    value = (text = formula.Evaluate(record));
                }
                ConstantValue constant = null;
                // Constants apply only outside server mode and only when no formula produced a
                // value.
                if (value == null && !ServerFlags.IsServer && this.connection != null)
                {
                    constant = this.connection.FindConstant(columnName);
                    if (constant != null)
                    {
                        value = (text = constant.Value);
                    }
                }
                // A 'type' column yields a System.Type, with string as the default for empty text;
                // this path returns early and skips the scale rounding.
                if (typeName.Equals("type"))
                {
                    if (string.IsNullOrEmpty(text))
                    {
                        return typeof(string);
                    }
                    value = TypeMapper.ToType(text);
                }
                else
                {
                    // All other columns are parsed from text to the column type using the
                    // connection's value format.
                    value = TypeMapper.ParseValue(text, typeName, this.valueFormat);
                }
                // The scale is read as an int. A scale of 255 skips rounding; any other scale
                // rounds doubles to between 0 and 15 places and decimals to between 0 and 28.
                // Example: scale 2 turns 3.14159 into 3.14.
                double numericScale = (int)row["numericscale"];
                if (numericScale != 255)
                {
                    if (value is double)
                    {
                        double number = (double)value;
                        value = System.Math.Round(number, System.Math.Min(System.Math.Max(0, (int)numericScale), 15));
                    }
                    else if (value is decimal)
                    {
                        decimal number = (decimal)value;
                        value = System.Math.Round(number, System.Math.Min(System.Math.Max(0, (int)numericScale), 28));
                    }
                }
                result = value;
            }

            return result;
        }

        public override bool HasRows()
        {
            // Counts only the records held now, not pages still to fetch; it needs records that
            // have not been cleared by Close.
            return this.records.Count > 0;
        }
    }

    /// <summary>
    /// Creates the exceptions raised by the data access layer, with their standard messages.
    /// </summary>
    internal sealed class ErrorMessages
    {

        /// <summary>
        /// Wraps the standard message for code in a plain Exception.
        /// </summary>
        internal static Exception CreateException(int code)
        {
            return new Exception(ErrorMessages.GetMessage(code));
        }

        internal static Exception CreateExceptionWithDetail(int code, string detail)
        {
            // The message is the code's text, a colon, then detail; a code with no text, such as
            // 400, gives just the colon and the detail.
            return new Exception(ErrorMessages.GetMessage(code) + ":" + detail);
        }

        /// <summary>
        /// Gets the exception message.
        /// </summary>
        /// <param name="code">The error code.</param>
        /// <returns></returns>
        internal static string GetMessage(int code)
        {
            string message;
            // Maps codes to fixed texts: 101 timeout; 200 and 201 connection state; 240 missing
            // connection; 300 to 302 reader position; 401 and 402 unresolved function and
            // unsupported join; 450 offline. Any other code yields an empty string.
            switch (code)
            {
                case 101:
                    message = "The command could not be executed within the specified timeout.";
                    break;
                default:
                    if (code == 200)
                    {
                        message = "The connection is already open.";
                    }
                    else if (code == 201)
                    {
                        message = "Cannot execute a command on a closed connection.";
                    }
                    else if (code == 240)
                    {
                        message = "You must specify a connection object before executing the command.";
                    }
                    else
                    {
                        switch (code)
                        {

                            case 300:
                                message = "Cannot read a closed data reader.";
                                break;
                            case 301:
                                message = "Cannot access values on result set without calling Read() at least once.";
                                break;
                            case 302:
                                message = "Cannot read past the last record in the result set.";
                                break;
                            case 450:
                                message = "The specified command cannot be executed when offline.";
                                break;
                            case 401:
                                message = "Unable to resolve the function name.";
                                break;
                            case 402:
                                message = "Cannot execute the command. SQL join is not supported.";
                                break;
                            default:
                                message = "";
                                break;
                        }
                    }
                    break;
            }
            return message;
        }

        /// <summary>
        /// Returns the given exception itself, unchanged.
        /// </summary>
        internal static Exception PassThrough(Exception exception)
        {
            Exception result = exception;
            return result;
        }
    }
}
