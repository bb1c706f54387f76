/*
 * Inserts one row into a SQLite table for each item of a feed. Exec stores the context, the column
 * map, the table and one crud object in fields. It then runs the feed through ctx.Call with this
 * object as callback, so FireItem runs per item and adds each insert count to rowInserted_. After
 * the feed returns, Exec writes the encoded table name and the total as outputs and pushes one
 * summary item.
 */
using System;

using DataAccess;
using MelmeTro.oputils.dbbase;

namespace MelmeTro.SqliteOps
{
	/// <summary>
	/// Table insert from feed operation for sqlite.
	/// </summary>
	public class InsertFeed: SqliteDbBase, RSBOperation, RSBCallback
	{
		/// <summary>
		/// describes the operation; its inputs and outputs.
		/// </summary>
		public string Info()
		{
			return OPERATION_DESCRIPTION_INSERTFEED
				+ INPUT_DATABASE_SQLITE
				+ GetCONNInfo(ConnectionSettings.ProviderName, ConnectionSettings.DefaultPassword, false, false)

				+ INPUT_TABLE
				+ INPUT_FEED
				+ INPUT_REC_INSERT

				+ INPUT_TIMEOUT
				+ INPUT_MAP

				+ GetNamespaceInfo(ConnectionSettings.DbPrefix, ConnectionSettings.NamespaceName, "")

				+ GetOutputInfo(ConnectionSettings.DbPrefix, OUTPUT_NAME_ROWSINSERT, OUTPUT_DESC_ROWSINSERT)
				+ GetOutputInfo(ConnectionSettings.DbPrefix, OUTPUT_NAME_TABLE, OUTPUT_DESC_TABLE_INSERT)

				+ INFO_END;
		}
		
		/// <summary>
		/// executes the operation.
		/// </summary>
		public void Exec(RSBContext ctx)
		{
			// get Sqlite url
			string dburl = GetSqliteDbUrl(ctx);
			
			// create crud
			ctx_ = ctx;
			// Maps each column name to the feed attribute that supplies its value. If it is null,
			// FireItem inserts nothing.
			colsU_ = GetInputRec(ctx);
			
			crud_ = new SqliteDbCrud(DbConst.DB_SQLITE);
			
			crud_.SetConnectionInfo(GetInputDriver(ctx), dburl, GetInputUser(ctx), GetInputPassword(ctx));
			// Both flags are set to false before the feed runs, because FireItem reuses this one
			// crud for every item.
			crud_.SetCloseConnection(false);
			crud_.SetPushReturn(false);
			crud_.SetTimeOut(GetInputTimeOut(ctx));
			crud_.SetMap(GetInputMap(ctx));
			table_ = GetInputTable(ctx);

			// call the collection
			ctx.Call(GetInputFeed(ctx), ctx.CreateItem(), this, ctx.CreateItem(), ctx.CreateItem());
			
			// push the result
			string eTable = crud_.GetEncoder().EncodeTableName(table_);
			
			// Outputs are written only after the whole feed has run, so rowsinserted is the sum
			// over all items. For example, three items inserting one row each give "3".
			ctx.SetOutput("table", eTable);
			ctx.SetOutput("rowsinserted", "" + rowInserted_);
			
			// The pushed text lowercases the encoded name, while the "table" output keeps its
			// case: "[Orders]" there becomes "[orders]" here.
			ctx.PushItem("Inserted in table: " + eTable.ToLower(), " New record was added.");
		}

		/// <summary>
		/// push an item to the collection.
		/// </summary>
		public void FireItem(RSBItem item)
		{
			// Without a rec input, every item is skipped and the total stays 0.
			if (colsU_ != null)
			{
				DataRecord swap = new DataRecord();
				RecordEnumerator i = colsU_.Iterator();
				
				while (i.HasNext())
				{
					string name = (string)i.Next();
					string field = (string)colsU_.Get(name);
					// A missing attribute throws for this item. An empty string value is still
					// accepted and inserted.
					string value = item.GetAttr(field);
					
					if (value == null)
					{
						throw new DataAccessException("The feed field '" + field + "' can't be found.");
					}
					
					swap.Put(name, value);
				}
				
				// The shared crud is cleared and given this item's record on every call, since the
				// same object serves every item. The record type is passed as null here.
				crud_.ClearParameters();
				crud_.SetRec(swap, null);
				rowInserted_ += crud_.Insert(ctx_, table_);
			}
		}
		
		private DbCrud crud_ = null;
		private string table_ = "";
		private RSBContext ctx_ = null;
		private DataRecord colsU_ = null;
		/// <summary>
		/// Running total of rows inserted, added to by each FireItem call.
		/// </summary>
		private int rowInserted_ = 0;
	}
}
