/*
 * Lists the views of a SQLite database. Exec makes a raw "QueryViews" call through SqliteDbCrud,
 * whose OutputViews reads the "views" schema under the database's reader lock. Info describes the
 * inputs and the name output.
 */
using System;
using System.Xml.Serialization;

using MelmeTro;
using MelmeTro.oputils.dbbase;

using DataAccess;

namespace MelmeTro.SqliteOps
{
    public class ListViews : SqliteDbBase, MIRORELOperation
    {		
    	public string Info()
	    {
	        return DbBase.OPERATION_DESCRIPTION_LISTVIEWS  +
	        DbBase.INPUT_DATABASE_SQLITE +
	        GetCONNInfo( ConnectionSettings.ProviderName , ConnectionSettings.DefaultPassword, false,false ) +
	        GetNamespaceInfo( ConnectionSettings.DbPrefix, ConnectionSettings.NamespaceName, "" ) +
	        GetOutputInfo( ConnectionSettings.DbPrefix,DbBase.OUTPUT_NAME_NAME, DbBase.OUTPUT_DESC_NAME_VIEW ) 
	        + DbBase.INFO_END;
	    }
	    
	    public void Exec( MIRORELContext ctx )
	    {
			string  DBUrl = GetSqliteDbUrl( ctx );

			// Query with the sqlite driver
			DbCrud op = new SqliteDbCrud(DbConst.DB_SQLITE);

			op.SetConnectionInfo( GetInputDriver(ctx), DBUrl, GetInputUser( ctx ), GetInputPassword( ctx ) );
			
			// The label "View" prefixes each pushed item's name, as in "View #0".
			op.CallRaw( ctx, "QueryViews", new object[]{null,null,null,new String[]{"VIEW"},"View"} );
	
		}
    }

}
