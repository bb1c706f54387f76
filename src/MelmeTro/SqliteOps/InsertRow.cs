/*
 * Inserts a single row into a SQLite table from the record input. Info describes the inputs,
 * including a per-column record type. Exec builds a fresh SqliteDbCrud, configures it, sets the
 * record with its types and calls Insert. It sets no outputs itself and does not use the count
 * that Insert returns.
 */
using DataAccess;
using MelmeTro.oputils.dbbase;

namespace MelmeTro.SqliteOps
{
	/// <summary>
	/// Table insert operation for Sqlite.
	/// </summary>
	public class InsertRow: SqliteDbBase, RSBOperation
	{
		/// <summary>
		/// describes the operation; its inputs and outputs.
		/// </summary>
		public string Info()
		{
			// Unlike the delete and feed descriptions, this one includes the record-type input
			// built from ConnectionSettings.ParamTypeList and DefaultParamType.
			return OPERATION_DESCRIPTION_INSERT

				+ INPUT_DATABASE_SQLITE
				+ GetCONNInfo(ConnectionSettings.ProviderName, ConnectionSettings.DefaultPassword, false, false)

				+ INPUT_TABLE
				+ INPUT_REC_INSERT
				+ GetRecType(ConnectionSettings.ParamTypeList, ConnectionSettings.DefaultParamType)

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
			// get sqlite url
			string dburl = GetSqliteDbUrl(ctx);
			

			// Connect
			DbCrud crud = new SqliteDbCrud(DbConst.DB_SQLITE);
			// Same setup order as DeleteRow. The DB_SQLITE given to GetInputRecType matches the
			// SqliteDbCrud constructor argument.
			crud.SetConnectionInfo(GetInputDriver(ctx), dburl, GetInputUser(ctx), GetInputPassword(ctx));
			crud.SetTimeOut(GetInputTimeOut(ctx));
			crud.SetMap(GetInputMap(ctx));

			// set the record
			crud.SetRec(GetInputRec(ctx), GetInputRecType(DbConst.DB_SQLITE, ctx));

			// insert
			crud.Insert(ctx, GetInputTable(ctx));
		}
	}
}
