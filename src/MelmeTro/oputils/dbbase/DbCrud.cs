/*
 * Builds parameterised SQL for select, insert, update and delete from record maps held on the
 * instance, and runs that SQL, raw SQL, stored procedures and schema queries through one shared
 * connection and command. Callers first set the connection info, the records (SetRec, SetMap) and
 * the options, then call an operation. Each operation copies the connection info onto the
 * connection, prepares the shared command, runs it and then goes through CloseAfterCall, which
 * closes the connection when _closeConnection is set. Result rows are pushed into an RSBContext as
 * one item per row, and binary columns can be written to files. Write operations push an
 * affected-rows summary when _pushReturn is on, and subclasses supply the connection and the
 * output attribute prefixes.
 */
using System;
using System.Data.Common;
using DataAccess;
namespace MelmeTro.oputils.dbbase
{
	/// <summary>
	/// Subclasses must implement CreateConnection, GetPrefixDb and GetPrefixDbBlob. They may
	/// override the default parameter types and OnRawCalling.
	/// </summary>
	public abstract class DbCrud
	{
		/// <summary>
		/// Return-rows modes for SetReturnRows. CallSQL treats YES (0) as always reading rows and
		/// AUTO (2) as reading rows only for text that starts with select. Any other value, NONE
		/// and NO included, runs as a non-query.
		/// </summary>
		public const int RTROWS_NONE = -1;

		public const int RTROWS_YES = 0;

		public const int RTROWS_NO = 1;

		public const int RTROWS_AUTO = 2;

		/// <summary>
		/// Prefix written before each parameter name in generated SQL. When it is null or empty,
		/// placeholders become a bare '?', so parameters are matched only by the order they are
		/// added. It starts null, and subclasses set it.
		/// </summary>
		protected string _paramToken;

		private string _driver;

		private string _dbUrl;

		private string _user;

		private string _password;

		/// <summary>
		/// Created once in the constructor and reused by every call. Closing it does not discard
		/// it, because PrepareCommand reopens it on the next call.
		/// </summary>
		private IRSSBusDbConnection _connection;

		/// <summary>
		/// Single command shared by all calls. Parameters added through AddParameter collect on it
		/// until ClearParameters is called or until CloseAfterCall replaces the command.
		/// </summary>
		private MelmeTroDbCommand _command;

		private int _dbType;

		/// <summary>
		/// Defaults to 0, the YES mode, so CallSQL reads rows unless this is changed.
		/// </summary>
		private int _returnRows;

		private bool _closeConnection;

		private int _timeOut;

		/// <summary>
		/// Number of rows skipped at the start of each result set before any row is pushed.
		/// </summary>
		private long _fromRow;

		/// <summary>
		/// Cap on the rows pushed per result set. -1 means no cap, and the default of 0 pushes no
		/// rows.
		/// </summary>
		private long _maxRow;

		private bool _nullAsEmpty;

		private bool _pushSchema;

		/// <summary>
		/// When true, write operations and CallSQL non-queries push a summary item, and stored
		/// procedure calls push their return values.
		/// </summary>
		private bool _pushReturn = true;

		/// <summary>
		/// Column values keyed by record key. Insert uses them as the new row; Select, Update and
		/// Delete use them as the WHERE conditions.
		/// </summary>
		private DataRecord _recValues;

		/// <summary>
		/// Optional comparison operator per key. Only Select's WHERE clause reads it.
		/// </summary>
		private DataRecord _recOps;

		/// <summary>
		/// Optional parameter type per key. Keys without an entry use GetDefaultInParamType.
		/// </summary>
		private DataRecord _recTypes;

		/// <summary>
		/// Optional mapping from record key to column name. Keys without an entry are used as
		/// column names.
		/// </summary>
		private DataRecord _map;

		private MelmeTroFieldEncoder _encoder;

		private string _blobOutPath;

		/// <summary>
		/// Source of the generated parameter names p1, p2 and so on. It is never reset, so names
		/// stay unique across every statement this instance builds.
		/// </summary>
		private int _paramCounter = 1;

		/// <summary>
		/// The connection comes from the abstract CreateConnection while this base constructor
		/// runs. An override therefore cannot rely on fields that a subclass constructor body sets.
		/// </summary>
		public DbCrud(int dbType)
		{
			this._dbType = dbType;
			this._connection = null;
			this._closeConnection = true;
			this._paramToken = null;
			this._encoder = new MelmeTroFieldEncoder();
			this._encoder.SetQuoteAlways(true);
			this._connection = this.GetConnection();
			this._command = this._connection.CreateCommand();
		}

		public bool GetCloseConnection()
		{
			bool result = this._closeConnection;
			return result;
		}

		public void SetCloseConnection(bool value)
		{
			this._closeConnection = value;
		}

		public MelmeTroFieldEncoder GetEncoder()
		{
			MelmeTroFieldEncoder result = this._encoder;
			return result;
		}

		public void SetEncoder(MelmeTroFieldEncoder value)
		{
			this._encoder = value;
		}

		public string GetParamToken()
		{
			string result = this._paramToken;
			return result;
		}

		public string GetBlobOutPath()
		{
			string result = this._blobOutPath;
			return result;
		}

		public void SetBlobOutPath(string value)
		{
			this._blobOutPath = value;
		}

		public DataRecord GetRecValues()
		{
			DataRecord result = this._recValues;
			return result;
		}

		public DataRecord GetRecTypes()
		{
			DataRecord result = this._recTypes;
			return result;
		}

		public DataRecord GetRecOps()
		{
			DataRecord result = this._recOps;
			return result;
		}

		public bool GetHasRetrunValue()
		{
			bool result;
			if (this._command != null)
			{
				result = this._command.GetHasReturnValue();
			}
			else
			{
				result = false;
			}
			return result;
		}

		public void SetHasReturnValue(bool value)
		{
			if (this._command != null)
			{
				this._command.SetHasReturnValue(value);
			}
		}

		public int GetReturnValueType()
		{
			int result;
			if (this._command != null)
			{
				result = this._command.GetHasReturnValueType();
			}
			else
			{
				result = 2;
			}
			return result;
		}

		public void SetReturnValueType(int value)
		{
			if (this._command != null)
			{
				this._command.SetHasReturnValueType(value);
			}
		}

		/// <summary>
		/// Stores the three records that the statement builders read. ops may be null, in which
		/// case every condition compares with '='.
		/// </summary>
		public void SetRec(DataRecord values, DataRecord ops, DataRecord types)
		{
			this._recValues = values;
			this._recTypes = types;
			this._recOps = ops;
		}

		public void SetRec(DataRecord values, DataRecord types)
		{
			this.SetRec(values, (DataRecord)null, types);
		}

		public DataRecord GetMap()
		{
			DataRecord result = this._map;
			return result;
		}

		public void SetMap(DataRecord value)
		{
			this._map = value;
		}

		public string GetConnectionDriver()
		{
			string result = this._driver;
			return result;
		}

		public string GetConnectionDBUrl()
		{
			string result = this._dbUrl;
			return result;
		}

		public string GetConnectionUser()
		{
			string result = this._user;
			return result;
		}

		public string GetConnectionPassword()
		{
			string result = this._password;
			return result;
		}

		/// <summary>
		/// Only stores the values. They reach the connection on the next call, through
		/// ApplyConnectionInfo.
		/// </summary>
		public void SetConnectionInfo(string driver, string dburl, string user, string password)
		{
			this._driver = driver;
			this._dbUrl = dburl;
			this._user = user;
			this._password = password;
		}

		public int GetReturnRows()
		{
			int result = this._returnRows;
			return result;
		}

		public void SetReturnRows(int value)
		{
			this._returnRows = value;
		}

		public int GetTimeOut()
		{
			int result = this._timeOut;
			return result;
		}

		public void SetTimeOut(int value)
		{
			this._timeOut = value;
		}

		public long GetFromRow()
		{
			long result = this._fromRow;
			return result;
		}

		public void SetFromRow(long value)
		{
			this._fromRow = value;
		}

		public long GetMaxRow()
		{
			long result = this._maxRow;
			return result;
		}

		public void SetMaxRow(long value)
		{
			this._maxRow = value;
		}

		public bool GetGetNullAsEmpty()
		{
			bool result = this._nullAsEmpty;
			return result;
		}

		public void SetGetNullAsEmpty(bool value)
		{
			this._nullAsEmpty = value;
		}

		public bool GetPushSchema()
		{
			bool result = this._pushSchema;
			return result;
		}

		public void SetPushSchema(bool value)
		{
			this._pushSchema = value;
		}

		public bool GetPushReturn()
		{
			bool result = this._pushReturn;
			return result;
		}

		public void SetPushReturn(bool value)
		{
			this._pushReturn = value;
		}

		public abstract string GetPrefixDb();

		public abstract string GetPrefixDbBlob();

		public void ClearParameters()
		{
			this._command.ClearParameters();
		}

		/// <summary>
		/// Direction 1 adds an input parameter. A size of -1 is passed when no size is given.
		/// </summary>
		public void AddInParameter(string name, object value)
		{
			this.AddParameter(1, name, value, this.GetDefaultInParamType(), -1);
		}

		public void AddInParameter(string name, object value, int type)
		{
			this.AddParameter(1, name, value, type, -1);
		}

		public void AddInParameter(string name, object value, int type, int size)
		{
			this.AddParameter(1, name, value, type, size);
		}

		public void AddOutputParameter(string name)
		{
			this.AddOutputParameter(name, this.GetDefaultOutParamType(), -1);
		}

		public void AddOutputParameter(string name, int type)
		{
			this.AddOutputParameter(name, type, -1);
		}

		/// <summary>
		/// Output parameters carry direction 2 and no value.
		/// </summary>
		public void AddOutputParameter(string name, int type, int size)
		{
			this.AddParameter(2, name, null, type, size);
		}

		public void AddParameter(int direction, string name, object value, int type, int size)
		{
			MelmeTroDbDataParameter parameter = new MelmeTroDbDataParameter(direction, name, value, type, size);
			this._command.AddParameter(parameter);
		}

		public int GetParametersCount()
		{
			int result = this._command.GetParametersCount();
			return result;
		}

		/// <summary>
		/// Returns the command's parameter at index.
		/// </summary>
		public MelmeTroDbDataParameter GetParametersCount(int index)
		{
			MelmeTroDbDataParameter result = this._command.GetParameter(index);
			return result;
		}

		public void ExecuteSchemaQuery(RSBContext context, string objectName, string query)
		{
			this.ExecuteSchemaQuery(context, objectName, query, (string[])null, (string[])null);
		}

		/// <summary>
		/// The literal marker value is replaced with the connection's current catalog. Any other
		/// value passes through as written.
		/// </summary>
		private string ResolveParamValue(string value)
		{
			string result;
			if (value.Equals("@MELMETRO_Connection.getConnectionCatalog()"))
			{
				result = this._connection.GetConnectionCatalog();
			}
			else
			{
				result = value;
			}
			return result;
		}

		public void ExecuteSchemaQuery(RSBContext context, string objectName, string query, string[] paramNames, string[] paramValues)
		{
			MelmeTroDbDataReader dataReader = null;
			IRSSBusDbConnection connection = this.GetConnection();
			try
			{
				this.ApplyConnectionInfo();
				this.PrepareCommand(connection, query, 1);
				// Parameters are bound only when both arrays are given and have equal lengths.
				// Otherwise the query runs without parameters and raises no error.
				if (paramNames != null && paramValues != null && paramNames.Length == paramValues.Length)
				{
					for (int i = 0; i < paramNames.Length; i++)
					{
						string value = this.ResolveParamValue(paramValues[i]);
						this.AddInParameter(paramNames[i], value, 1);
					}
				}
				dataReader = this._command.ExecuteReader();
				int rowCount = 0;
				while (dataReader.Read())
				{
					for (int i = 0; i < dataReader.GetFieldCount(); i++)
					{
						// A failure while reading one column skips only that column, and the row
						// is still pushed.
						try
						{
							string name = dataReader.GetName(i);
							// A column named fakeschema is output as schema. All other names go
							// through StringHelper.ToAttributeName.
							if (name.Equals("fakeschema"))
							{
								name = "schema";
							}
							else
							{
								name = StringHelper.ToAttributeName(name);
							}
							string value = dataReader.GetString(i);
							context.SetOutput(name, value);
						}
						catch (Exception)
						{
						}
					}
					rowCount++;
					// Each row becomes an item titled objectName plus a 1-based counter, for
					// example 'tables #1' then 'tables #2'.
					context.PushItem(objectName + " #" + rowCount, null);
				}
			}
			catch (RSBException ex)
			{
				throw ex;
			}
			catch (DbException ex2)
			{
				throw new DataAccessException(DbCrud.GetErrorMessage(ex2));
			}
			catch (Exception ex3)
			{
				throw new DataAccessException("schemaquery: " + DbCrud.GetErrorMessage(ex3));
			}
			finally
			{
				// Cleanup closes the command, drops the schema parameters from it and closes the
				// reader, and closes the connection only when _closeConnection is set. Failures while
				// closing are ignored so they cannot replace the exception the query itself threw.
				this._command.Close();
				this._command.ClearParameters();
				try
				{
					if (dataReader != null)
					{
						dataReader.Close();
					}
					if (this._closeConnection)
					{
						this.CloseConnection();
					}
				}
				catch (Exception)
				{
				}
			}
		}

		public void CallSQL(RSBContext context, string sqlText)
		{
			// The check is a plain StartsWith on the lower-cased text. With mode 2, 'SELECT * FROM
			// t' reads rows, while 'UPDATE t ...', or select text preceded by spaces, runs as a
			// non-query and reports an affected count.
			if (this.GetReturnRows() == 0 || (this.GetReturnRows() == 2 && sqlText.ToLower().StartsWith("select")))
			{
				this.CallQuery(context, sqlText);
			}
			else
			{
				int value = this.CallNonQuery(sqlText);
				if (this._pushReturn)
				{
					context.GetOutputItem().ClearAttrs(this.GetPrefixDb());
					context.SetOutput("affectedrows", string.Concat(value));
					context.PushItem("Excecuted the query successfully. ", "Affected records: " + value);
				}
			}
		}

		/// <summary>
		/// Runs sqlText as command type 1 on the shared connection and pushes the rows through
		/// ReadResults. Any parameters already added to the command are sent with it. Errors that
		/// are not RSB exceptions are wrapped with the SQL text in the message, and CloseAfterCall
		/// runs whether the call succeeds or fails.
		/// </summary>
		public virtual void CallQuery(RSBContext context, string sqlText)
		{
			try
			{
				this.ApplyConnectionInfo();
				this.PrepareCommand(this._connection, sqlText, 1);
				this.ReadResults(this._command, context);
			}
			catch (RSBException ex)
			{
				throw ex;
			}
			catch (Exception ex2)
			{
				throw new DataAccessException("query: " + sqlText + ": " + DbCrud.GetErrorMessage(ex2));
			}
			finally
			{
				this.CloseAfterCall();
			}
		}

		/// <summary>
		/// Follows the same flow as CallQuery but returns the affected-row count the command
		/// reports instead of reading rows.
		/// </summary>
		public virtual int CallNonQuery(string sqlText)
		{
			int result;
			try
			{
				this.ApplyConnectionInfo();
				this.PrepareCommand(this._connection, sqlText, 1);
				int affected = this._command.ExecuteNonQuery();
				result = affected;
			}
			catch (RSBException ex)
			{
				throw ex;
			}
			catch (Exception ex2)
			{
				throw new DataAccessException("query: " + sqlText + ": " + DbCrud.GetErrorMessage(ex2));
			}
			finally
			{
				this.CloseAfterCall();
			}
			return result;
		}

		public void CallSP(RSBContext context, string spName)
		{
			// Command type 4 is the one ReadResults treats as a stored procedure call.
			this.CallSP(context, spName, 4);
		}

		/// <summary>
		/// The procedure name becomes the command text. Parameters, output ones included, must be
		/// added before this call.
		/// </summary>
		public void CallSP(RSBContext context, string spName, int type)
		{
			try
			{
				this.ApplyConnectionInfo();
				this.PrepareCommand(this._connection, spName, type);
				this.ReadResults(this._command, context);
			}
			catch (RSBException ex)
			{
				throw ex;
			}
			catch (Exception ex2)
			{
				throw new DataAccessException("query: " + spName + ": " + DbCrud.GetErrorMessage(ex2));
			}
			finally
			{
				this.CloseAfterCall();
			}
		}

		public int Update(RSBContext context, string tableName, DataRecord newData, DataRecord newDataType)
		{
			if (tableName == null)
			{
				throw new DataAccessException("tableName can't be null.");
			}
			if (tableName.Equals(""))
			{
				throw new DataAccessException("tableName can't be empty.");
			}
			if (newData == null)
			{
				throw new DataAccessException("new:* can't be null.");
			}
			// The WHERE clause comes from _recValues and uses only '='. The SET list comes from
			// newData. Both map their keys through _map.
			tableName = this._encoder.EncodeTableName(tableName);
			ObjectList items = new ObjectList();
			// The WHERE clause is built first, so its parameters get the lower numbers, yet they
			// are added to the command after the SET parameters. For example, with no token,
			// _recValues {id} and newData {name} give 'UPDATE t set name = ? WHERE id = ?', with
			// p1 for id and p2 for name. Adding p2 then p1 matches the positional order of the two
			// '?'.
			string text = this.BuildWhereClause(this._recValues, this._map, null, items);
			InfoBuilder setClause = new InfoBuilder();
			RecordEnumerator keys = newData.Iterator();
			while (keys.HasNext())
			{
				string key = (string)keys.Next();
				string column = key;
				if (this._map != null && this._map.ContainsKey(column))
				{
					column = (string)this._map.Get(column);
				}
				string paramName = this.NextParamName();
				column = this._encoder.EncodeColumnName(column);
				if (setClause.Length() > 0)
				{
					setClause.Append(", ");
				}
				setClause.Append(column).Append(" = ").Append(this.FormatParamPlaceholder(paramName));
				int paramType = this.GetDefaultInParamType();
				// A type in newDataType replaces the default. The value is then converted by
				// ConvertString2Object according to that type.
				if (newDataType != null && newDataType.ContainsKey(key))
				{
					paramType = (int)newDataType[key];
				}
				this.AddInParameter(paramName, this.GetParamValue(context, newData, key, paramType), paramType);
			}
			for (int i = 0; i < items.Size(); i++)
			{
				MelmeTroDbDataParameter parameter = (MelmeTroDbDataParameter)items.Get(i);
				this.AddInParameter(parameter.GetName(), parameter.GetValue(), parameter.GetValueType(), parameter.GetValueSize());
			}
			InfoBuilder sql = new InfoBuilder();
			sql.Append("UPDATE ").Append(tableName).Append(" set ");
			sql.Append(setClause);
			// With no _recValues the statement has no WHERE clause and applies to every row of the
			// table.
			if (text.Length > 0)
			{
				sql.Append(" WHERE ").Append(text).Append(" ");
			}
			int affected = this.CallNonQuery(sql.Build());
			if (this._pushReturn)
			{
				context.GetOutputItem().ClearAttrs(this.GetPrefixDb());
				context.SetOutput("table", tableName);
				context.SetOutput("affectedrows", string.Concat(affected));
				context.PushItem("Updated Table: " + tableName.ToLower(), "Affected records: " + affected);
			}
			int result = affected;
			return result;
		}

		public int Delete(RSBContext context, string tableName)
		{
			if (tableName == null)
			{
				throw new DataAccessException("tableName can't be null.");
			}
			if (tableName.Equals(""))
			{
				throw new DataAccessException("tableName can't be empty.");
			}
			// With no _recValues the statement has no WHERE clause and removes every row of the
			// table.
			tableName = this._encoder.EncodeTableName(tableName);
			InfoBuilder sql = new InfoBuilder();
			ObjectList items = new ObjectList();
			string text = this.BuildWhereClause(this._recValues, this._map, null, items);
			sql.Append("DELETE FROM ").Append(tableName);
			if (text != null && !text.Equals(""))
			{
				sql.Append(" WHERE ").Append(text).Append(" ");
			}
			// WHERE parameters are added in clause order, which keeps positional '?' placeholders
			// matched.
			for (int i = 0; i < items.Size(); i++)
			{
				MelmeTroDbDataParameter parameter = (MelmeTroDbDataParameter)items.Get(i);
				this.AddInParameter(parameter.GetName(), parameter.GetValue(), parameter.GetValueType(), parameter.GetValueSize());
			}
			int affected = this.CallNonQuery(sql.Build());
			if (this._pushReturn)
			{
				context.GetOutputItem().ClearAttrs(this.GetPrefixDb());
				context.SetOutput("table", tableName);
				context.SetOutput("rowsdeleted", string.Concat(affected));
				context.PushItem("Table: " + tableName.ToLower(), "Affected records: " + affected);
			}
			int result = affected;
			return result;
		}

		public int Insert(RSBContext context, string tableName)
		{
			if (tableName == null)
			{
				throw new DataAccessException("tableName can't be null.");
			}
			if (tableName.Equals(""))
			{
				throw new DataAccessException("tableName can't be empty.");
			}
			// _recValues must be set. Each key becomes one column and one placeholder in the same
			// order, so keys a and b give '(a, b) VALUES (p1, p2)', with the token in front of
			// each name.
			if (this._recValues == null)
			{
				throw new DataAccessException("rec:* can't be null.");
			}
			tableName = this._encoder.EncodeTableName(tableName);
			InfoBuilder columns = new InfoBuilder();
			InfoBuilder values = new InfoBuilder();
			RecordEnumerator keys = this._recValues.Iterator();
			while (keys.HasNext())
			{
				string key = (string)keys.Next();
				string column = key;
				if (this._map != null && this._map.ContainsKey(column))
				{
					column = (string)this._map.Get(column);
				}
				string paramName = this.NextParamName();
				column = this._encoder.EncodeColumnName(column);
				if (columns.Length() > 0)
				{
					columns.Append(", ");
					values.Append(", ");
				}
				columns.Append(column);
				values.Append(this.FormatParamPlaceholder(paramName)).Append(" ");
				int paramType = this.GetDefaultInParamType();
				if (this._recTypes != null && this._recTypes.ContainsKey(key))
				{
					paramType = (int)this._recTypes[key];
				}
				// Values go through ConvertString2Object. File-typed values are therefore read
				// from the given path, and date-typed values are converted before they are bound.
				this.AddInParameter(paramName, this.GetParamValue(context, this._recValues, key, paramType), paramType);
			}
			InfoBuilder sql = new InfoBuilder();
			sql.Append("INSERT INTO ").Append(tableName).Append(" (");
			sql.Append(columns).Append(") VALUES (").Append(values).Append(")");
			int affected = this.CallNonQuery(sql.Build());
			if (this._pushReturn)
			{
				context.GetOutputItem().ClearAttrs(this.GetPrefixDb());
				context.SetOutput("table", tableName);
				context.SetOutput("rowsinserted", string.Concat(affected));
				// The message depends only on whether the reported count is above zero.
				if (affected > 0)
				{
					context.PushItem("Inserted in table: " + tableName.ToLower(), " New record was added.");
				}
				else
				{
					context.PushItem("Could not insert in table: " + tableName.ToLower(), "No new records were added.");
				}
			}
			int result = affected;
			return result;
		}

		public void Select(RSBContext context, string tableName, string[] cols, string[] sorts)
		{
			if (tableName == null)
			{
				throw new DataAccessException("tableName can't be null.");
			}
			if (tableName.Equals(""))
			{
				throw new DataAccessException("tableName can't be empty.");
			}
			tableName = this._encoder.EncodeTableName(tableName);
			InfoBuilder columns = new InfoBuilder();
			for (int i = 0; i < cols.Length; i++)
			{
				string text = cols[i].Trim();
				// An entry of '*' stops the column loop. An empty cols array also falls back to
				// '*'.
				if (text.Equals("*"))
				{
					columns.Append("*");
					break;
				}
				if (columns.Length() > 0)
				{
					columns.Append(", ");
				}
				columns.Append(this._encoder.EncodeColumnName(text));
			}
			string text2 = (columns.Length() > 0) ? columns.Build() : "*";
			InfoBuilder order = new InfoBuilder();
			for (int i = 0; i < sorts.Length; i++)
			{
				if (order.Length() > 0)
				{
					order.Append(", ");
				}
				string text;
				// A leading '-' sorts descending and a leading '+' sorts ascending. The sign is
				// removed before the name is encoded, so '-created' becomes the encoded created
				// followed by DESC.
				if ((text = sorts[i].Trim()).StartsWith("-"))
				{
					text = this._encoder.EncodeColumnName(TextHelper.Substring(text, 1)) + " DESC";
				}
				else
				{
					if (text.StartsWith("+"))
					{
						text = this._encoder.EncodeColumnName(TextHelper.Substring(text, 1));
					}
					else
					{
						text = this._encoder.EncodeColumnName(text);
					}
				}
				order.Append(text);
			}
			string text3 = order.Build();
			ObjectList items = new ObjectList();
			// Select is the only builder that passes _recOps, so only here can conditions use
			// operators other than '='.
			string text4 = this.BuildWhereClause(this._recValues, this._map, this._recOps, items);
			string text5 = "SELECT " + text2 + " FROM " + tableName;
			if (text4.Length > 0)
			{
				text5 = text5 + " WHERE " + text4;
			}
			if (order.Length() > 0)
			{
				text5 = text5 + " ORDER BY " + text3;
			}
			// The WHERE parameters must be on the command before CallQuery runs it.
			for (int i = 0; i < items.Size(); i++)
			{
				MelmeTroDbDataParameter parameter = (MelmeTroDbDataParameter)items.Get(i);
				this.AddInParameter(parameter.GetName(), parameter.GetValue(), parameter.GetValueType(), parameter.GetValueSize());
			}
			this.CallQuery(context, text5);
		}

		/// <summary>
		/// Opens the connection and sets empty command text, then hands the connection to
		/// OnRawCalling. The base OnRawCalling does nothing, so subclasses supply the actual work.
		/// Error wrapping and cleanup match the other calls.
		/// </summary>
		public virtual void CallRaw(RSBContext context, string key, object[] data)
		{
			try
			{
				this.ApplyConnectionInfo();
				this.PrepareCommand(this._connection, "", 1);
				this.OnRawCalling(context, key, this._connection, data);
			}
			catch (RSBException ex)
			{
				throw ex;
			}
			catch (Exception ex2)
			{
				throw new DataAccessException("List: " + key + ": " + DbCrud.GetErrorMessage(ex2));
			}
			finally
			{
				this.CloseAfterCall();
			}
		}

		protected internal virtual void OnRawCalling(RSBContext context, string key, IRSSBusDbConnection connection, object[] data)
		{
		}

		/// <summary>
		/// Type 1 is used for any key that has no entry in the type records. Subclasses may
		/// override it.
		/// </summary>
		protected internal virtual int GetDefaultInParamType()
		{
			int result = 1;
			return result;
		}

		protected internal virtual int GetDefaultOutParamType()
		{
			int result = 1;
			return result;
		}

		protected internal abstract IRSSBusDbConnection CreateConnection();

		/// <summary>
		/// Turns a string from a record into a parameter value according to recType. Types 4, 7,
		/// 10, 11 and 12 treat the string as a file path and return that file's bytes. Types 5 and
		/// 8 try a list of date and time formats, and type 9 tries only HH:mm:ss. Any other type
		/// returns the string unchanged.
		/// </summary>
		public object ConvertString2Object(RSBContext context, string value, int recType)
		{
			object result;
			if (recType == 4 || recType == 7 || recType == 10 || recType == 11 || recType == 12)
			{
				result = DbCrud.ReadFileBytes(context, value);
			}
			else
			{
				if (recType == 5 || recType == 8)
				{
					string text = value;
					// An empty string stays empty instead of going through the format attempts.
					if (text.Equals(""))
					{
						result = "";
					}
					else
					{
						try
						{
							// Each format is tried in turn, and the first StringHelper.ParseExactDateTime call
							// that does not throw gives the result. StringHelper.ParseDateTime is the last
							// attempt. If every attempt throws, the caller gets the 'not a valid
							// datetime format' error.
							result = StringHelper.ParseExactDateTime(text, "MM/dd/yyyy HH:mm:ss");
						}
						catch (Exception)
						{
							try
							{
								result = StringHelper.ParseExactDateTime(text, "MM/dd/yyyy");
							}
							catch (Exception)
							{
								try
								{
									result = StringHelper.ParseExactDateTime(text, "yyyy-MM-dd HH:mm:ss");
								}
								catch (Exception)
								{
									try
									{
										result = StringHelper.ParseExactDateTime(text, "yyyy-MM-dd");
									}
									catch (Exception)
									{
										try
										{
											result = StringHelper.ParseExactDateTime(text, "HH:mm:ss");
										}
										catch (Exception)
										{
											try
											{
												result = StringHelper.ParseDateTime(text);
											}
											catch (Exception)
											{
												throw new DataAccessException("The value is not a valid datetime format.");
											}
										}
									}
								}
							}
						}
					}
				}
				else
				{
					if (recType == 9)
					{
						string text = value;
						if (text.Equals(""))
						{
							result = "";
						}
						else
						{
							try
							{
								result = StringHelper.ParseExactDateTime(text, "HH:mm:ss");
							}
							catch (Exception)
							{
								throw new DataAccessException("The value is not a valid datetime format.");
							}
						}
					}
					else
					{
						result = value;
					}
				}
			}
			return result;
		}

		private object GetParamValue(RSBContext context, DataRecord record, string key, int recType)
		{
			// The record entry is cast to string before conversion.
			object result = this.ConvertString2Object(context, (string)record.Get(key), recType);
			return result;
		}

		private string NextParamName()
		{
			// For example, with the counter at 3 this returns 'p3' and leaves 4 for the next call.
			string result = "p" + this._paramCounter++;
			return result;
		}

		private string FormatParamPlaceholder(string paramName)
		{
			string paramToken = this.GetParamToken();
			string result;
			if (paramToken != null && !paramToken.Equals(""))
			{
				result = paramToken + paramName;
			}
			else
			{
				result = "?";
			}
			return result;
		}

		/// <summary>
		/// Builds 'column op placeholder' conditions joined by AND for every key in values. The
		/// matching input parameters go into the parameters list instead of onto the command, so
		/// the caller decides when to add them. Null values give an empty clause. Parameter values
		/// are taken from the record as they are, without ConvertString2Object. For example, {age,
		/// name} with ops {age: '&gt;='} and token ':' give 'age &gt;= :p1 AND name = :p2 ', with
		/// the column names encoded.
		/// </summary>
		private string BuildWhereClause(DataRecord values, DataRecord map, DataRecord ops, ObjectList parameters)
		{
			string result;
			if (values == null)
			{
				result = "";
			}
			else
			{
				InfoBuilder clause = new InfoBuilder();
				RecordEnumerator keys = values.Iterator();
				while (keys.HasNext())
				{
					string key = (string)keys.Next();
					string op = "=";
					if (ops != null && ops.ContainsKey(key))
					{
						op = DbCrud.ToComparisonOperator((string)ops.Get(key));
					}
					string column = key;
					if (map != null && map.ContainsKey(column))
					{
						column = (string)map.Get(column);
					}
					column = this._encoder.EncodeColumnName(column);
					if (clause.Length() > 0)
					{
						clause.Append("AND ");
					}
					string paramName = this.NextParamName();
					clause.Append(column).Append(" ").Append(op).Append(" ").Append(this.FormatParamPlaceholder(paramName)).Append(" ");
					int paramType = this.GetDefaultInParamType();
					if (this._recTypes != null && this._recTypes.ContainsKey(key))
					{
						// Types come from _recTypes, not from the map or the ops records.
						paramType = (int)this._recTypes.Get(key);
					}
					parameters.Add(new MelmeTroDbDataParameter(1, paramName, values.Get(key), paramType, -1));
				}
				result = clause.Build();
			}
			return result;
		}

		/// <summary>
		/// The supported operators. ToComparisonOperator returns these exact spellings.
		/// </summary>
		private static readonly string[] ComparisonOperators = new string[] { "=", "<>", "!=", "<", ">", "<=", ">=", "LIKE", "NOT LIKE" };

		/// <summary>
		/// For example, ' not like ' trims to 'not like' and matches 'NOT LIKE' ignoring case.
		/// Null, or anything not in the list, throws, so an unknown operator never reaches the SQL
		/// text.
		/// </summary>
		private static string ToComparisonOperator(string op)
		{
			if (op != null)
			{
				string text = op.Trim();
				foreach (string item in DbCrud.ComparisonOperators)
				{
					if (string.Equals(item, text, StringComparison.OrdinalIgnoreCase))
					{
						return item;
					}
				}
			}
			throw new DataAccessException("The operator '" + op + "' is not supported.");
		}

		/// <summary>
		/// Does nothing when _closeConnection is off, so the connection stays open and parameters
		/// stay on the command for the next call unless ClearParameters is used. Otherwise it
		/// closes a connection whose state is not 0, the state PrepareCommand opens from, and
		/// replaces the command with a new one from the connection. A close failure becomes a
		/// DataAccessException.
		/// </summary>
		private void CloseAfterCall()
		{
			if (this._closeConnection && this._connection != null && this._connection.GetState() != 0)
			{
				try
				{
					this._connection.Close();
					this._command.Close();
					this._command = this._connection.CreateCommand();
				}
				catch (Exception ex)
				{
					throw new DataAccessException("db: " + DbCrud.GetErrorMessage(ex));
				}
			}
		}

		/// <summary>
		/// Copies the stored connection settings onto the connection before each call, so
		/// SetConnectionInfo changes take effect on the next operation.
		/// </summary>
		private void ApplyConnectionInfo()
		{
			this._connection.SetDriver(this.GetConnectionDriver());
			this._connection.SetDBUrl(this.GetConnectionDBUrl());
			this._connection.SetUser(this.GetConnectionUser());
			this._connection.SetPassword(this.GetConnectionPassword());
		}

		/// <summary>
		/// The constructor sets _connection from this method and never reassigns it, so after
		/// construction this returns the shared connection. CreateConnection is reached only during
		/// construction.
		/// </summary>
		public IRSSBusDbConnection GetConnection()
		{
			IRSSBusDbConnection result;
			if (this._connection == null)
			{
				result = this.CreateConnection();
			}
			else
			{
				result = this._connection;
			}
			return result;
		}

		/// <summary>
		/// Uses the exception's own message first, then the inner exception's message, then the
		/// type name with the stack trace. This way the wrapped error carries some text even when
		/// both messages are empty.
		/// </summary>
		private static string GetErrorMessage(Exception error)
		{
			string result;
			if (error.Message != null && error.Message.Length > 0)
			{
				result = error.Message;
			}
			else
			{
				if (error.InnerException != null && error.InnerException.Message != null && error.InnerException.Message.Length > 0)
				{
					result = error.InnerException.Message;
				}
				else
				{
					if (error != null && error.GetType() != null)
					{
						result = error.GetType().Name + ": " + error.StackTrace;
					}
					else
					{
						result = error.ToString();
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Opens the connection if its state is 0, then sets the shared command's text, type and
		/// timeout. With a null connection the command is left unchanged.
		/// </summary>
		private void PrepareCommand(IRSSBusDbConnection connection, string commandText, int commandType)
		{
			if (connection != null)
			{
				if (connection.GetState() == 0)
				{
					connection.Open();
				}
				this._command.SetCommandText(commandText);
				this._command.SetCommandType(commandType);
				this._command.SetCommandTimeout(this.GetTimeOut());
			}
		}

		/// <summary>
		/// Reads every result set from the command. For each one it takes the column names, skips
		/// _fromRow rows, then pushes up to _maxRow rows (-1 for all) as items. For example,
		/// fromRow 10 and maxRow 5 push rows 11 to 15 of each result set.
		/// </summary>
		private void ReadResults(MelmeTroDbCommand command, RSBContext context)
		{
			long fromRow = this._fromRow;
			long maxRow = this._maxRow;
			MelmeTroDbDataReader reader = command.ExecuteReader();
			if (reader != null)
			{
				try
				{
					bool hasMore;
					do
					{
						int fieldCount = (reader.GetFieldCount() < 0) ? 0 : reader.GetFieldCount();
						string[] names = new string[fieldCount];
						for (int i = 0; i < fieldCount; i++)
						{
							// Names are lower-cased with spaces removed, so 'Order Date' becomes
							// 'orderdate'. A blank name becomes column and the 1-based position.
							names[i] = reader.GetName(i).Replace(" ", "").ToLower();
							if ("".Equals(names[i]))
							{
								names[i] = "column" + (i + 1);
							}
						}
						int j = 0;
						// Skipping stops early when the result set runs out, so a fromRow beyond
						// its end pushes nothing from it.
						while ((long)j < fromRow && reader.Read())
						{
							j++;
						}
						j = 0;
						while ((maxRow == -1L || (long)j < maxRow) && !reader.IsClosed() && reader.Read())
						{
							// For command type 4, every row is marked sp:isreturnitem false, and
							// the reader's catalog, when present, is output as sp:parametername.
							if (command.GetCommandType() == 4)
							{
								context.SetOutput("sp:isreturnitem", "false");
								string text = reader.GetCatalog();
								if (text != null)
								{
									context.SetOutput("sp:parametername", text);
								}
							}
							this.PushRow(context, reader, names, null, null);
							j++;
						}
						hasMore = reader.NextResultSet();
					}
					while (hasMore);
					// After all rows, a stored procedure call that has return results outputs each
					// result name and value. It then pushes one more item marked as the return
					// item, but only when _pushReturn is on.
					if (this._pushReturn)
					{
						if (command.GetCommandType() == 4 && reader.GetHasResult())
						{
							for (int i = 0; i < reader.GetResultCount(); i++)
							{
								context.SetOutput(reader.GetResultName(i), this.FormatValue(reader.GetResultValue(i)));
							}
							context.SetOutput("sp:isreturnitem", "true");
							context.PushItem("Stored Procedure call.", "Succesfully executed Stored Procedure " + command.GetCommandText());
						}
					}
				}
				finally
				{
					// The reader is closed even when a read or a push throws.
					reader.Close();
				}
			}
		}

		private static string NewFileName()
		{
			string result = System.Guid.NewGuid().ToString();
			return result;
		}

		/// <summary>
		/// Only byte arrays are written. Any other value returns null, and PushRow then outputs it
		/// as text. For example, the path 'out/' loses its trailing slash and becomes 'out\'
		/// followed by a new GUID as the file name. Any failure while writing is reported as the
		/// output path not being found.
		/// </summary>
		private string WriteBlob(RSBContext context, MelmeTroDbDataReader reader, string name, object value)
		{
			byte[] array = null;
			string result;
			if (value is byte[])
			{
				array = (byte[])value;
			}
			else
			{
				result = null;
				return result;
			}
			try
			{
				RSBFileService fileService = DbCrud.GetFileService(context);
				string text = this._blobOutPath;
				if (text.EndsWith("\\") || text.EndsWith("/"))
				{
					text = TextHelper.Substring(text, 0, text.Length - 1);
				}
				text = text + "\\" + DbCrud.NewFileName();
				FileHandle file = (FileHandle)fileService.OpenWrite(text, "w", true);
				try
				{
					file.V(array);
				}
				finally
				{
					file.tN();
				}
				result = text;
				return result;
			}
			catch (Exception)
			{
			}
			throw new DataAccessException("The output path '" + this._blobOutPath + "' can't be found.");
		}

		/// <summary>
		/// Writes one row into the context output and pushes it as an item. Attributes under
		/// GetPrefixDb are cleared first, and a column whose value cannot be read is output as
		/// empty.
		/// </summary>
		private void PushRow(RSBContext context, MelmeTroDbDataReader reader, string[] names, string title, string description)
		{
			context.GetOutputItem().ClearAttrs(this.GetPrefixDb());
			for (int i = 0; i < names.Length; i++)
			{
				string name = reader.GetName(i);
				object value = null;
				try
				{
					value = reader.GetValue(i);
				}
				catch (Exception)
				{
				}
				// When no title is given, the first column's formatted value becomes the item
				// title.
				if (title == null && i == 0)
				{
					title = this.FormatValue(value);
				}
				string text = null;
				// When _blobOutPath is set, byte-array columns are saved to files. They are output
				// under GetPrefixDbBlob plus ':' and the column name, with the file path as the
				// value.
				if (this._blobOutPath != null && !this._blobOutPath.Equals(""))
				{
					text = this.WriteBlob(context, reader, name, value);
				}
				if (text == null)
				{
					string text2 = this.FormatValue(value);
					context.SetOutput(StringHelper.ToAttributeName(names[i]), text2);
				}
				else
				{
					context.SetOutput(this.GetPrefixDbBlob() + ":" + StringHelper.ToAttributeName(names[i]), text);
				}
			}
			context.PushItem(title, description);
		}

		private string FormatValue(object value)
		{
			string result;
			if (value == null)
			{
				result = "";
			}
			else
			{
				if (value is DateTime)
				{
					result = StringHelper.FormatDateTime((DateTime)value, "s");
				}
				else
				{
					// Byte arrays are never printed. They show as '(Binary Data)' unless PushRow
					// has already saved them to a file.
					if (value is byte[])
					{
						result = "(Binary Data)";
					}
					else
					{
						result = value.ToString();
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Used by ExecuteSchemaQuery. Unlike CloseAfterCall, it ignores close failures and leaves
		/// the command as it is.
		/// </summary>
		private void CloseConnection()
		{
			try
			{
				if (this._connection != null && this._connection.GetState() != 0)
				{
					this._connection.Close();
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Sizes the buffer from the file length, then keeps reading at the current offset until a
		/// read returns 0, so partial reads are continued. Failures inside the try become a 'can't
		/// be read' error. When the context has no file service, GetFileService throws its own
		/// error before that point.
		/// </summary>
		private static byte[] ReadFileBytes(RSBContext context, string path)
		{
			RSBFileService fileService = DbCrud.GetFileService(context);
			byte[] result;
			try
			{
				FileHandle file = (FileHandle)fileService.Open(path, "r", false);
				byte[] array;
				try
				{
					int length = file.tK();
					array = new byte[length];
					int offset = 0;
					int read;
					while ((read = file.U(array, offset, length - offset)) > 0)
					{
						offset += read;
					}
				}
				finally
				{
					file.tN();
				}
				result = array;
				return result;
			}
			catch (Exception)
			{
			}
			throw new DataAccessException("The file '" + path + "' can't be read.");
		}

		/// <summary>
		/// The context must provide a service registered as 'file.service'. Otherwise this throws a
		/// DataAccessException.
		/// </summary>
		private static RSBFileService GetFileService(RSBContext context)
		{
			RSBFileService fileService = (RSBFileService)context.GetService("file.service");
			RSBFileService result;
			if (fileService == null)
			{
				throw new DataAccessException("The Service 'file.service' can not be found.");
			}
			result = fileService;
			return result;
		}
	}
}
