/*
 * Supplies the SQLite-specific pieces used by the operations: fixed settings strings, a connection
 * that builds its connection string and opens a NativeConnection, a command that binds
 * "@"-prefixed parameters, and a DbCrud subclass. SqliteDbCrud wraps CallQuery, CallRaw and
 * CallNonQuery in a ReaderWriterLock shared per database URL and user. It answers the
 * "QueryTables", "QueryViews" and "QueryColumns" calls by pushing one output item per schema row.
 */
using System;
using System.Data;
using System.Data.SqlTypes;

using MelmeTro;
using MelmeTro.oputils.dbbase;


namespace DataAccess
{
	/// <summary>
	/// Static strings read by the operations' Info methods and by SqliteDbCrud. ParamTypeList is
	/// passed to GetParameterArrType and GetNewType.
	/// </summary>
	internal sealed class ConnectionSettings    
    {
    	public static string ProviderName = "sqlite";
    	public static string DefaultPassword = "";
    	public static string BlobPrefix = "sqliteblob";
    	
        public static string DbPrefix = "sqlite";
        public static string NamespaceName = "SqliteOps";
        public static string ParamTypeList = "String,Integer,Double,Blob";	
        public static string DefaultParamType = "String";
    }
    
    
    internal sealed class SqliteConnection : MelmeTroDbConnection
    {
        public override MelmeTroDbCommand CreateCommand()
        {
            MelmeTroDbCommand command = new SqliteCommand( this );
            return command;
        }

		/// <summary>
		/// Starts from the database URL and adds optional parts. For example, URL "Data
		/// Source=a.db" with no driver, user "u" and password "p" gives "Data Source=a.db;User
		/// ID=u;Password=p;". A non-empty driver is put in front as a Provider entry, and the
		/// password is added only when a user is given.
		/// </summary>
		protected string BuildConnectionString()
		{
			string DBUrl = GetDBUrl();
			string user = GetUser();
			string password = GetPassword();

			// tell the driver
			string dbUrl = DBUrl;
			String driver = GetDriver();
			
			if( ! String.IsNullOrEmpty( driver ) )
			{
				dbUrl = "Provider=\"" + driver + "\";" + dbUrl;
			}
			
			if( ! String.IsNullOrEmpty( user ) )
			{
				dbUrl = String.Format("{0};User ID={1};Password={2};", dbUrl, user, password );
			}
						
			return dbUrl;
		}

		/// <summary>
		/// The state is set to Open only after the native Open returns, so a failed open skips
		/// SetState and the exception propagates.
		/// </summary>
		public override void Open()
		{
			_connection = new NativeConnection();
			_connection.ConnectionString = BuildConnectionString();

			_connection.Open();
			SetState( (int)System.Data.ConnectionState.Open );
		}
    }

	internal sealed class SqliteCommand : MelmeTroDbCommand
    {
		public SqliteCommand(  IRSSBusDbConnection conn ) : base (conn)
        {
        }

        /// <summary>
        /// Looks the value up under the "@"-prefixed name that AddParam uses; a command that is not
        /// a NativeCommand yields null.
        /// </summary>
        protected override object GetParamValue(
            IDbCommand cmd,
            String name)
        {
            NativeCommand sqliteCommand = cmd as NativeCommand;
            if (sqliteCommand != null)
            {
                return sqliteCommand.GetParameters()["@" + name].Value;
            }
            return null;
        }

        protected override void AddParam(
            IDbCommand cmd,
            MelmeTroDbDataParameter p,
            int targetDriverDbType)
        {
            NativeCommand sqliteCommand = cmd as NativeCommand;
            if (sqliteCommand != null)
            {
                // DbType.String with a null value is the fallback for any value type not handled
                // by the switch, and such a parameter ends up bound as DBNull.
                DbType dbType = DbType.String;
                object value = null;

                switch (p.GetValueType())
                {
                    case SBDbType.String:
                        dbType = DbType.String;
                        value = p.GetStringValue();
                        break;
                    case SBDbType.Integer:
                        dbType = DbType.Int32;
                        value = p.GetIntValue();
                        break;
                    case SBDbType.Float:
                        dbType = DbType.Double;
                        value = p.GetDoubleValue();
                        break;
                    case SBDbType.Blob:
                        dbType = DbType.Binary;
                        value = p.GetBinaryValue();
                        break;
                }

                NativeParameter param = new NativeParameter("@" + p.GetName(), dbType );
                // The direction is cast directly from the integer the parameter reports, so those
                // values must match ParameterDirection. Only input parameters carry a value; all
                // others are bound as DBNull.
                param.Direction = (ParameterDirection)p.GetDirection();
                if (param.Direction == ParameterDirection.Input)
                    param.Value = value;

                if (param.Value == null)
                    param.Value = DBNull.Value;
                param.Size = -1;
                sqliteCommand.GetParameters().Add( param );
            }
        }
    }

	internal sealed class SqliteDbCrud :DbCrud
	{
		public SqliteDbCrud( int dbType ) : base ( dbType ){
			_paramToken = "@";
		}
		
		protected internal override IRSSBusDbConnection CreateConnection()
        {
            IRSSBusDbConnection connection = new SqliteConnection();
            return connection;
        }
        
        /// <summary>
        /// Static, so it is shared by every SqliteDbCrud. It maps a key built from the database URL
        /// and user to that database's ReaderWriterLock, and it also serves as the monitor guarding
        /// lookups and inserts.
        /// </summary>
        static DataRecord locks = new DataRecord();
        
        public override void CallQuery(MIRORELContext ctx, string sql)
		{		
  			
  			System.Threading.ReaderWriterLock writerLock = null;
  			// With URL "a.db" and user "u" the key is "a.db_username=u"; the same URL under
  			// another user name gets a separate lock.
  			String dsn = GetConnectionDBUrl () + "_username=" + GetConnectionUser();
  			
  			// Lookup and insert happen under one lock, so two threads cannot create two different
  			// locks for the same key.
  			lock( locks )
  			{
  				if ( locks.ContainsKey( dsn )  )
  					writerLock = (System.Threading.ReaderWriterLock ) GetCachedValue( locks, dsn );
  				else
  				{
  					writerLock = new System.Threading.ReaderWriterLock();
  					SetCachedValue( locks, dsn, writerLock );
  				} 
					
  				System.Threading.Monitor.PulseAll( locks );
  			}
  			
  			// A reader lock lets queries on the same database run together while excluding
  			// CallNonQuery's writer lock. If the lock is not granted within 200 ms,
  			// ReaderWriterLock throws and the query does not run. Acquiring outside the try keeps
  			// finally from releasing a lock that was never held.
  			writerLock.AcquireReaderLock( 200 );

  		  	try{
  				base.CallQuery( ctx, sql );
  			}
  			finally
  			{
				writerLock.ReleaseReaderLock();
  			}
 			
  		}
  		
  		public override int CallNonQuery( string sql )
  		{
  			System.Threading.ReaderWriterLock writerLock = null;
  			String dsn = GetConnectionDBUrl () + "_username=" + GetConnectionUser();
  			
  			lock( locks )
  			{
  				if ( locks.ContainsKey( dsn )  )
  					writerLock = (System.Threading.ReaderWriterLock ) GetCachedValue( locks, dsn );
  				else
  				{
  					writerLock = new System.Threading.ReaderWriterLock();
  					SetCachedValue( locks, dsn, writerLock );
  				} 
					
  				System.Threading.Monitor.PulseAll( locks );
  			}
  			
  			int affectedRows = -1;

  			// The writer lock is exclusive: it waits for readers of the same key to leave and
  			// blocks new ones, with the same 200 ms timeout and exception.
  			writerLock.AcquireWriterLock( 200 );

  		  	try{
  				affectedRows = base.CallNonQuery (sql);
  			}
  			finally
  			{
				writerLock.ReleaseWriterLock();
  			}
  			
  			return affectedRows;
  		}
  		
  		public override void CallRaw(MIRORELContext ctx, string method, object[] args)
		{
  			System.Threading.ReaderWriterLock writerLock = null;
  			String dsn = GetConnectionDBUrl () + "_username=" + GetConnectionUser();
  			
  			lock( locks )
  			{
  				if ( locks.ContainsKey( dsn )  )
  					writerLock = (System.Threading.ReaderWriterLock ) GetCachedValue( locks, dsn );
  				else
  				{
  					writerLock = new System.Threading.ReaderWriterLock();
  					SetCachedValue( locks, dsn, writerLock );
  				} 
					
  				System.Threading.Monitor.PulseAll( locks );
  			}
  			
  			// The metadata calls handled in OnRawCalling only read the schema, and raw calls take
  			// the shared reader lock just as CallQuery does.
  			writerLock.AcquireReaderLock( 200 );

  		  	try{  			
				base.CallRaw (ctx, method, args);
  			}
  			finally
  			{
				writerLock.ReleaseReaderLock();
  			}
  			
		}
  		
		public static object GetCachedValue( System.Collections.IDictionary dictionary, object key ){
			return dictionary[ key ];
		}

		public static void SetCachedValue( System.Collections.IDictionary dictionary, object key, object value ){
			dictionary[ key ] = value;
		}

		public override string GetPrefixDb()
	    {
	    	return ConnectionSettings.DbPrefix;
	    }
	    
	    public override string GetPrefixDbBlob()
	    {
	    	return ConnectionSettings.BlobPrefix;
	    }
	    
	    protected internal override int GetDefaultInParamType()
	    {
	    	return (int)SBDbType.String;
	    }
	    
	    protected internal override int GetDefaultOutParamType()
	    {
	    	return (int)SBDbType.String;
	    }

		// This is for Metadata
		protected internal override void OnRawCalling( MIRORELContext ctx, String mtd, IRSSBusDbConnection conn, object[] args )
		{
			// Dispatches on the exact, case-sensitive method name, and any other name does
			// nothing. Arguments are cast by position: args[2] is the table name for QueryColumns,
			// args[3] is a string array for the two list calls, and args[4] is the item label.
			if( mtd.Equals( "QueryTables" ) )
				OutputTables( ctx, conn, (String)args[0], (String)args[1], (String)args[2], (String[])args[3], (String)args[4] );
			else if( mtd.Equals( "QueryViews" ) )
				OutputViews( ctx, conn, (String)args[0], (String)args[1], (String)args[2], (String[])args[3], (String)args[4] );
			else if( mtd.Equals( "QueryColumns" ) )
				OutputColumns( ctx, conn, (String)args[0], (String)args[1], (String)args[2], (String)args[3], (String)args[4] );
		}
		
		void OutputTables( MIRORELContext ctx, IRSSBusDbConnection conn, String a1, String a2, String a3, String[] a4, String tp )
		{
			if( conn != null )
			{ 
				NativeConnection sQconn = conn.GetInnerConnection() as NativeConnection;
				
				if( sQconn != null )
				{
					int i = 0;
					
					DataTable dt = sQconn.GetSchema( "tables" );

					foreach( DataRow dr in dt.Rows )
					{
						String tableName  = dr.ItemArray[1].ToString();
						
						// Attributes under the db prefix are cleared before each row, so values
						// from the previous row do not carry into the next item.
						ctx.GetOutputItem().ClearAttrs( GetPrefixDb() );
						ctx.SetOutput( "name", tableName );
						
						// Each schema row becomes one output item named by label and index,
						// counting from 0.
						ctx.PushItem( tp + " #" + i, (string) null );
						++i;
					}
				}
			}
		}
		
		void OutputViews( MIRORELContext ctx, IRSSBusDbConnection conn, String a1, String a2, String a3, String[] a4, String tp )
		{
			if( conn != null )
			{ 
				NativeConnection sQconn = conn.GetInnerConnection() as NativeConnection;
				
				if( sQconn != null )
				{
					int i = 0;
					
					DataTable dt = sQconn.GetSchema( "views" );

					foreach( DataRow dr in dt.Rows )
					{
						String tableName  = dr.ItemArray[1].ToString();
						
						ctx.GetOutputItem().ClearAttrs( GetPrefixDb() );
						ctx.SetOutput( "name", tableName );
						
						ctx.PushItem( tp + " #" + i, (string) null );
						++i;
					}
				}
			}
		}
		
		void OutputColumns( MIRORELContext ctx, IRSSBusDbConnection conn, String a1, String a2, String a3, String a4, String tp )
		{
			if( conn != null )
			{ 				
				NativeConnection sQconn = conn.GetInnerConnection() as NativeConnection;
				
				if( sQconn != null )
				{
					// The table name is passed as the first restriction value of the columns
					// schema request.
					DataTable dt = sQconn.GetSchema( "columns", new String[]{ a3 });
					int i = 0;

					foreach( DataRow dr in dt.Rows )
					{					
						ctx.GetOutputItem().ClearAttrs( GetPrefixDb() );
						
						// Name, type and pk are read by position: the second column, the third
						// column and the last column of each row.
						String columnName = dr.ItemArray[1].ToString();
						String dataType = dr.ItemArray[ 2 ].ToString();
						String pk = dr.ItemArray[ dr.ItemArray.Length - 1 ].ToString() ;
						
						ctx.SetOutput( "columnname", columnName );
						ctx.SetOutput( "datatype", dataType  );

						ctx.SetOutput( "pk", pk );
									
						ctx.PushItem( tp + " #" + i, (string) null );
						++ i;
					}
				}
			}
		}	
	}
}
