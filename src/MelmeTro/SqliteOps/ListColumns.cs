/*
 * Lists the columns of one table in a SQLite database. Exec makes a raw "QueryColumns" call
 * through a SqliteDbCrud, and its OnRawCalling sends that name to OutputColumns. Info describes
 * the inputs and the column-name and data-type outputs.
 */
using System.Xml.Serialization;

using MelmeTro;
using MelmeTro.oputils.dbbase;

using DataAccess;

namespace MelmeTro.SqliteOps
{
    public class ListColumns : SqliteDbBase, MIRORELOperation
    {
    	public string Info()
	    {
	        return DbBase.OPERATION_DESCRIPTION_LISTCOLUMNS  +
	        DbBase.INPUT_DATABASE_SQLITE +
	        GetCONNInfo( ConnectionSettings.ProviderName, ConnectionSettings.DefaultPassword,false,false ) +
	        DbBase.INPUT_TABLE +
	    	GetNamespaceInfo( ConnectionSettings.DbPrefix, ConnectionSettings.NamespaceName, "" ) +
	        GetOutputInfo( ConnectionSettings.DbPrefix, DbBase.OUTPUT_NAME_COLUMNNAME, DbBase.OUTPUT_DESC_COLUMNNAME ) +
        	GetOutputInfo( ConnectionSettings.DbPrefix, DbBase.OUTPUT_NAME_DATATYPE, DbBase.OUTPUT_DESC_DATATYPE )
        	+ DbBase.INFO_END;
	    }
	    
	    public void Exec( MIRORELContext ctx )
    	{
			string  DBUrl = GetSqliteDbUrl( ctx );

			// Query with the sqlite driver
			DbCrud op = new SqliteDbCrud(DbConst.DB_SQLITE);
			
			op.SetConnectionInfo( GetInputDriver( ctx), DBUrl, GetInputUser( ctx ), GetInputPassword( ctx ) );
			
			// Only the table name and the label "Column" are filled in. OutputColumns uses the
			// table name as the schema restriction and names the pushed items "Column #0", "Column
			// #1" and so on.
			op.CallRaw( ctx, "QueryColumns", new object[]{null,null,GetInputTable(ctx),null,"Column"} );
	
		}
    }
    
}
