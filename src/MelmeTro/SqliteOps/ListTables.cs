/*
 * Lists the tables of a SQLite database. Exec makes a raw "QueryTables" call through SqliteDbCrud,
 * which holds that database's reader lock while OutputTables pushes one item per table. Info
 * describes the inputs and the name output.
 */
using System;
using System.Xml.Serialization;

using MelmeTro; 
using MelmeTro.oputils.dbbase;

using DataAccess;

namespace MelmeTro.SqliteOps
{
    public class ListTables : SqliteDbBase, MIRORELOperation
    {        
    	public string Info()
	    {
	        return DbBase.OPERATION_DESCRIPTION_LISTTABLES  +
	        DbBase.INPUT_DATABASE_SQLITE +
	        GetCONNInfo( ConnectionSettings.ProviderName, ConnectionSettings.DefaultPassword,false,false ) +
	    	GetNamespaceInfo( ConnectionSettings.DbPrefix, ConnectionSettings.NamespaceName, "" ) +
			GetOutputInfo( ConnectionSettings.DbPrefix, DbBase.OUTPUT_NAME_NAME, DbBase.OUTPUT_DESC_NAME_TABLE )
        	+ DbBase.INFO_END;
	    }
		        
        public void Exec( MIRORELContext ctx ) 
	    {
			string  DBUrl = GetSqliteDbUrl( ctx );
			
			// Query with the sqlite driver
			DbCrud op = new SqliteDbCrud(DbConst.DB_SQLITE);
			
			op.SetConnectionInfo( GetInputDriver(ctx), DBUrl, GetInputUser( ctx ), GetInputPassword( ctx ) );
			
			// The label "Table" prefixes each pushed item's name, so two tables give "Table #0"
			// and "Table #1".
			op.CallRaw( ctx, "QueryTables", new object[]{null,null,null,new String[]{"TABLE"},"Table"} );
			
	    }
    }

    
}
