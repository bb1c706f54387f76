/*
 * Runs a caller-supplied SQL statement against a SQLite database with bound parameters. Exec
 * copies the timeout, row window, return-rows setting and blob output path from the context into a
 * SqliteDbCrud. It binds one input parameter per supplied value, then hands the SQL to CallSQL, so
 * every setting and parameter must be in place before that call.
 */
using System;
using System.Xml.Serialization;

using MelmeTro;
using MelmeTro.oputils.dbbase;

using DataAccess;

namespace MelmeTro.SqliteOps
{
    public class Query : SqliteDbBase, MIRORELOperation
    {        
    	public string Info()
	    {
	        string info = DbBase.OPERATION_DESCRIPTION_QUERY  +
	        DbBase.INPUT_DATABASE_SQLITE +
	        GetCONNInfo( ConnectionSettings.ProviderName, ConnectionSettings.DefaultPassword, false, false ) +
	        DbBase.INPUT_QUERY +
	        DbBase.INPUT_TIMEOUT +
	        DbBase.INPUT_ROWS +
	        DbBase.INPUT_RETURNROWS +
	        DbBase.INPUT_PARAM_NAMES_ARR +
	        DbBase.INPUT_PARAM_VALUES_ARR +
	        DbBase.INPUT_BLOBOUTPATH +
	        GetParameterArrType( ConnectionSettings.ParamTypeList, ConnectionSettings.DefaultParamType ) +
	    	GetNamespaceInfo( ConnectionSettings.DbPrefix, ConnectionSettings.NamespaceName, "" ) +
        	GetOutputInfo(  ConnectionSettings.DbPrefix, DbBase.OUTPUT_DESC_QUERY )        	
        	+ GetOutputInfo(  ConnectionSettings.BlobPrefix, DbBase.OUTPUT_DESC_BLOB )
        	+ DbBase.INFO_END;
        	
	        return info;
	    }
	
	    public void Exec( MIRORELContext ctx ) 
	    {    
			string  DBUrl = GetSqliteDbUrl( ctx );
			
			// Query with the sqlite driver
			DbCrud op = new SqliteDbCrud(DbConst.DB_SQLITE);
			
			op.SetConnectionInfo( GetInputDriver( ctx), DBUrl, GetInputUser( ctx ), GetInputPassword( ctx ) );
			op.SetTimeOut( GetInputTimeOut (ctx ) );
			op.SetFromRow( GetInputFromRow( ctx ) );
			op.SetMaxRow( GetInputMaxRows ( ctx ) );
			op.SetReturnRows( GetInputReturnRows ( ctx ) );
			op.SetBlobOutPath( GetInputBlobOutPath( ctx ) );
	
			//bind the param values
			string[] paramNames = GetInputParamNamesArr( ctx );
			string[] paramValues = GetInputParamValuesArr( ctx );
	
			// Names and values are paired by position, so unequal lengths are rejected before any
			// parameter is bound.
			if( paramNames.Length != paramValues.Length )
				throw new DataAccessException( "The number of param name and values are not match." );
					
			int[] paramTypes = GetInputParamTypeArr(ctx, 4);
			
			for( int i = 0; i < paramValues.Length; ++ i )
			{
				String paramName = null;
				if( i < paramNames.Length )
					paramName = paramNames[i];
				
				String paramValue = paramValues[i];
				
				// The type array may be shorter than the value array. A value with a type at its
				// position is converted from its string form using that type, and the rest are
				// bound as plain strings. With three values and one type, only the first value is
				// converted.
				if( i < paramTypes.Length )
				{
					int type = paramTypes[i];
					object value = op.ConvertString2Object( ctx, paramValue, type );
					op.AddInParameter( paramName, value, type );
				}
				else
				{
					op.AddInParameter( paramName, (object) paramValue );
				}
				
			}
	
			// CallSQL is inherited from DbCrud; the per-database locks live in SqliteDbCrud's
			// CallQuery, CallNonQuery and CallRaw overrides.
			op.CallSQL( ctx, GetInputQuery( ctx ) );
		}
    }
}
