/*
 * Updates rows of one SQLite table. Exec loads the timeout, column map and match record with its
 * type into a SqliteDbCrud, then calls Update with the table, the new values and their types. Info
 * describes these inputs and the affected-rows and table-name outputs.
 */
using System.Xml.Serialization;

using MelmeTro;
using MelmeTro.oputils.dbbase;

using DataAccess;

namespace MelmeTro.SqliteOps
{
    public class UpdateRow : SqliteDbBase, MIRORELOperation
    {		
    	public string Info()
        {
	        return DbBase.OPERATION_DESCRIPTION_UPDATE  +
	        DbBase.INPUT_DATABASE_SQLITE +
	        GetCONNInfo( ConnectionSettings.ProviderName, ConnectionSettings.DefaultPassword, false, false ) +
	        DbBase.INPUT_TABLE +
	        DbBase.INPUT_NEW +
	        DbBase.INPUT_TIMEOUT +
	        DbBase.INPUT_MAP +
	        DbBase.INPUT_REC +
	        GetNewType( ConnectionSettings.ParamTypeList, ConnectionSettings.DefaultParamType) +
	    	GetNamespaceInfo( ConnectionSettings.DbPrefix, ConnectionSettings.NamespaceName, "" ) +
        	GetOutputInfo(  ConnectionSettings.DbPrefix,DbBase.OUTPUT_NAME_AFFECTEDROWS, DbBase.OUTPUT_DESC_AFFECTEDROWS ) +
        	GetOutputInfo(  ConnectionSettings.DbPrefix,DbBase.OUTPUT_NAME_TABLE, DbBase.OUTPUT_DESC_TABLENAME )
        	+ DbBase.INFO_END;
	    }
	    
	    public void Exec( MIRORELContext ctx ) 
	    {    	
			string  DBUrl = GetSqliteDbUrl( ctx );
			
			// Query with the sqlite driver
			DbCrud op  = new SqliteDbCrud(DbConst.DB_SQLITE);
			
			op.SetConnectionInfo( GetInputDriver( ctx ), DBUrl, GetInputUser( ctx ), GetInputPassword( ctx ) );
			op.SetTimeOut( GetInputTimeOut ( ctx ) );
			op.SetMap( GetInputMap( ctx ) );
			op.SetRec( GetInputRec( ctx ), GetInputRecType( 4, ctx ) );
			
			// Update runs only after the connection, timeout, map and record have been set; the
			// new values and their types are read from the context at the call itself.
			op.Update( ctx, GetInputTable( ctx ), GetInputNew( ctx ), GetInputNewType( 0, ctx ) );
		}
    }
}
