/*
 * Adapts an ADO.NET IDataReader to QueryResult. Each row of the reader's schema table becomes an
 * RSBItem column description, and each value read is converted to that item's data type. The
 * four-argument constructor matches schema rows first against caller-supplied items and then
 * against the connection's table columns, and writes the matched attributes back into the schema
 * table it later returns. The other constructors build items straight from the schema rows. Read,
 * HasCurrentRow and GetValue pass through to the wrapped reader, and items are indexed by the
 * reader's field ordinal. Close closes the reader and then releases the command context.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MelmeTro;

namespace DataAccess
{
    /// <summary>
    /// Wraps an <see cref="IDataReader"/> and describes its columns as items.
    /// </summary>
    internal sealed class SchemaDataReader : QueryResult
    {
        /// <summary>
        /// The wrapped reader.
        /// </summary>
        private System.Data.IDataReader reader;
        /// <summary>
        /// Holds the column descriptions.
        /// </summary>
        private List<RSBItem> items;

        /// <summary>
        /// Released in Close, after the wrapped reader has been closed.
        /// </summary>
        private DbSession context;
        /// <summary>
        /// True if there was another Record in the set
        /// </summary>
        private bool hasCurrentRow = false;
        /// <summary>
        /// When false, ConvertValue returns provider values unchanged. DBNull and the two boolean
        /// marker strings are still handled.
        /// </summary>
        private bool convertValues = true;
        /// <summary>
        /// Replaced by every constructor; GetSchemaTable returns whichever table the constructor
        /// stored.
        /// </summary>
        private System.Data.DataTable schemaTable = new System.Data.DataTable();

        /// <summary>
        /// Initializes a new instance of the <see cref="SchemaDataReader" /> class.
        /// </summary>
        /// <param name="context">The command context.</param>
        /// <param name="reader">The reader.</param>
        /// <param name="name">Not used.</param>
        internal SchemaDataReader(DbSession context, System.Data.IDataReader reader, string name)
        {
            this.reader = reader;
            this.context = context;
            // Items are built one per schema row, in row order, so items[i] must describe reader
            // field i as GetValue expects.
            items = this.CreateItems(reader.GetSchemaTable());
            schemaTable = reader.GetSchemaTable();
        }

        internal SchemaDataReader(DbSession context, System.Data.IDataReader reader, System.Collections.Generic.List<RSBItem> knownItems, ConnectionBase connection)
        {
            this.reader = reader;
            this.context = context;
            // The schema table is stored before BuildItems runs because BuildItems rewrites its
            // rows in place, so the stored table ends up carrying the matched items' attributes.
            schemaTable = reader.GetSchemaTable();
            items = this.BuildItems(connection, ref schemaTable, knownItems);
        }

        /// <summary>
        /// Resolves one item per schema row, in row order, trying three sources in turn. First is
        /// the first known item whose column name equals the row's BaseColumnName, ignoring case.
        /// Next is the first matching column of the row's base table from connection.GetColumns.
        /// Last is an item built from the row itself. A matched item is cloned and renamed to the
        /// row's ColumnName, so an aliased result column keeps its alias while inheriting the base
        /// column's attributes. Each row's descriptive columns are then overwritten from the item.
        /// </summary>
        private List<RSBItem> BuildItems(ConnectionBase connection, ref DataTable schema, List<RSBItem> knownItems)
        {
            List<RSBItem> result = new List<RSBItem>();
            // Caches each base table's columns under its upper-cased name, so a table is fetched
            // from the connection once per call however many rows refer to it. Example: rows from
            // 'Invoice' and 'INVOICE' share the key INVOICE.
            Dictionary<string, List<RSBItem>> tableColumns = new Dictionary<string, List<RSBItem>>();
            foreach (DataColumn column in schema.Columns) 
            {
                // Columns are made writable so the item attributes can be stored into the rows
                // below.
                column.ReadOnly = false;
            }

            foreach (DataRow row in schema.Rows)
            {
                // A DBNull base column or table name is treated as empty text.
                string baseColumnName = row["BaseColumnName"] == DBNull.Value ? "" : (string)row["BaseColumnName"];
                string baseTableName = row["BaseTableName"] == DBNull.Value ? "" : (string)row["BaseTableName"];

                RSBItem item = null;

                foreach (RSBItem known in knownItems)
                {
                    if (known.GetAttr(ColumnAttributes.ColumnName).ToLower().Equals(baseColumnName.ToLower()))
                    {
                        item = ItemFactory.CloneItem(known);
                        break;
                    }
                }

                // The table lookup runs only when no known item matched and the row names a base
                // table; otherwise the row falls through to CreateItem.
                if (item == null && !string.IsNullOrEmpty(baseTableName))
                {
                    string tableKey = baseTableName.ToUpper();
                    List<RSBItem> columns = null;

                    if (!tableColumns.ContainsKey(tableKey))
                    {
                        columns = (List<RSBItem>)connection.GetColumns(tableKey);
                        tableColumns[tableKey] = columns;
                    }
                    else
                    {
                        columns = tableColumns[tableKey];
                    }

                    foreach (RSBItem known in columns)
                    {
                        if (known.GetAttr(ColumnAttributes.ColumnName).ToLower().Equals(baseColumnName.ToLower()))
                        {
                            item = ItemFactory.CloneItem(known);
                            break;
                        }
                    }
                }

                if (item == null)
                {
                    item = this.CreateItem(row);
                }
                else
                {
                    // A matched item carries the base column's name; the result column's own name,
                    // such as an alias, replaces it.
                    item.SetAttr(ColumnAttributes.ColumnName, row["ColumnName"].ToString());
                }

                // Each attribute below is written only if the provider's schema table has a column
                // of that name; missing columns are simply skipped.
                if (schema.Columns.Contains("ColumnSize"))
                {
                    row["ColumnSize"] = RSBUtils.GetAsInt(item.GetAttr("ColumnSize"));
                }

                if (schema.Columns.Contains("NumericPrecision"))
                {
                    row["NumericPrecision"] = RSBUtils.GetAsInt(item.GetAttr("NumericPrecision"));
                }

                if (schema.Columns.Contains("NumericScale"))
                {
                    row["NumericScale"] = RSBUtils.GetAsInt(item.GetAttr("NumericScale"));
                }

                if (schema.Columns.Contains("IsUnique"))
                {
                    row["IsUnique"] = RSBUtils.GetAsBool(item.GetAttr("IsUnique"));
                }

                if (schema.Columns.Contains("IsKey"))
                {
                    row["IsKey"] = RSBUtils.GetAsBool(item.GetAttr("IsKey"));
                }

                if (schema.Columns.Contains("BaseCatalogName"))
                {
                    row["BaseCatalogName"] = item.GetAttr("BaseCatalogName");
                }

                if (schema.Columns.Contains("BaseSchemaName"))
                {
                    row["BaseSchemaName"] = item.GetAttr("BaseSchemaName");
                }

                // The DataType schema column holds a System.Type, so the item's type name is
                // mapped back to a Type before storing.
                if (schema.Columns.Contains("DataType"))
                {
                    row["DataType"] = TypeMapper.ToType(item.GetAttr("DataType"));
                }

                if (schema.Columns.Contains("AllowDBNull"))
                {
                    row["AllowDBNull"] = RSBUtils.GetAsBool(item.GetAttr("AllowDBNull"));
                }

                result.Add(item);
            }

            return result;
        }

        /// <summary>
        /// Builds one item per schema row with no lookups, keeping the schema's row order.
        /// </summary>
        private List<RSBItem> CreateItems(DataTable schema)
        {
            List<RSBItem> result = new List<RSBItem>();

            foreach (DataRow row in schema.Rows)
            {
                result.Add(this.CreateItem(row));
            }

            return result;
        }

        /// <summary>
        /// Builds an item from the schema row's own values. ColumnName, ColumnOrdinal and DataType
        /// are cast directly, so they must be present and non-null. BaseTableName falls back to
        /// empty and IsKey to false when they are DBNull.
        /// </summary>
        private RSBItem CreateItem(DataRow row)
        {
            string columnName = (string)row["ColumnName"];

            string tableName = row["BaseTableName"] == DBNull.Value ? "" : (string)row["BaseTableName"];

            bool isKey = row["IsKey"] != DBNull.Value && ((bool)row["IsKey"]);
            int ordinal = (int)row["ColumnOrdinal"];
            string dataType = TypeMapper.ToTypeName((System.Type)row["DataType"]);
            // Concatenating with an empty string turns DBNull into empty text, so a missing
            // IsReadOnly reaches GetAsBool as an empty string rather than null.
            bool readOnly = RSBUtils.GetAsBool((row["IsReadOnly"] + "").ToLowerInvariant());
            string description = "";

            RSBItem item = ColumnAttributes.CreateColumn(tableName, columnName, ordinal, dataType, isKey, readOnly, description);

            // IsExpression is kept as lower-case text ('true', 'false' or empty), not as a bool.
            item.SetAttr(ColumnAttributes.IsExpression, (row["IsExpression"] + "").ToLowerInvariant());

            RSBItem result = item;

            return result;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SchemaDataReader" /> class.
        /// </summary>
        /// <param name="context">The command context.</param>
        /// <param name="reader">The reader.</param>
        internal SchemaDataReader(DbSession context, System.Data.IDataReader reader) : this(context, reader, "")
        {

        }

        /// <summary>
        /// Describes this instance.
        /// </summary>
        /// <returns></returns>
        public override List<RSBItem> GetItems()
        {
            return items;
        }

        /// <summary>
        /// Sets whether values are converted to their column types.
        /// </summary>
        /// <param name="convert">if set to <c>true</c> values are converted.</param>
        public void SetConvertValues(bool convert)
        {
            // Affects only values read after the call.
            this.convertValues = convert;
        }

        /// <summary>
        /// Reads the column.
        /// </summary>
        /// <param name="index">The column index.</param>
        /// <returns></returns>
        public override object GetValue(int index)
        {
            // The index serves both as the reader's field ordinal and as the position in items, so
            // the two must line up.
            object value = this.reader.GetValue(index);
            RSBItem item = items[index];
            value = this.ConvertValue(value, item);
            return value;
        }

        /// <summary>
        /// Returns null for DBNull and turns the marker strings __1_true__ and __0_false__ into
        /// true and false. Otherwise, when conversion is on, it converts to the type named by the
        /// item's DataType attribute.
        /// </summary>
        private object ConvertValue(object value, RSBItem item)
        {

            if (value == DBNull.Value)
            {
                return null;
            }

            string text = value as string;

            if (text == "__0_false__")
            {
                return false;
            }

            if (text == "__1_true__")
            {
                return true;
            }

            if (!this.convertValues)
            {
                return value;
            }

            if (value != null)
            {

                string typeName = item.GetAttr(ColumnAttributes.DataType);

                // Boolean columns have their own rule. Text is true only when it is exactly 'true'
                // or '1', and any other text, such as 'yes', is false. Non-text values go through
                // Convert.ToBoolean, so an int 0 becomes false and 5 becomes true.
                if (typeof(bool) == TypeMapper.ToType(typeName))
                {
                    if (text != null)
                    {

                        if (text == "true" || text == "1" || text == "__1_true__")
                        {
                            value = true;
                        }
                        else
                        {
                            value = false;
                        }
                    }
                    else
                    {
                        value = Convert.ToBoolean(

                            value);
                    }

                }
                else
                {
                    // Other types use Convert.ChangeType, which throws when the value can't be
                    // converted, for example the text 'abc' into an int column.
                    value = Convert.ChangeType(
                        value, TypeMapper.ToType(typeName));
                }
            }

            return value;
        }

        /// <summary>
        /// Returns true if there was another Record
        /// </summary>
        /// <returns></returns>
        public override bool HasCurrentRow()
        {
            return this.hasCurrentRow;
        }

        /// <summary>
        /// Reads the next Record if found.
        /// </summary>
        public override bool Read()
        {
            // Stored so HasCurrentRow can answer without touching the reader.
            this.hasCurrentRow = this.reader.Read();
            return this.hasCurrentRow;
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public override void Close()
        {
            // The reader is closed before the context is released.
            this.reader.Close();
            this.context.Release();
        }

        public override bool HasRows()
        {
            // Only DbDataReader exposes HasRows; any other IDataReader reports false here.
            return this.reader is System.Data.Common.DbDataReader ? ((System.Data.Common.DbDataReader)this.reader).HasRows : false;
        }

        public override DataTable GetSchemaTable()
        {
            return this.schemaTable;
        }
    }
}
