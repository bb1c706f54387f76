/*
 * Runs a parsed statement plan against an open session and wraps the outcome as a command result.
 * Execute checks the session, reads the table or procedure name, then either passes plans that
 * have clauses to ExecuteQuery or, for plans without clauses, calls FetchItems directly and wraps
 * the rows in a ProcedureResult. FetchItems builds a DataRecord of column values, either from
 * clause items and WHERE conditions through FillRecordFromClauses or from named parameters, and
 * hands it to the session's ExecuteStatement. Unnamed placeholders draw from the parameter list
 * through the parameterIndex counter, which lives on the instance. A plan and a session must be
 * set before Execute is called.
 */
namespace DataAccess {
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using MelmeTro;
    
    
    internal class StatementExecutor {
        
        /// <summary>
        /// Plan read by almost every method here; SetCommandType clears it, so SetQuery must follow
        /// any change of command type.
        /// </summary>
        private QueryPlan query;
        
        private DataSession session = null;
        
        /// <summary>
        /// Defaults to 60; this class only stores and returns it.
        /// </summary>
        private int commandTimeout = 60;
        
        /// <summary>
        /// Value 1 takes the table name from the plan's clauses and the select items as column
        /// names; any other value uses the procedure name, and value 4 also triggers the procedure
        /// lookup and the parameter-built record in FetchItems.
        /// </summary>
        private int commandType = 1;
        
        /// <summary>
        /// Set by Execute on each call and then read by FetchItems, ExecuteQuery and the column and
        /// cache lookups, so those helpers depend on Execute running first.
        /// </summary>
        private string tableName = null;
        
        /// <summary>
        /// Index of the next unnamed parameter to consume; Execute sets it to 0, the first
        /// parameter, and it is incremented once per placeholder.
        /// </summary>
        private int parameterIndex = 0;
        
        public static string NextRowsMarker = "rows@next";
        
        public StatementExecutor() {
        }
        
        public void SetQuery(QueryPlan plan) {
            this.query = plan;
        }
        
        public int GetCommandType() {
            int value = this.commandType;
            return value;
        }
        
        public void SetCommandType(int value) {
            this.commandType = value;
            // Dropping the plan keeps a plan from being run under a command type it was not built
            // for.
            this.query = null;
        }
        
        public int GetCommandTimeout() {
            int value = this.commandTimeout;
            return value;
        }
        
        public void SetCommandTimeout(int value) {
            this.commandTimeout = value;
        }
        
        public void SetSession(DataSession value) {
            this.session = value;
        }
        
        /// <summary>
        /// recordsAffected is a one-element array used as an output slot: it is reset to 0, set to
        /// -1 for the procedure path and to 1 by ExecuteQuery after a change.
        /// </summary>
        public CommandBase Execute(int behavior, ItemList<ParameterValue> parameters, int[] recordsAffected) {
            this.EnsureConnected();
            this.tableName = this.GetTableName();
            this.parameterIndex = 0;
            recordsAffected[0] = 0;
            bool singleRow = false;
            RSBItem lastItem;
            ItemList<string> columns;
            ItemList<RSBItem> items;
            CommandBase result;
            // When the behavior value has bit 8 set, singleRow is true and FetchItems keeps only
            // the first returned row.
            bool flag = ((behavior & 8) == 0);
            if (!flag) {
                singleRow = true;
            }
            lastItem = null;
            // A plan with clauses goes through ExecuteQuery; without clauses the rows are fetched
            // here and returned as a procedure result with the column names from GetColumnNames.
            flag = (this.query.Clauses == null);
            if (!flag) {
                result = this.ExecuteQuery(singleRow, behavior, parameters, recordsAffected);
            }
            else {
                columns = this.GetColumnNames();
                items = this.FetchItems(singleRow, parameters, ref lastItem);
                recordsAffected[0] = -1;
                result = new ProcedureResult(this.tableName, columns, items, lastItem, this.session);
            }
            return result;
        }
        
        private ItemList<RSBItem> FetchItems(bool singleRow, ItemList<ParameterValue> parameters, ref RSBItem lastItem) {
            ItemList<RSBItem> result;
            DataSession current = this.session;
            // The session request is begun before any schema lookup or statement call made below.
            current.BeginRequest();
            StatementKind kind = StatementKind.Standard;
            string unquoted = this.tableName;
            bool flag = ColumnHelper.IsQuoted(unquoted);
            if (flag) {
                unquoted = ColumnHelper.Unquote(unquoted);
            }
            string target = this.tableName;
            bool isText = (this.commandType == 1);
            bool[] resolvedFlags = new bool[1];
            bool[] hasTable = resolvedFlags;
            // Only for command type 4: the name is compared case-insensitively against the
            // session's procedure list, and if no procedure matches, kind becomes Direct so the
            // name is sent as given without ResolveTableName.
            flag = (this.commandType != 4);
            if (!flag) {
                ItemList<RSBItem> procedures = current.GetSchemaObjects(SchemaObjectKind.Procedures);
                bool missing = true;
                foreach (RSBItem procedure in procedures) {
                    string procedureName = procedure.GetAttr(ColumnHelper.ProcedureNameAttribute);
                    flag = ((procedureName != null) 
                                && TextHelper.EqualsIgnoreCase(procedureName, this.tableName));
                    if (flag) {
                        missing = false;
                        break;
                    }
                }
                if (missing) {
                    kind = StatementKind.Direct;
                }
            }
            flag = (kind != StatementKind.Direct);
            if (flag) {
                // hasTable is a one-element array that ResolveTableName can set; when it is true
                // the record carries the table name under "Table".
                target = current.ResolveTableName(this.tableName, isText, hasTable);
            }
            ObjectList results = null;
            DataRecord record = null;
            int operation = 0;
            flag = (this.commandType != 4);
            if (flag) {
                record = new DataRecord();
                // Every command type other than 4 needs parsed clauses; without them the statement
                // is rejected here before anything is sent.
                flag = (this.query.Clauses != null);
                if (!flag) {
                    throw new RSBException("", "Invalid statement for the command type specified.");
                }
                flag = hasTable[0];
                if (flag) {
                    record.Put("Table", this.tableName);
                }
                // Operation codes are picked in this order: update 2, insert 1, delete 3, exec 4,
                // and 0 when none of these is present, as for a plain select.
                flag = (this.query.GetUpdate() != null);
                if (flag) {
                    operation = 2;
                }
                else {
                    flag = (this.query.GetInsert() != null);
                    if (flag) {
                        operation = 1;
                    }
                    else {
                        flag = (this.query.GetDelete() != null);
                        if (flag) {
                            operation = 3;
                        }
                        else {
                            flag = (this.query.GetExec() != null);
                            if (flag) {
                                operation = 4;
                            }
                        }
                    }
                }
                this.FillRecordFromClauses(record, this.query.Clauses, parameters, operation);
            }
            else {
                // For command type 4 the record is built only from the supplied parameters, not
                // from clauses.
                record = this.BuildRecordFromParameters(parameters);
            }
            results = current.ExecuteStatement(target, record, operation, kind);
            // Only a non-direct read (operation 0) that returned rows passes its last row to
            // ApplyResult, together with the record, target and the session's result mode.
            flag = ((results.Size() > 0) 
                        && ((kind != StatementKind.Direct) && (operation == 0)));
            if (flag) {
                RSBItem last = ((RSBItem)(results.Get((results.Size() - 1))));
                current.ApplyResult(last, record, target, current.ResultMode);
            }
            lastItem = current.GetLastItem();
            // With singleRow set, a result of three rows is cut down to a list holding just the
            // first one.
            flag = (singleRow && (results.Size() > 1));
            if (flag) {
                ObjectList first = new ObjectList();
                first.Add(results.Get(0));
                results = first;
            }
            result = ItemFactory.ToItemList(results);
            return result;
        }
        
        /// <summary>
        /// Parameters with a null name or null value are skipped; each remaining value is stored as
        /// text under the parameter's name.
        /// </summary>
        private DataRecord BuildRecordFromParameters(ItemList<ParameterValue> parameters) {
            DataRecord record = new DataRecord();
            int index = 0;
            for (
             ; (index < parameters.Size()); 
            ) {
                ParameterValue parameter = parameters.Get(index);
                if ((parameter.Name != null) && (parameter.Value != null)) {
                    record.Put(parameter.Name, StringHelper.ToText(parameter.Value));
                }
                index++;
            }
            DataRecord result = record;
            return result;
        }
        
        private void FillRecordFromClauses(DataRecord record, QueryCommand clauses, ItemList<ParameterValue> parameters, int operation) {
            // Column metadata for the clause table is fetched once and passed on so literal
            // numbers can be normalized by column type.
            ItemList<RSBItem> columns = this.session.GetTableColumns(clauses.TableName);
            // Clause items are only added for insert, update, delete or exec, and only those with
            // text and an input direction.
            bool flag = ((clauses.Items != null) 
                        && (operation != 0));
            if (flag) {
                foreach (ColumnAlias item in clauses.Items) {
                    flag = ((item.Value.Text != null) 
                                && (item.Direction == ParamDirection.Input));
                    if (flag) {
                        this.AddValue(record, item.Name, item.Value, parameters, columns);
                    }
                }
            }
            flag = (clauses.Condition != null);
            if (flag) {
                // Updates take only the primary-key comparison from the condition; every other
                // operation takes all plain equality comparisons.
                flag = (operation == 2);
                if (flag) {
                    this.AddKeyConditions(record, clauses.Condition, parameters, columns);
                }
                else {
                    this.AddEqualityConditions(record, clauses.Condition, parameters, columns);
                }
            }
        }
        
        /// <summary>
        /// Walks the condition tree: a Comparison is a leaf, anything else is treated as a
        /// CompoundExpression and both sides are visited, left first. Only "=" comparisons whose
        /// right side is not the Null operator add a value, so for Name = 'A' AND Amount &gt; 5
        /// only Name is added.
        /// </summary>
        private void AddEqualityConditions(DataRecord record, Expression expression, ItemList<ParameterValue> parameters, ItemList<RSBItem> columns) {
            if ((expression is Comparison)) {
                Comparison comparison = ((Comparison)(expression));
                if (comparison.Operator.Equals("=") && ((object)(comparison.Right) != (object)ConstantValue.Null)) {
                    this.AddValue(record, comparison.Left.Text, comparison.Right, parameters, columns);
                }
            }
            else {
                CompoundExpression compound = ((CompoundExpression)(expression));
                this.AddEqualityConditions(record, compound.Left, parameters, columns);
                this.AddEqualityConditions(record, compound.Right, parameters, columns);
            }
        }
        
        /// <summary>
        /// Key column names come from column metadata marked as key; if the condition compares no
        /// key column the update is refused with an exception. With key ListID and WHERE ListID = ?
        /// AND Name = 'x', only the ListID value reaches the record.
        /// </summary>
        private void AddKeyConditions(DataRecord record, Expression expression, ItemList<ParameterValue> parameters, ItemList<RSBItem> columns) {
            ItemList<Comparison> found = new ItemList<Comparison>();
            ItemList<string> keys = new ItemList<string>();
            foreach (RSBItem column in columns) {
                bool isKey = ColumnHelper.IsKey(column);
                if (isKey) {
                    keys.Add(ColumnHelper.GetColumnName(column));
                }
            }
            this.FindKeyComparison(expression, keys, found);
            if (found.Size() == 0) {
                throw new RSBException("", "The Primary Key must be specified to make changes.");
            }
            this.AddComparisons(record, found, parameters, columns);
        }
        
        /// <summary>
        /// Returns at the first key comparison found, searching the right side of a compound before
        /// its left, so at most one comparison is added to found per call; with two key comparisons
        /// joined by AND only the right-most is used.
        /// </summary>
        private Comparison FindKeyComparison(Expression expression, ItemList<string> keys, ItemList<Comparison> found) {
            Comparison comparison;
            if ((expression is Comparison)) {
                comparison = ((Comparison)(expression));
                bool isKey = ParameterLookup.ContainsName(comparison.Left.Text, keys);
                if (isKey) {
                    found.Add(comparison);
                    return comparison;
                }
                return null;
            }
            CompoundExpression compound = ((CompoundExpression)(expression));
            bool empty = ((compound.Right == null) 
                        && (compound.Left == null));
            if (empty) {
                return null;
            }
            Comparison match = this.FindKeyComparison(compound.Right, keys, found);
            if (match != null) {
                return match;
            }
            return this.FindKeyComparison(compound.Left, keys, found);
        }
        
        private void AddComparisons(DataRecord record, ItemList<Comparison> comparisons, ItemList<ParameterValue> parameters, ItemList<RSBItem> columns) {
            foreach (Comparison comparison in comparisons) {
                this.AddValue(record, comparison.Left.Text, comparison.Right, parameters, columns);
            }
        }
        
        private void AddValue(DataRecord record, string column, ConstantValue value, ItemList<ParameterValue> parameters, ItemList<RSBItem> columns) {
            // Parameter references resolve either by name or, for the unnamed placeholder, by
            // position through parameterIndex.
            bool isParameter = value.IsParameter();
            if (isParameter) {
                ParameterValue parameter = null;
                bool named = !value.Equals(ConstantValue.Placeholder);
                if (named) {
                    parameter = this.FindParameter(parameters, value.Text);
                }
                else {
                    parameter = parameters.Get(this.parameterIndex);
                    this.parameterIndex++;
                }
                // A parameter value is added only when the column is not in the record yet, so the
                // first parameter value for a column wins; literal values below go through
                // PutValue and are collected into a list instead.
                named = ((parameter != null) 
                            && ((parameter.Value != null) 
                            && !(record.ContainsKey(column))));
                if (named) {
                    this.PutValue(record, column, StringHelper.ToText(parameter.Value));
                }
            }
            else {
                // Literal values of the Null kind are skipped; other literals are normalized
                // against the column's declared type before being stored.
                if (value.Kind != ValueKind.Null) {
                    // The normalized text is written back into the expression object, so the plan
                    // keeps the changed text after this call.
                    value.Text = this.NormalizeNumber(columns, column, value.Text);
                    this.PutValue(record, column, value.Text);
                }
            }
        }
        
        /// <summary>
        /// Only columns whose type attribute is "double" or "decimal" are reparsed and reformatted
        /// through the helper formatters; text that fails to parse, and every other type, is
        /// returned unchanged.
        /// </summary>
        private string NormalizeNumber(ItemList<RSBItem> columns, string column, string value) {
            string type = this.GetColumnAttribute(columns, column, ColumnHelper.DataType);
            string text = value;
            bool flag = "double".Equals(type);
            if (flag) {
                try {
                    double number = double.Parse(text);
                    text = StringHelper.FormatDouble(number);
                }
                catch (Exception ex) {
                }
            }
            else {
                flag = "decimal".Equals(type);
                if (flag) {
                    try {
                        decimal number = decimal.Parse(text);
                        text = StringHelper.ToText(number);
                    }
                    catch (Exception ex) {
                    }
                }
            }
            return text;
        }
        
        /// <summary>
        /// Finds the first column whose name attribute matches case-insensitively and returns the
        /// requested attribute; returns null when nothing matches or the lookup throws.
        /// </summary>
        private string GetColumnAttribute(ItemList<RSBItem> columns, string column, string attribute) {
            try {
                foreach (RSBItem item in columns) {
                    string name = item.GetAttr(ColumnHelper.ColumnName);
                    if (TextHelper.EqualsIgnoreCase(column, name)) {
                        return item.GetAttr(attribute);
                    }
                }
            }
            catch (Exception ex) {
            }
            return null;
        }
        
        /// <summary>
        /// The first value for a key is stored as a plain string; a second value turns the entry
        /// into a list holding both, and later values are appended. For example Tag#1 = 'a' and
        /// Tag#2 = 'b' end up as Tag holding the list a, b.
        /// </summary>
        private void PutValue(DataRecord record, string column, string value) {
            string key = this.StripSuffix(column);
            if (record.ContainsKey(key)) {
                object existing = record.Get(key);
                if (existing is ItemList<string>) {
                    ((ItemList<string>)(existing)).Add(value);
                }
                else {
                    string previous = ((string)(existing));
                    record.Remove(key);
                    ItemList<string> values = new ItemList<string>();
                    values.Add(previous);
                    values.Add(value);
                    record.Put(key, values);
                }
            }
            else {
                record.Put(key, value);
            }
        }
        
        /// <summary>
        /// Cuts the name at the first '#', so "Name#2" becomes "Name"; names without '#' are
        /// returned as given.
        /// </summary>
        private string StripSuffix(string name) {
            if (name.Contains("#")) {
                return TextHelper.Substring(name, 0, name.IndexOf('#'));
            }
            return name;
        }
        
        private ParameterValue FindParameter(ItemList<ParameterValue> parameters, string name) {
            ParameterValue parameter = ParameterLookup.Find(parameters, name);
            return parameter;
        }
        
        /// <summary>
        /// Selects and execs produce a TableDataReader over the rows; every other statement is sent
        /// through FetchItems, then the table's cache entry is invalidated, the session is told the
        /// table changed, and one affected record is reported.
        /// </summary>
        private CommandBase ExecuteQuery(bool singleRow, int behavior, ItemList<ParameterValue> parameters, int[] recordsAffected) {
            RSBItem lastItem = null;
            CommandBase result = null;
            ItemList<RSBItem> items;
            bool flag = ((this.query.GetSelect() != null) 
                        || (this.query.GetExec() != null));
            if (flag) {
                ItemList<RSBItem> columns = new ItemList<RSBItem>();
                items = new ItemList<RSBItem>();
                // Column metadata is keyed by lowercased table name, for the main table and for
                // each joined table, so the reader can resolve columns from any of them.
                LookupMap<string, ItemList<RSBItem>> columnsByTable = new LookupMap<string, ItemList<RSBItem>>();
                flag = ((this.tableName != null) 
                            && (this.tableName.Length > 0));
                if (flag) {
                    columns = this.session.GetColumnItems(this.tableName, 0);
                    columnsByTable.Put(this.tableName.ToLower(), columns);
                    flag = ((this.query.GetSelect() != null) 
                                && (this.query.GetSelect().Joins.Size() > 0));
                    if (flag) {
                        foreach (JoinClause join in this.query.GetSelect().Joins) {
                            columnsByTable.Put(join.TableName.ToLower(), this.session.GetColumnItems(join.TableName, 0));
                        }
                    }
                }
                // An empty or missing table name with a select of exactly one identity marker named
                // SCOPE_IDENTITY (any case) returns the session's last identity instead of
                // querying.
                flag = ((string.IsNullOrEmpty(this.tableName) 
                            && ((this.query.GetSelect() != null) 
                            && ((this.query.GetSelect().Items.Size() == 1) 
                            && ((this.query.GetSelect().Items.Get(0) is IdentityMarker) && this.query.GetSelect().Items.Get(0).Name.ToUpper().Equals("SCOPE_IDENTITY"))))));
                if (flag) {
                    items = this.session.GetLastIdentity();
                }
                else {
                    flag = (this.query.GetExec() != null);
                    if (flag) {
                        items = this.session.Arrange(this.FetchItems(singleRow, parameters, ref lastItem), this.query.Clauses, parameters);
                    }
                    else {
                        // When behavior equals 2 and column metadata was found, no rows are
                        // fetched and the reader gets an empty item list; otherwise rows come from
                        // the session cache when the select is flagged for it, or from FetchItems.
                        flag = ((behavior == 2) 
                                    && (columns.Size() != 0));
                        if (!flag) {
                            flag = this.query.GetSelect().FromCache;
                            if (flag) {
                                items = this.session.GetCachedItems(this.tableName);
                            }
                            else {
                                items = this.session.Arrange(this.FetchItems(singleRow, parameters, ref lastItem), this.query.Clauses, parameters);
                            }
                        }
                    }
                }
                result = new TableDataReader(items, columnsByTable, this.query.Clauses, this.session, lastItem);
                // The reader's row limit is copied from the session.
                result.MaxRows = this.session.MaxRows;
            }
            else {
                items = this.FetchItems(singleRow, parameters, ref lastItem);
                flag = (this.session.Cache != null);
                if (flag) {
                    this.session.Cache.Invalidate(this.tableName);
                }
                this.session.OnTableChanged(this.tableName, items);
                recordsAffected[0] = 1;
                result = new EmptyCommand();
            }
            return result;
        }
        
        /// <summary>
        /// Command type 1 lists the select item names, giving an empty list when there is no
        /// select; any other command type yields the single name "*".
        /// </summary>
        private ItemList<string> GetColumnNames() {
            ItemList<string> names = new ItemList<string>();
            bool flag = (this.commandType == 1);
            if (flag) {
                SelectStatement select = this.query.GetSelect();
                flag = (select != null);
                if (flag) {
                    foreach (ColumnAlias column in select.Items) {
                        names.Add(column.Name);
                    }
                }
            }
            else {
                names.Add("*");
            }
            return names;
        }
        
        private string GetTableName() {
            if (this.commandType == 1) {
                return this.query.Clauses.TableName;
            }
            else {
                return this.query.GetProcedureName();
            }
        }
        
        /// <summary>
        /// Throws a coded error when no session is set or when the session is not open, before any
        /// other work in Execute.
        /// </summary>
        private void EnsureConnected() {
            bool flag = (this.session == null);
            if (flag) {
                throw ErrorMessages.CreateException(240);
            }
            flag = this.session.IsOpen();
            if (!flag) {
                throw ErrorMessages.CreateException(201);
            }
        }
    }
    
    /// <summary>
    /// Holds two lookups from a string key to lists of column items, one by name and one by alias;
    /// both start empty and nothing in this class fills them.
    /// </summary>
    internal sealed class ColumnIndex {
        
        public LookupMap<string, ItemList<RSBItem>> ColumnsByName = new LookupMap<string, ItemList<RSBItem>>();
        
        public LookupMap<string, ItemList<RSBItem>> ColumnsByAlias = new LookupMap<string, ItemList<RSBItem>>();
        
        public ColumnIndex() {
        }
    }
}
