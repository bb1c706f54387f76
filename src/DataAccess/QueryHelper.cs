/*
 * Prepares and runs select queries against a DataSession and streams their results into an
 * RSBContext. GetConnection turns a connection string into a configured AppConnection, and
 * BuildParameters gathers the 'param:' inputs. ExecuteQuery or ExecuteQueryWithKeys then parses
 * the query and runs it through a StatementExecutor. When given a hidden-column list,
 * ExecuteQueryWithKeys appends key columns the query does not select to the select list and
 * records them in that list. WriteTableOutput later uses the same list to flag those columns
 * hidden in the metadata. ConnectionCache is static and shared by every caller, and GetConnection
 * touches it only under a lock on the cache itself.
 */
using System;
using RSSBus;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading;

namespace DataAccess
{
    class QueryHelper
    {
        public static string EmptyText = "";
        /// <summary>
        /// Input descriptors written as XML; the connection input is marked required, and the
        /// param:* input is a wildcard for any number of named parameters.
        /// </summary>
        public static string ConnectionInputXml = "<input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/>";
        public static string ParamInputXml = "<input name='param:*' desc='The parameters for the Query.'/>";
        /// <summary>
        /// Static and shared across threads; every access to it in this file is made inside lock
        /// (ConnectionCache).
        /// </summary>
        internal static LookupMap<string, DataSession> ConnectionCache = new LookupMap<string, DataSession>();

        /// <summary>
        /// Copies every attribute of source onto target by name, replacing the value of any name
        /// both share; attributes present only on target are left as they are.
        /// </summary>
        internal static void CopyAttributes(RSBItem source, RSBItem target)
        {
            var attributeList = source.ListAttrs();
            foreach (string key in attributeList)
            {
                target.SetAttr(key, source.GetAttr(key));
            }
        }

        /// <summary>
        /// Get the connection engine based on the connection string.
        /// </summary>
        internal static DataSession GetConnection(string conn, RSBContext input)
        {
            try
            {
                // The lock covers both the lookup and the creation of a new engine, so two threads
                // with the same connection string cannot build engines at the same time.
                lock (ConnectionCache)
                {
                    long threadId = 0;
                    threadId = Thread.CurrentThread.ManagedThreadId;
                    DataSession engine;
                    if (ConnectionCache.ContainsKey(conn + "ThreadId=" + threadId))
                    {
                        // The key given to the cache is the connection string followed by
                        // 'ThreadId=' and the managed thread id, so 'a=1' on thread 7 becomes
                        // 'a=1ThreadId=7'.
                        engine = ConnectionCache.Get(conn + "ThreadId=" + threadId);
                    }
                    else
                    {
                        // The connection string is parsed as standard key=value pairs; the
                        // optional _approot and _appbin keys become the engine's app root and bin
                        // paths, and are null when absent.
                        DbConnectionStringBuilder sb = new DbConnectionStringBuilder();
                        sb.ConnectionString = conn;
                        engine = new AppConnection("",
                            sb.ContainsKey("_approot") ? (string)sb["_approot"] : null,
                            sb.ContainsKey("_appbin") ? (string)sb["_appbin"] : null);
                        foreach (string s in sb.Keys)
                        {
                            // Every key, including _approot and _appbin, is also passed to the
                            // engine with its spaces removed, so 'Auth Token' reaches it as
                            // 'AuthToken'.
                            string k = s.Replace(" ", "");
                            engine.SetSetting(k,
                                (string)sb[s]);
                        }
                        ConnectionCache.Put(conn + "ThreadId=" + threadId, engine);
                    }
                    return engine;
                }
            }
            catch (Exception err)
            {
                // Any failure, including a malformed connection string, is rethrown as an
                // RSBException tagged 'getconnection' that keeps only the original message.
                throw new RSBException("getconnection", err.Message);
            }
        }

        /// <summary>
        /// Returns an empty list when the input has no param: attributes; each match becomes one
        /// parameter named without the prefix, so input 'param:id' = '5' yields parameter 'id' with
        /// value '5'.
        /// </summary>
        public static ItemList<ParameterValue> BuildParameters(RSBContext ctx)
        {
            ItemList<ParameterValue> parameters = new ItemList<ParameterValue>();
            string[] paramList = ctx.GetInputItem().ListAttrs("param:*");
            if (paramList != null && paramList.Length > 0)
            {
                for (int i = 0; i < paramList.Length; i++)
                {
                    ParameterValue param = new ParameterValue(paramList[i].Substring("param:".Length), ctx.GetInput(paramList[i]));
                    // Every parameter gets the same t value, 'string', whatever its input looked
                    // like.
                    param.TypeName = "string";
                    parameters.Add(param);
                }
            }
            return parameters;
        }

        /// <summary>
        /// Writes one metadata block per schema row, then one output item per result row; hiddens
        /// may be null, in which case no column is flagged hidden.
        /// </summary>
        internal static void WriteTableOutput(CommandBase querySpecs, RSBContext ctx, ObjectList hiddens)
        {
            DataTable schema = querySpecs.GetSchemaTable();
            List<string> columns = new List<string>();
            RSBItem Meta = ctx.GetMetaItem();
            foreach (DataRow r in schema.Rows)
            {
                // Each schema row is read by fixed column keys and cast to a name, a System.Type,
                // an int ordinal and a bool key flag; a cell holding any other type makes its cast
                // throw.
                string colname = StringHelper.ToAttributeName((string)r[ColumnHelper.ColumnName]);
                string t = ParameterLookup.ToTypeName((System.Type)r[ColumnHelper.DataType]);
                int ordinal = (int)r[ColumnHelper.ColumnOrdinal];
                bool isKey = (bool)r[ColumnHelper.IsKeyAttribute];
                bool isHidden = hiddens != null && hiddens.Contains(colname);
                //Meta Informations
                columns.Add(colname);
                #region META
                // Metadata attributes are named prov:<column>@<property>, so a column Name
                // produces prov:Name@type, prov:Name@iskey, prov:Name@hidden and
                // prov:Name@ordinal, with the booleans written as True or False.
                Meta.SetAttr("prov:" + colname + "@type", t);
                Meta.SetAttr("prov:" + colname + "@iskey", isKey.ToString());
                Meta.SetAttr("prov:" + colname + "@hidden", isHidden.ToString());
                Meta.SetAttr("prov:" + colname + "@ordinal", ordinal.ToString());
                #endregion
            }
            //Feed the results
            while (querySpecs.Read())
            {
                for (int i = 0; i < columns.Count; i++)
                {
                    // Values are read by position i, so the order of schema rows must match the
                    // order of result columns; a null value stays null instead of becoming an
                    // empty string.
                    object o = querySpecs.GetValue(i);
                    ctx.SetOutput(columns[i], o == null ? null : o.ToString());
                }
                // PushItem is called once per row, after all of that row's columns are set.
                ctx.PushItem();
            }
        }

        /// <summary>
        /// Writes rows the same way as WriteTableOutput, but takes the column names from the items
        /// of q.GetItems() and writes no metadata.
        /// </summary>
        internal static void WriteItemOutput(CommandBase q, RSBContext input)
        {
            List<string> OriginalNames = new List<string>();
            foreach (RSBItem Columns in q.GetItems())
            {
                OriginalNames.Add(Columns.GetAttr(ColumnHelper.ColumnName));
            }
            while (q.Read())
            {
                for (int i = 0; i < OriginalNames.Count; i++)
                {
                    object o = q.GetValue(i);
                    input.SetOutput(OriginalNames[i],
                        o == null ? null : o.ToString());
                }
                input.PushItem();
            }
        }

        internal static CommandBase ExecuteQuery(DataSession engine, string query,
            ItemList<ParameterValue> Parameters, int action)
        {
            // Passing null for the hidden list skips the key-column step entirely.
            return ExecuteQueryWithKeys(engine, query, Parameters, action, null);
        }
        internal static CommandBase ExecuteQueryWithKeys(DataSession engine, string query, ItemList<ParameterValue> Parameters,
            int action, ObjectList Hiddens)
        {
            try
            {
                QueryState request = new QueryState();
                request.executor = new StatementExecutor();
                request.session = engine;
                // The executor is given the same engine as the request before the query runs.
                request.executor.SetSession(engine);
                request.parameters = Parameters;
                request.action = action;
                request.behavior = 0;
                QueryPlan table = null;
                // action picks how the query is parsed: 1 checks the engine first, and 4 sets
                // command type 4; each branch parses with QueryPlan.Parse.
                if (action == 1)
                {
                    if (request.session.IsOpen() && request.session.TablesLoaded())
                    {
                        table = QueryPlan.Parse(query);
                    }
                    else
                    {
                        table = QueryPlan.Parse(query);
                    }
                }
                else if (action == 4)
                {
                    request.executor.SetCommandType(4);
                    table = QueryPlan.Parse(query);
                }
                // Key columns are added only when the caller supplied a hidden list and
                // ColumnHelper.SelectsAll rejects table.GetSelect().
                if (Hiddens != null && !ColumnHelper.SelectsAll(table.GetSelect()))
                {
                    // Walks the columns of the queried table; only those whose key attribute reads
                    // as true are considered.
                    using (ItemEnumerator<RSBItem> tableColumns = engine.GetTableColumns(table.command.TableName).Iterator())
                    {
                        while (tableColumns.MoveNext())
                        {
                            RSBItem column = tableColumns.Current;
                            bool isKey = RSBUtils.GetAsBool(column.GetAttr(ColumnHelper.IsKeyAttribute));
                            string name = column.GetAttr(ColumnHelper.ColumnName);
                            if (!isKey) continue;
                            bool selected = false;
                            using (ItemEnumerator<ColumnAlias> aliases = table.command.Columns.Iterator())
                            {
                                while (aliases.MoveNext())
                                {
                                    // A key column counts as selected when any select item's Name
                                    // matches its name by TextHelper.EqualsIgnoreCase. For example, with a
                                    // table keyed on ID, SELECT Name leaves ID unselected, so ID
                                    // is recorded as hidden.
                                    if (TextHelper.EqualsIgnoreCase(aliases.Current.Name, name))
                                    {
                                        selected = true;
                                        break;
                                    }
                                }
                            }
                            if (!selected)
                            {
                                Hiddens.Add(name);
                            }
                        }
                    }

                    // Every entry of Hiddens is appended to the select list with the column name
                    // as both arguments, including any entries the caller put there before the
                    // call.
                    for (int i = 0; i < Hiddens.Size(); i++)
                    {
                        string name = (string)Hiddens.Get(i);
                        table.command.Columns.Add(new ColumnAlias(name, name));
                    }
                }
                return request.Execute(table);
            }
            catch (Exception err)
            {
                // Failures are rethrown as an RSBException tagged 'executequery' that carries only
                // the original message.
                throw new RSBException("executequery", err.Message);
            }
        }
    }
}
