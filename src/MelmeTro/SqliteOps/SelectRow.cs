/*
 * Selects rows from one SQLite table. Exec loads the timeout, column map, row window, filter
 * record with its comparison operator, and blob output path into a SqliteDbCrud. It then calls
 * Select with the table, the chosen columns and the sort order. Info describes the same inputs and
 * the query and blob outputs.
 */
using System.Data;
using System.Xml.Serialization;

using MelmeTro;
using MelmeTro.oputils.dbbase;

using DataAccess;

namespace MelmeTro.SqliteOps
{
    public class SelectRow : SqliteDbBase, MIRORELOperation
    {		
    	public string Info()
	    {
	        string info = DbBase.OPERATION_DESCRIPTION_SELECT  +
	        DbBase.INPUT_DATABASE_SQLITE +
	        GetCONNInfo( ConnectionSettings.ProviderName, ConnectionSettings.DefaultPassword, false, false ) +
	        DbBase.INPUT_TABLE +
	        DbBase.INPUT_COLS +
	        DbBase.INPUT_TIMEOUT +
	        DbBase.INPUT_MAP +
	        DbBase.INPUT_ROWS +
	        DbBase.INPUT_REC +
	        DbBase.INPUT_OP +
	        DbBase.INPUT_SORT +
	        DbBase.INPUT_BLOBOUTPATH +
	    	GetNamespaceInfo( ConnectionSettings.DbPrefix, ConnectionSettings.NamespaceName, "" ) +
	        GetOutputInfo( ConnectionSettings.DbPrefix, DbBase.OUTPUT_DESC_QUERY )
	        + GetOutputInfo( ConnectionSettings.BlobPrefix, DbBase.OUTPUT_DESC_BLOB )
	        + DbBase.INFO_END;
	        	
	        return info;
	    }
	    
	    public void Exec( MIRORELContext ctx ) 
	    {    				
			string  DBUrl = GetSqliteDbUrl( ctx );
			
			// Query with the sqlite driver
			DbCrud op = new SqliteDbCrud(DbConst.DB_SQLITE);
	
			op.SetConnectionInfo( GetInputDriver( ctx), DBUrl, GetInputUser( ctx ), GetInputPassword( ctx ) );
	
			op.SetTimeOut( GetInputTimeOut ( ctx ) );
			op.SetMap( GetInputMap( ctx ) );
	
			op.SetFromRow( GetInputFromRow( ctx ) );
			op.SetMaxRow( GetInputMaxRows ( ctx ) );
			
			op.SetRec( GetInputRec( ctx ), GetInputOp( ctx ), (DataRecord) null );
			op.SetBlobOutPath(  GetInputBlobOutPath( ctx ) );
			// Unlike Query, the return-rows setting is not read from the inputs here but fixed at
			// 0.
			op.SetReturnRows( 0 );
			
			// Select runs last, after every setting above has been applied to op.
			op.Select( ctx, GetInputTable( ctx ), GetInputCol( ctx ) , GetInputSort( ctx ) );
		}
    }
}
