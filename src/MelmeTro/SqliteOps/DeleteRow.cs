/*
 * Deletes rows from a table in a SQLite file. Info describes the inputs and outputs, and Exec
 * builds a fresh SqliteDbCrud from those inputs, sets the record, then calls Delete. Exec sets no
 * outputs itself.
 */
using DataAccess;
using MelmeTro.oputils.dbbase;

namespace MelmeTro.SqliteOps
{
	/// <summary>
	/// Delete table row operation for Sqlite.
	/// </summary>
	public class DeleteRow: SqliteDbBase, RSBOperation
	{
		/// <summary>
		/// describes the operation; its inputs and outputs.
		/// </summary>
		public string Info()
		{
			// One concatenated description: the inputs appear in this order, then the namespace,
			// then the two outputs, closed by INFO_END.
			return OPERATION_DESCRIPTION_DELETE
				+ INPUT_DATABASE_SQLITE
				+ GetCONNInfo(ConnectionSettings.ProviderName, ConnectionSettings.DefaultPassword, false, false)

				+ INPUT_TABLE
                + INPUT_TIMEOUT
				+ INPUT_MAP

				+ INPUT_REC

				+ GetNamespaceInfo(ConnectionSettings.DbPrefix, ConnectionSettings.NamespaceName, "")

				+ GetOutputInfo(ConnectionSettings.DbPrefix, OUTPUT_NAME_ROWSDELETE, OUTPUT_DESC_ROWSDELETE)
				+ GetOutputInfo(ConnectionSettings.DbPrefix, OUTPUT_NAME_TABLE, OUTPUT_DESC_TABLE_DELETE)
				
				+ INFO_END;
		}
		
		/// <summary>
		/// executes the operation.
		/// </summary>
		public void Exec(RSBContext ctx)
		{
			// get sqlite url
			string dburl = GetSqliteDbUrl(ctx);
			
			// Connect
			
			DbCrud crud = new SqliteDbCrud(DbConst.DB_SQLITE);
			// The crud is fully configured before SetRec and Delete run. The DB_SQLITE passed to
			// GetInputRecType is the same value given to the SqliteDbCrud constructor.
			crud.SetConnectionInfo(GetInputDriver(ctx), dburl, GetInputUser(ctx), GetInputPassword(ctx));
			crud.SetTimeOut(GetInputTimeOut(ctx));
			crud.SetMap(GetInputMap(ctx));

			// set the record
			crud.SetRec(GetInputRec(ctx), GetInputRecType(DbConst.DB_SQLITE, ctx));
			
			// delete
			crud.Delete(ctx, GetInputTable(ctx));
		}
	}
}
