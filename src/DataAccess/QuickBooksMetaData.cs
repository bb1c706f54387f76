/*
 * Resolves the columns a parsed query will return, using the table descriptions the session
 * supplies. ColumnMapper loads every referenced table's columns into ColumnInfo lists, then builds
 * an ordered column list and a lowercase name-to-ordinal map whose ordinals start at 1. For a
 * select with a select list, each item is matched to a table column, or else to a session formula
 * or constant. Any item that matches none of these stops the load with a 400 error. ColumnInfo
 * wraps one column item together with an optional alias and an availability flag, which marks
 * placeholders for names no table knows.
 */
using System;
using RSSBus;

namespace DataAccess
{
    internal class ColumnMapper
    {
        private DataSession session;
        private QueryCommand query;
        /// <summary>
        /// Keyed by lowercase table name; each list keeps the session's column order.
        /// </summary>
        private LookupMap<string, ItemList<ColumnInfo>> tables = new LookupMap<string, ItemList<ColumnInfo>>();
        /// <summary>
        /// Maps the lowercased value of each kept query.AliasMap entry to its lowercased key.
        /// </summary>
        private LookupMap<string, string> aliases = new LookupMap<string, string>();
        /// <summary>
        /// Holds the lowercase names of joined tables; only the key matters, and the stored value
        /// is always 0.
        /// </summary>
        private LookupMap<string, int> joins = new LookupMap<string, int>();
        /// <summary>
        /// Maps lowercase result-column names to their 1-based positions in columns.
        /// </summary>
        private LookupMap<string, int> ordinals = new LookupMap<string, int>();
        private ItemList<ColumnInfo> columns = new ItemList<ColumnInfo>();

        public ColumnMapper(DataSession session, QueryCommand query)
        {
            this.session = session;
            Load(query);
        }

        private void Load(QueryCommand query)
        {
            int index = 0;
            this.query = query;
            // The main table is registered before the alias loop and the joins, so FindColumn can
            // always search it.
            AddTable(query.TableName);
            RecordEnumerator aliasKeys = query.AliasMap.Iterator();
            while (aliasKeys.HasNext())
            {
                string key = (string)aliasKeys.Next();
                string value = query.AliasMap.Get(key);
                // Entries where StringHelper.IsEmpty is true for the key or the value are skipped;
                // both parts are lowercased so later lookups ignore case.
                if (!StringHelper.IsEmpty(key) && !StringHelper.IsEmpty(value))
                {
                    aliases.Put(value.ToLower(), key.ToLower());
                }
            }

            if (this.query is SelectStatement)
            {
                SelectStatement select = (SelectStatement)this.query;
                using (ItemEnumerator<JoinClause> joinItems = select.Joins.Iterator())
                {
                    while (joinItems.MoveNext())
                    {
                        JoinClause join = joinItems.Current;
                        AddTable(join.TableName);
                        // Recording the table in joins makes FindColumn flag columns qualified
                        // with this table's name as keys.
                        joins.Put(join.TableName.ToLower(), 0);
                    }
                }
                // When this check passes, the method returns after the select list; otherwise
                // control falls through to the GetDeleted or all-columns branches below.
                if (!ColumnHelper.SelectsAll(select))
                {
                    using (ItemEnumerator<ColumnAlias> selected = select.Columns.Iterator())
                    {
                        while (selected.MoveNext())
                        {
                            ColumnAlias alias = selected.Current;
                            ColumnInfo column = FindColumn(alias.Name);
                            // The column is a clone from FindColumn, so setting its alias and item
                            // does not change the shared entry in tables.
                            column.SetAlias(alias);
                            columns.Add(column);
                            // The ordinal is stored under the select item's S lowercased, so the
                            // first item gets 1 and the second gets 2.
                            ordinals.Put(alias.OutputName.ToLower(), index + 1);
                            if (!column.Exists())
                            {
                                Formula formula = null;
                                if (session != null)
                                {
                                    // A name no table knows is looked up first as a session
                                    // formula, then as a constant; the formula path increments
                                    // index and continues, skipping the existence check below.
                                    formula = session.FindFormula(alias.OutputName);
                                }
                                if (formula != null)
                                {
                                    FormulaInfo info = formula.GetInfo();
                                    // The generated item takes the formula's ResultType as its type and is
                                    // placed at the current index.
                                    RSBItem formulaItem = ColumnHelper.CreateColumn(query.TableName, column.GetName(), index, info.ResultType, false, false, "This column is automatically generated and maps to the formula " + info.Name);
                                    column.SetItem(formulaItem);
                                    index++;
                                    continue;
                                }
                                ConstantValue constant = null;
                                if (session != null)
                                {
                                    constant = session.FindConstant(alias.OutputName);
                                }
                                if (constant != null)
                                {
                                    string type = "string";
                                    // Number constants become int when int.Parse succeeds and
                                    // double otherwise, so '42' gives int while '4.2' or
                                    // '3000000000' gives double; booleans give bool, and
                                    // everything else stays string.
                                    if (constant.Kind == ValueKind.Number)
                                    {
                                        try
                                        {
                                            int.Parse(constant.Value);
                                            type = "int";
                                        }
                                        catch (Exception)
                                        {
                                            type = "double";
                                        }
                                    }
                                    else if (constant.Kind == ValueKind.Boolean)
                                    {
                                        type = "bool";
                                    }
                                    RSBItem constantItem = ColumnHelper.CreateColumn(query.TableName, column.GetName(), index, type, false, false, "This column ia automatically generated and maps to a constant.");
                                    column.SetItem(constantItem);
                                }
                            }
                            index++;
                            // If neither a formula nor a constant matched, the placeholder is
                            // still unavailable, and the load fails with a 400 error naming the
                            // column.
                            if (!column.Exists())
                            {
                                throw ErrorMessages.CreateExceptionWithDetail(400, "Column \"" + column.GetName() + "\" doesn't exist.");
                            }
                        }
                    }
                    return;
                }
            }

            // For a GetDeletedStatement, only the computed columns of the main table are exposed,
            // and no existence check is made.
            if (this.query is GetDeletedStatement)
            {
                ItemList<ColumnInfo> tableColumns = GetColumnsByAlias(query.TableName);
                using (ItemEnumerator<ColumnInfo> items = tableColumns.Iterator())
                {
                    while (items.MoveNext())
                    {
                        ColumnInfo column = items.Current;
                        if (column.IsComputed())
                        {
                            columns.Add(column);
                            ordinals.Put(column.ErrorFactory().ToLower(), index + 1);
                            index++;
                        }
                    }
                }
            }
            else
            {
                // Otherwise every column of every registered table is exposed in the order the map
                // enumerates them, each keyed by its alias name or plain name.
                RecordEnumerator tableKeys = tables.Iterator();
                while (tableKeys.HasNext())
                {
                    string key = (string)tableKeys.Next();
                    using (ItemEnumerator<ColumnInfo> items = tables.Get(key).Iterator())
                    {
                        while (items.MoveNext())
                        {
                            ColumnInfo column = items.Current;
                            columns.Add(column);
                            ordinals.Put(column.ErrorFactory().ToLower(), index + 1);
                            if (!column.Exists())
                            {
                                throw ErrorMessages.CreateExceptionWithDetail(400, "Column \"" + column.GetName() + "\" doesn't exist.");
                            }
                            index++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wraps each item in a ColumnInfo and keeps the order; each ColumnInfo holds a reference
        /// to the same item it was given.
        /// </summary>
        private static ItemList<ColumnInfo> ToColumns(ItemList<RSBItem> items)
        {
            ItemList<ColumnInfo> result = new ItemList<ColumnInfo>();
            using (ItemEnumerator<RSBItem> enumerator = items.Iterator())
            {
                while (enumerator.MoveNext())
                {
                    result.Add(new ColumnInfo(enumerator.Current));
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the first column whose GetName matches by TextHelper.EqualsIgnoreCase, or null when none
        /// does.
        /// </summary>
        private ColumnInfo FindByName(string name, ItemList<ColumnInfo> list)
        {
            using (ItemEnumerator<ColumnInfo> enumerator = list.Iterator())
            {
                while (enumerator.MoveNext())
                {
                    ColumnInfo column = enumerator.Current;
                    if (TextHelper.EqualsIgnoreCase(name, column.GetName()))
                    {
                        return column;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Lowercases the name, then tries a qualified lookup, then every table, and finally
        /// returns an unavailable placeholder, so callers always get a non-null ColumnInfo.
        /// </summary>
        private ColumnInfo FindColumn(string name)
        {
            name = name.ToLower();
            int dot = name.IndexOf(".");
            // For 'orders.id', the part before the first dot is the table and the rest is the
            // column; if that table is joined, the clone is marked as a key.
            if (dot > -1)
            {
                string tableName = TextHelper.Substring(name, 0, dot);
                string columnName = TextHelper.Substring(name, dot + 1);
                if (tables.ContainsKey(tableName))
                {
                    ColumnInfo found = FindByName(columnName, tables.Get(tableName));
                    if (found != null)
                    {
                        found = found.Clone();
                        found.IsKey = joins.ContainsKey(tableName);
                        return found;
                    }
                }
            }
            // An unqualified name, or a qualified one that failed above, is searched in full
            // across all tables, so 'orders.id' is then matched against a column literally named
            // orders.id.
            RecordEnumerator tableKeys = tables.Iterator();
            while (tableKeys.HasNext())
            {
                string key = ((string)tableKeys.Next()).ToLower();
                if (tables.ContainsKey(key))
                {
                    ColumnInfo found = FindByName(name, tables.Get(key));
                    if (found != null)
                    {
                        // Clones here keep the IsKey value of the stored column instead of
                        // consulting joins.
                        return found.Clone();
                    }
                }
            }
            // The placeholder carries the lowercased name so the error raised in Load can report
            // it; an RSBException while setting the name is ignored.
            ColumnItem item = new ColumnItem(new AttributeBag());
            item.SetColumn(true);
            try
            {
                item.SetAttr(ColumnHelper.ColumnName, name);
            }
            catch (RSBException)
            {
            }
            ColumnInfo missing = new ColumnInfo(item);
            missing.IsAvailable = false;
            return missing;
        }

        private void AddTable(string name)
        {
            // Stores the session's column list under the lowercase table name.
            ItemList<RSBItem> items = session.GetTableColumns(name);
            tables.Put(name.ToLower(), ToColumns(items));
        }

        /// <summary>
        /// Case-insensitive lookup that returns the 1-based ordinal, or -1 when the name is
        /// unknown.
        /// </summary>
        public int GetOrdinal(string name)
        {
            name = name.ToLower();
            if (ordinals.ContainsKey(name))
            {
                return ordinals.Get(name);
            }
            return -1;
        }

        public int GetColumnCount()
        {
            return columns.Size();
        }

        /// <summary>
        /// Looks up by table name, ignoring case, and returns a new empty list for unknown names,
        /// so callers never get null.
        /// </summary>
        public ItemList<ColumnInfo> GetColumnsByAlias(string name)
        {
            if (tables.ContainsKey(name.ToLower()))
            {
                return tables.Get(name.ToLower());
            }
            return new ItemList<ColumnInfo>();
        }

        public ColumnInfo GetColumn(string name)
        {
            // Converts the 1-based ordinal to a list index, so an unknown name (-1) becomes -2 and
            // throws instead of returning null.
            int index = GetOrdinal(name) - 1;
            if (index < 0)
            {
                throw new Exception("Unable to find the column [" + name + "].");
            }
            return GetColumnAt(index);
        }

        public ColumnInfo GetColumnAt(int index)
        {
            // Returns null for any index outside 0..count-1.
            if (index > -1 && index < columns.Size())
            {
                return columns.Get(index);
            }
            return null;
        }
    }

    internal class ColumnInfo
    {
        private ColumnAlias alias;
        private RSBItem item;
        public bool IsKey;
        public bool IsAvailable = true;
        private static string AliasAttribute = "alias";

        public ColumnInfo()
        {
            // Starts with an empty ColumnItem rather than a null item, so the getters have
            // something to read.
            item = new ColumnItem(new AttributeBag());
        }

        public ColumnInfo(RSBItem item)
        {
            this.item = item;
        }

        public string GetDefaultName()
        {
            string name = "";
            try
            {
                name = ColumnHelper.GetColumnName(item);
            }
            catch (RSBException)
            {
            }
            return name;
        }

        public string GetName()
        {
            // Prefers the item's 'alias' attribute when it is non-empty, then the default name; an
            // RSBException while reading the alias yields an empty string.
            string name = "";
            try
            {
                name = item.GetAttr(AliasAttribute);
                if (name != null && name.Length > 0)
                {
                    return name;
                }
                name = GetDefaultName();
            }
            catch (RSBException)
            {
            }
            return name;
        }

        public string ErrorFactory()
        {
            // Returns the select item's S when an alias is set and S is non-null, otherwise
            // GetName; Load uses this value as the ordinal key.
            if (!HasAlias())
            {
                return GetName();
            }
            if (alias.OutputName != null)
            {
                return alias.OutputName;
            }
            return GetName();
        }

        public bool IsComputed()
        {
            bool computed = false;
            try
            {
                computed = ColumnHelper.IsExpression(item);
            }
            catch (RSBException)
            {
            }
            return computed;
        }

        public string GetDataType()
        {
            // Falls back to 'string' if reading the type throws an RSBException.
            string type = "string";
            try
            {
                type = ColumnHelper.GetDataType(item);
            }
            catch (RSBException)
            {
            }
            return type;
        }

        public string GetDefaultValue()
        {
            string value = ColumnHelper.NoDefaultValue;
            try
            {
                value = item.GetAttr(ColumnHelper.DefaultValue);
            }
            catch (RSBException)
            {
            }
            return value;
        }

        public ColumnInfo Clone()
        {
            // The copy shares the same item and alias objects but has its own fields, so SetItem
            // or SetAlias on the copy leaves the original untouched.
            ColumnInfo copy = new ColumnInfo(item);
            copy.alias = alias;
            copy.IsKey = IsKey;
            copy.IsAvailable = IsAvailable;
            return copy;
        }

        public string GetExpression()
        {
            // Placeholders and missing attributes both yield an empty string.
            string expression = "";
            if (Exists())
            {
                try
                {
                    expression = item.GetAttr(ColumnHelper.Expression);
                    if (expression == null)
                    {
                        expression = "";
                    }
                }
                catch (RSBException)
                {
                }
            }
            return expression;
        }

        public void SetAlias(ColumnAlias alias)
        {
            this.alias = alias;
        }

        public void SetItem(RSBItem item)
        {
            // Replacing the item also marks the column available, which is how Load turns a
            // placeholder into a formula or constant column.
            this.item = item;
            IsAvailable = true;
        }

        public bool Exists()
        {
            return IsAvailable;
        }

        public bool HasAlias()
        {
            return alias != null;
        }
    }
}
