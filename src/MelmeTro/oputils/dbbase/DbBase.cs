/*
 * Serves as an abstract base for database operations, with two halves that work from the same
 * attribute names. One half produces description markup (info, input, output and namespace
 * elements) that declares what an operation accepts and returns; subclasses concatenate the public
 * strings and builder results and close each info element with INFO_END. The other half reads
 * those same attributes back out of an RSBContext. GetInputLong, GetInputInt and GetInputBool fall
 * back to defaults, GetInputs gathers prefix:* families into a lower-cased DataRecord, GetArray
 * reads indexed # attributes and GetList splits comma lists. Every type name becomes an integer
 * only through the abstract ConvertParamType, which each subclass supplies per database kind.
 */
using System;
using DataAccess;


namespace MelmeTro.oputils.dbbase
{
    /// <summary>
    //
    //
    //  @class:DbBase
    //
    //  @description:This is a database header class, defined a lot of static variables 
    //  		such as table, column corresponding with MelmeTro.But also defined 
    //  		the MelmeTro input parameters and output parameters for the specific operation, All data access should extend it.
    //  
    //
    //  @date:	2010-01-30 
    //
    //  @version:1.0 
    //
    /// </summary>
    public abstract class DbBase
    {
        /// <summary>
        /// Each OPERATION_DESCRIPTION_* string opens an info element and leaves it open, so the
        /// input and output elements a subclass appends afterwards sit inside it; INFO_END has to
        /// be appended last or the element is never closed.
        /// </summary>
        public static String OPERATION_DESCRIPTION_QUERY = "<rsb:info desc='Executes a query against the database.'>";
        public static String OPERATION_DESCRIPTION_CALL = "<rsb:info desc='Executes a stored procedure in the database.'>";
        public static String OPERATION_DESCRIPTION_DELETE = "<rsb:info desc='Deletes the specified record from a table or view.'>";
        public static String OPERATION_DESCRIPTION_INSERT = "<rsb:info desc='Inserts a record into a table or view.'>";
        /// <summary>
        /// This description goes with INPUT_FEED and INPUT_REC_INSERT, whose rec:* values name
        /// attributes of the source feed rather than literal column values.
        /// </summary>
        public static String OPERATION_DESCRIPTION_INSERTFEED = "<rsb:info desc='Inserts a record into a table or view using data from another MelmeTro feed.'>";
        public static String OPERATION_DESCRIPTION_LISTCOLUMNS = "<rsb:info desc='Lists the columns of a table or view.'>";
        public static String OPERATION_DESCRIPTION_LISTSPS = "<rsb:info desc='Lists the stored procedures in the database.'>";
        public static String OPERATION_DESCRIPTION_LISTTABLES = "<rsb:info desc='Lists the tables in the database.'>";
        public static String OPERATION_DESCRIPTION_LISTVIEWS = "<rsb:info desc='Lists the views in the database.'>";
        public static String OPERATION_DESCRIPTION_LISTQUERIES = "<rsb:info desc='Lists all stored queries in the database.'>";
        public static String OPERATION_DESCRIPTION_SELECT = "<rsb:info desc='Selects a record from a table or view.'>";
        public static String OPERATION_DESCRIPTION_UPDATE = "<rsb:info desc='Updates the specified record in a table or view.'>";
        /// <summary>
        /// The stored-query operation pairs with the INPUT_ACCESSQUERY_* strings, and its queryname
        /// input is read back, decoded, by GetInputQueryName.
        /// </summary>
        public static String OPERATION_DESCRIPTION_ACCESSCALL = "<rsb:info desc='Executes a stored query in the database.'>";
        /// <summary>
        /// Closing tag for every OPERATION_DESCRIPTION_* string; append it once, after all input
        /// and output elements of that operation.
        /// </summary>
        public static String INFO_END = "</rsb:info>";


        /// <summary>
        /// The four file-based database inputs share the name database and differ only in source
        /// and description. GetInputDatabase returns this value passed through DecodePass, while
        /// GetInputDatabaseToDburl wraps it in an OLE DB connection string.
        /// </summary>
        public static String INPUT_DATABASE_ACCESS = "<input name=database source='access_db_file' desc='The path to the Access database file.' required='TRUE'/>";
        public static String INPUT_DATABASE_SQLITE = "<input name=database source='sqlite_datafile' desc='The path to the Sqlite database file.' required='TRUE'/>";
        public static String INPUT_DATABASE_SQLCE = "<input name=database source='sqlce_datafile' desc='The path to the Sqlce database file.' required='TRUE'/>";
        public static String INPUT_DATABASE_VISTADB = "<input name=database source='vistadb_datafile' desc='The path to the vistadb database file.' required='TRUE'/>";
        /// <summary>
        /// Read back by GetInputQuery, which passes the value through StringHelper.DecodePass
        /// before returning it.
        /// </summary>
        public static String INPUT_QUERY = "<input name=query desc='The SQL query string.' required=true/>";
        public static String INPUT_FEED = "<input name=feed desc='The URL to the source feed.' required=true/> ";
        public static String INPUT_SP = "<input name=sp desc='The name of the stored procedure.' required=true/>";
        /// <summary>
        /// inparam:* is a wildcard family: GetInputSpInParameters gathers each inparam:Name through
        /// GetInputs with trim off, so Name is stripped of its prefix and lower-cased, while the
        /// value is kept as given.
        /// </summary>
        public static String INPUT_SP_INPUTPARAM = "<input name=inparam:* desc='Stored procedure input parameters with a value other than null.' />";
        /// <summary>
        /// The # forms are indexed attributes that GetArray reads by position, so entry i of
        /// paramname#, paramvalue# and paramtype# belong to the same parameter.
        /// </summary>
        public static String INPUT_SP_PARAM_NAMES_ARR = "<input name='paramname#' desc='Stored procedure parameter names in the SQL statement.' required='false' />";
        public static String INPUT_SP_PARAM_VALUES_ARR = "<input name='paramvalue#' desc='Stored procedure parameter values in the SQL statement.' required='false' />";
        public static String INPUT_ACCESSQUERY_NAME = "<input name=queryname desc='The name of the stored query.' required=true/>";
        public static String INPUT_ACCESSQUERY_INPUTPARAM = "<input name=inparam:* desc='Stored query input parameters with a value other than null.' />";
        /// <summary>
        /// A comma-separated list that GetList splits and trims; GetInputSpInParameters then stores
        /// each listed name with the NULLVALUE marker.
        /// </summary>
        public static String INPUT_ACCESSQUERY_NULLPARAM = "<input name=nullparams desc='Enter stored query parameters with a null value, separated by commas.' />";
        /// <summary>
        /// Split and trimmed by GetList in GetInputSpOutParameters; an absent or empty value yields
        /// an empty array rather than null.
        /// </summary>
        public static String INPUT_SP_OUTPUTPARAM = "<input name=outparams desc='Enter stored procedure output parameters, separated by commas.' />";
        public static String INPUT_SP_NULLPARAM = "<input name=nullparams desc='Enter stored procedure parameters with a null value, separated by commas .' />";
        /// <summary>
        /// GetInputPushReturn falls back to true when pushreturn is absent or empty, which matches
        /// the advertised default of TRUE.
        /// </summary>
        public static String INPUT_SP_PUSHRETURN = "<input name=pushreturn desc='Stored procedures can have output paramters and return values which are " +
                                                    "pushed at the end. You can choose not to see this item.' values='TRUE,FALSE' default='TRUE'/>";
        /// <summary>
        /// The default of 60 matches GetInputTimeOut. The meaning of zero is stated only in this
        /// description and is left to the code that applies the timeout.
        /// </summary>
        public static String INPUT_TIMEOUT = "<input name='timeout' desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout. This attribute defaults to 60.' required='false' default='60' />";
        /// <summary>
        /// param:* uses the same prefix:* pattern that GetInputs reads, so a placeholder name
        /// arrives stripped of param: and lower-cased.
        /// </summary>
        public static String INPUT_PARAM_VALUES = "<input name='param:*' desc='Parameters in the SQL statement. For instance, place holders like @city used with SQL Server, or :city used with Database.' required='false' />";
        public static String INPUT_PARAM_TYPES = "<input name='paramtype:*' desc='The data type of a specified data column.' required='false' />";
        /// <summary>
        /// Two input elements are joined into one string. Their defaults of 0 and -1 mirror
        /// GetInputFromRow and GetInputMaxRows, so an omitted or empty value gives the numbers this
        /// text advertises.
        /// </summary>
        public static String INPUT_ROWS = "<input name='fromrow' desc='Number of rows to skip from start.' required='false' default='0' />" + //startpos
            "<input name='maxrows' desc='Maximum number of rows to return from the database. Set to -1 to get all results.' required='false' default='-1' />"; //maxrows
        /// <summary>
        /// GetInputReturnRows maps these three values, in any letter case, to 0, 1 and 2, and maps
        /// anything else or an absent value to -1.
        /// </summary>
        public static String INPUT_RETURNROWS = "<input name='returnrows' desc='Indicates whether this SQL statement return rows. For instance, select " +
            "queries or a stored proecedure can return rows, but an update will not. This attribute defaults to AUTO.' values='AUTO,YES,NO' default='AUTO' />";
        /// <summary>
        /// Declares the same bloboutpath input as INPUT_BLOBOUTPATH, with required='false' added.
        /// Both are read back unchanged by GetInputBlobOutPath.
        /// </summary>
        public static String INPUT_BLOB_OUTPATH = "<input name='bloboutpath' desc='The directory to output blob data files.' required='false' />";
        /// <summary>
        /// Read by GetInputNew, which decodes both the attribute name after new: and its value.
        /// </summary>
        public static String INPUT_NEW = "<input name=new:* desc='The record attributes that will be used for the update.' required=true/>";
        /// <summary>
        /// Read by GetInputCol through GetList. A single * therefore comes back as a one-element
        /// array holding "*".
        /// </summary>
        public static String INPUT_COLS = "<input name=cols desc='The columns that will constitute the result. These can be comma separated. Default (*) includes all columns.' default='*' required=true/>";
        /// <summary>
        /// GetInputSort splits this on commas and trims only whitespace, so a leading + or - stays
        /// on each entry for the caller to interpret.
        /// </summary>
        public static String INPUT_SORT = "<input name=sort desc='The columns used to sort the result preceded with +/- for ascending or descending. These can be comma separated.'/>";
        /// <summary>
        /// Read by GetInputOp into a DataRecord keyed by the decoded, lower-cased name after op:,
        /// which lets it be matched with the rec:* key of the same name.
        /// </summary>
        public static String INPUT_OP = "<input name=op:* desc='The operator used to filter rows as per criteria specified using rec:*.' values='=, <>, >, <, >=, <=, LIKE' default='='/>";
        /// <summary>
        /// Read by GetInputTable, which returns the value passed through DecodePass.
        /// </summary>
        public static String INPUT_TABLE = "<input name=table desc='Table (or view) from where to delete the record.' required=true/>";
        /// <summary>
        /// Read by GetInputMap; like rec:* and op:*, its names are decoded and lower-cased so the
        /// three families share keys.
        /// </summary>
        public static String INPUT_MAP = "<input name=map:* desc='Optional column mappings. You must use this attribute if column names in the table are different from the ones that you provided.' default=''/>";
        /// <summary>
        /// Read by GetInputRec. When no rec:* attribute is present, GetInputs returns null rather
        /// than an empty record.
        /// </summary>
        public static String INPUT_REC = "<input name=rec:* desc='The record attributes that will be used for searching.' default=''/>";
        /// <summary>
        /// Shares the rec:* family with INPUT_REC, so GetInputRec reads both the same way. Only the
        /// meaning of the values differs for inserts.
        /// </summary>
        public static String INPUT_REC_INSERT = "<input name=rec:* desc='Attributes of the record that will be inserted. Values are the names of the source feed atttibutes.' required=true/>";
        /// <summary>
        /// Same indexed paramname#/paramvalue# pair as the stored-procedure variants, read by
        /// GetInputParamNamesArr and GetInputParamValuesArr.
        /// </summary>
        public static String INPUT_PARAM_NAMES_ARR = "<input name='paramname#' desc='Parameters name in the SQL statement.' required='false' />";
        public static String INPUT_PARAM_VALUES_ARR = "<input name='paramvalue#' desc='Parameters value in the SQL statement.' required='false' />";
        public static String INPUT_BLOBOUTPATH = "<input name='bloboutpath' desc='The directory to output BLOB data files.' />";

        /// <summary>
        /// OUTPUT_DESC_* strings are plain text meant for the desc argument of GetOutputInfo; they
        /// hold no markup of their own.
        /// </summary>
        public static String OUTPUT_DESC_QUERY = "Output varies based upon the query.";
        public static String OUTPUT_DESC_SP = "Output varies based upon the stored procedure.";
        public static String OUTPUT_DESC_ACCESSQUERY = "Output varies based upon the stored query.";
        public static String OUTPUT_DESC_SELECT = "Output varies based upon the cols parameter and table definition.";
        public static String OUTPUT_DESC_BLOB = "The path of blob data file.";

        /// <summary>
        /// OUTPUT_NAME_* strings go in the param argument of GetOutputInfo. With prefix "sp", this
        /// one becomes the output name sp:isresultitem.
        /// </summary>
        public static String OUTPUT_NAME_ISRESULTITEM = "isresultitem";
        public static String OUTPUT_NAME_PARAMETERNAME = "parametername";
        public static String OUTPUT_DESC_ISRESULTITEM_SP = "Output was the result of a return value from the procedure or function.";
        public static String OUTPUT_DESC_PARAMETERNAME_SP = "The name of the output cursor parameter.";
        /// <summary>
        /// Counts reported by delete and insert, paired with their OUTPUT_DESC_* texts.
        /// </summary>
        public static String OUTPUT_NAME_ROWSDELETE = "rowsdeleted";
        public static String OUTPUT_DESC_ROWSDELETE = "The number of rows deleted.";
        public static String OUTPUT_NAME_ROWSINSERT = "rowsinserted";
        public static String OUTPUT_DESC_ROWSINSERT = "The number of rows inserted.";
        /// <summary>
        /// One output name, table, serves both delete and insert; only the paired description
        /// changes.
        /// </summary>
        public static String OUTPUT_NAME_TABLE = "table";
        public static String OUTPUT_DESC_TABLE_DELETE = "The table affected by the delete.";
        public static String OUTPUT_DESC_TABLE_INSERT = "The table affected by the insert.";
        /// <summary>
        /// Names and descriptions for the three fields that a column listing reports for each
        /// column.
        /// </summary>
        public static String OUTPUT_NAME_COLUMNNAME = "columnname";
        public static String OUTPUT_NAME_DATATYPE = "datatype";
        public static String OUTPUT_NAME_NULLABLE = "nullable";
        public static String OUTPUT_DESC_COLUMNNAME = "The name of the column.";
        public static String OUTPUT_DESC_DATATYPE = "The data type of the column.";
        public static String OUTPUT_DESC_NULLABLE = "Indicates if the column can contain a null value.";
        /// <summary>
        /// Shared output names for table, view and stored-procedure listings. The matching
        /// description depends on the *_VIEW, *_TABLE or *_SP suffix of the OUTPUT_DESC_* constant
        /// chosen.
        /// </summary>
        public static String OUTPUT_NAME_NAME = "name";
        public static String OUTPUT_NAME_STATUS = "status";
        public static String OUTPUT_NAME_TEMPORARY = "temporary";
        public static String OUTPUT_NAME_SCHEMA = "schema";
        public static String OUTPUT_NAME_CATALOG = "catalog";
        public static String OUTPUT_NAME_TYPE = "type";
        public static String OUTPUT_NAME_UPDATEABLE = "updateable";
        public static String OUTPUT_NAME_DEFINITION = "definition";
        public static String OUTPUT_DESC_NAME_VIEW = "The name of the view.";
        public static String OUTPUT_DESC_STATUS_VIEW = "The current status of the view.";
        public static String OUTPUT_DESC_TEMPORARY_VIEW = "Indicates if this is a temporary view.";
        public static String OUTPUT_DESC_SCHEMA_VIEW = "The schema to which the view belongs.";
        public static String OUTPUT_DESC_CATALOG_VIEW = "The catalog to which the view belongs.";
        public static String OUTPUT_DESC_UPDATEABLE_VIEW = "Indicates if the view is updateable or not.";
        public static String OUTPUT_DESC_DEFINITION_VIEW = "The definition of the view.";
        public static String OUTPUT_DESC_NAME_TABLE = "The name of the table.";
        public static String OUTPUT_DESC_SCHEMA_TABLE = "The schema to which the table belongs.";
        public static String OUTPUT_DESC_CATALOG_TABLE = "The catalog to which the table belongs.";
        public static String OUTPUT_DESC_TYPE_TABLE = "The type of the table.";
        public static String OUTPUT_DESC_TYPE_STATUS = "The current status of the table.";
        public static String OUTPUT_DESC_TYPE_VIEW = "The type of the view.";
        public static String OUTPUT_DESC_NAME_SP = "The name of the stored procedure.";
        public static String OUTPUT_DESC_SCHEMA_SP = "The schema to which the stored procedure belongs.";
        public static String OUTPUT_DESC_CATALOG_SP = "The catalog to which the stored procedure belongs.";
        public static String OUTPUT_DESC_TYPE_SP = "The type of stored procedure.";
        public static String OUTPUT_DESC_STATUS_SP = "The current status of stored procedure.";
        /// <summary>
        /// Row count reported by an update, paired with OUTPUT_DESC_TABLENAME for the affected
        /// table.
        /// </summary>
        public static String OUTPUT_NAME_AFFECTEDROWS = "affectedrows";
        public static String OUTPUT_DESC_AFFECTEDROWS = "The number of rows updated.";
        public static String OUTPUT_DESC_TABLENAME = "The table affected by the update.";

        /// <summary>
        /// JET_4 is the provider GetInputDatabaseToDburl starts from. ACE_12 replaces it when a
        /// registry key with exactly this name exists under HKEY_CLASSES_ROOT.
        /// </summary>
        public static String JET_4 = "Microsoft.Jet.OLEDB.4.0";
        public static String ACE_12 = "Microsoft.ACE.OLEDB.12.0";

        /// <summary>
        /// A relative folder fragment ending in a slash, so a file name can be appended directly.
        /// </summary>
        public static String PATH_BLOB = "blob/";
        /// <summary>
        /// NS_PREFIX_SP is the prefix handed to GetNamespaceInfo and GetOutputInfo for
        /// stored-procedure output.
        /// </summary>
        public static String NS_PREFIX_SP = "sp";
        public static String NS_NAME_SP = "SP";

        /// <summary>
        /// Holds the colon separator; GetInputs writes its own ":" literal when it builds and
        /// strips prefixes.
        /// </summary>
        public static String PARAM_TOKEN = ":";
        /// <summary>
        /// Marker value that GetInputSpInParameters stores for every name listed in nullparams, so
        /// later code can tell "pass null" apart from an absent or empty value.
        /// </summary>
        public static string NULLVALUE = "__rssbusnull__";


        /// <summary>
        //  @method:dbTypeToParamType
        //
        //  @description: convert paramType of dbType to paramType
        //  
        //  @param: dbType and paramType
        //
        //  @return:convart param type
        //  
        //  @date: 2010-01-302
        //
        //
        /// </summary>
        protected internal abstract int ConvertParamType(int dbType, String typeName);


        /// <summary>
        //
        //  @method:getHasReturnValue
        //
        //  @description: Gets has return value for SP or accessquery
        //  
        //  @param: def
        //
        //  @return:namespace string:"<input name='hasreturnvalue' desc='Does this stored procedures return value?' values='TRUE,FALSE' required='FALSE' default='TRUE' />"
        //  
        //  @date: 2010-01-30 
        //
        /// </summary>
        protected internal String GetHasReturnValue(bool def)
        {
            // The default value is listed first among the allowed values. def=true gives values
            // 'TRUE,FALSE' default 'TRUE'; def=false gives 'FALSE,TRUE' default 'FALSE'.
            // GetHasReturnvalue reads the answer back and falls back to true.
            return "<input name='hasreturnvalue' desc='Does this stored procedures return value?'" + 
                " values='" + (def ? "TRUE,FALSE" : "FALSE,TRUE") + "' required='FALSE' default='" + (def ? "TRUE" : "FALSE") + "' />";
        }


        /// <summary>
        //
        //  @method:getNewType
        //
        //  @description: Gets the newtype:*
        //  
        //  @param: types,defaultType
        //
        //  @return:namespace string:"<input name=newtype:* desc='The data type of a specified attribute of the record.' values='STRING,INT,DOUBLE,BINARY,DATETIME,DATETIMESQL,BLOB,DATE,TIME,CLOB,RAW,LONGRAW' default='STRING' />"
        //  
        //  @date: 2010-01-30 
        //
        /// </summary>
        protected internal String GetNewType(String types, String defaultType)
        {
            // types is inserted verbatim as the comma-separated allowed list, so each subclass
            // decides which type names its database offers. GetInputNewType converts the chosen
            // names back through ConvertParamType.
            return "<input name=newtype:* desc='The data type of a specified attribute of the record.' values='" + types + "' default='" + defaultType + "' />";
        }

        /// <summary>
        //
        //  @method:getRecType
        //
        //  @description: Gets the rectype:* 
        //  
        //  @param:types,defaultType
        //
        //  @return:namespace string:"<input name=rectype:* desc='The data type of a specified attribute of the record.' values='STRING,INT,DOUBLE,BINARY,DATETIME,DATETIMESQL,BLOB,DATE,TIME,CLOB,RAW,LONGRAW' default='STRING' />"
        //  
        //  @date: 2010-01-30 
        //
        /// </summary>
        protected internal String GetRecType(String types, String defaultType)
        {
            // Describes rectype:*, whose values GetInputRecType later turns into integers keyed by
            // the lower-cased attribute name.
            return "<input name=rectype:* desc='The data type of a specified attribute of the record.' values='" + types + "' default='" + defaultType + "' />";
        }

        /// <summary>
        //
        //  @method:getParameterArrType
        //
        //  @description: Gets the paramtype# parameter
        //  
        //  @param: types,defaultType
        //
        //  @return:namespace string:"<input name=paramtype# desc='The data type of a specified input or output parameter.' values='STRING,INT,DOUBLE,BINARY,DATETIME,DATETIMESQL,BLOB,DATE,TIME,CLOB,RAW,LONGRAW,CURSOR' default='STRING' />"
        //  
        //  @date: 2010-01-30 
        //
        /// </summary>
        protected internal String GetParameterArrType(String types, String defaultType)
        {
            // Describes the indexed paramtype# form; GetInputParamTypeArr converts it by position,
            // so entry i types paramname# entry i.
            return "<input name=paramtype# desc='The data type of a specified input or output parameter.' values='" + types + "' default='" + defaultType + "' />";
        }

        /// <summary>
        //
        //  @method:getParameterType
        //
        //  @description: Gets the paramtype:* parameter
        //  
        //  @param:types,defaultType
        //
        //  @return:namespace string:"<input name=paramtype:* desc='The data type of a specified input or output parameter.' values='STRING,INT,DOUBLE,BINARY,DATETIME,DATETIMESQL,BLOB,DATE,TIME,CLOB,RAW,LONGRAW,CURSOR' default='STRING' />"
        //  
        //  @date: 2010-01-30 
        //
        /// </summary>
        protected internal String GetParameterType(String types, String defaultType)
        {
            // Describes the paramtype:* form; GetInputSpParamType reads it back into a DataRecord
            // keyed by lower-cased parameter name.
            return "<input name=paramtype:* desc='The data type of a specified input or output parameter.' values='" + types + "' default='" + defaultType + "' />";
        }

        /// <summary>
        //
        //  @method:getParameterReturnValueType
        //
        //  @description: Gets the returnvaluetype parameter
        //  
        //  @param: types,defaultType
        //
        //  @return:namespace string:"<input name=returnvaluetype desc='The data type of a return value of parameter.' values='STRING,INT,DOUBLE,BINARY,DATETIME,DATETIMESQL,BLOB,DATE,TIME,CLOB,RAW,LONGRAW,CURSOR' default='STRING' />"
        //  
        //  @date: 2010-01-30 
        //
        /// </summary>
        protected internal String GetParameterReturnValueType(String types, String defaultType)
        {
            // Describes the single returnvaluetype input, converted by GetInputReturnValueType
            // through ConvertParamType.
            return "<input name=returnvaluetype desc='The data type of a return value of parameter.' values='" + types + "' default='" + defaultType + "' />";
        }

        /// <summary>
        //
        //  @method:getNamespaceInfo
        //
        //  @description: Gets namespace information for the specific operation
        //  
        //  @param: prefix opsName path
        //
        //  @return:namespace string:"<ns prefix=sp name=http://www.melmetro.com/ns?/delete/v1/>"
        //  
        //  @date: 2010-01-30 
        //
        /// </summary>
        protected internal String GetNamespaceInfo(String prefix, String opsName, String path)
        {
            // Pieces are joined with no separator between path and "v1/", so path must end in its
            // own slash. With opsName "x" and path "delete/", the name ends in "x/delete/v1/".
            return "<ns prefix=" + prefix + " name=http://www.melmetro.com/ns?" + opsName + "/" + path + "v1/>";
        }

        /// <summary>
        //
        //  @method:getOutputInfo
        //
        //  @description: Gets output information for the specific operation
        //  
        //  @param: prefix param desc
        //
        //  @return:namespace string:"<output name='sp:*' desc='Output varies based upon the stored procedure.' />"
        //  
        //  @date: 2010-01-30 
        //
        /// </summary>
        protected internal String GetOutputInfo(String prefix, String param, String desc)
        {
            // The output name is prefix, a colon and param. For example, prefix "sp" and param
            // "rowsinserted" give name='sp:rowsinserted'.
            return "<output name='" + prefix + ":" + param + "' desc='" + desc + "' />";
        }
        protected internal String GetOutputInfo(String prefix, String desc)
        {
            // Uses "*" as param, declaring a wildcard output whose actual names vary with the
            // query or procedure.
            return GetOutputInfo(prefix, "*", desc);
        }

        /// <summary>
        //
        //  @method:getCONNInfo
        //
        //  @description: Connect to a new db information
        //  
        //  @param: dbName driverName
        //
        //  @return:namespace string:"<input name='driver' source='$driverName' required='false'/><input name='conn' source='$dbName' required='true'/><input name='user' source='$dbName_conn' required='false' default='${dbName}_conn' />\n" +
        //                        "<input name='password' source='$dbName_conn' required='false' default='${dbName}_conn' />
        //  
        //  @date: 2010-01-30 
        //
        /// </summary>
        protected internal String GetCONNInfo(String dbName, String driverName)
        {
            // Each shorter overload passes true for its next flag, so a one-step call declares
            // driver, required conn, user and password.
            return GetCONNInfo(dbName, driverName, true);
        }
        protected internal String GetCONNInfo(String dbName, String driverName, bool dburlRequired)
        {
            return GetCONNInfo(dbName, driverName, dburlRequired, true);
        }
        protected internal String GetCONNInfo(String dbName, String driverName, bool dburlRequired, bool hasLogin)
        {
            return GetCONNInfo(dbName, driverName, dburlRequired, hasLogin, true);
        }
        protected internal String GetCONNInfo(String dbName, String driverName, bool dburlRequired, bool hasLogin, bool hasDriver)
        {
            // With hasDriver false the text starts empty and no driver input is declared.
            // Otherwise driverName becomes the default that the caller may override.
            String conninfo = hasDriver ? ("<input name='driver' source='sql_driver' desc='The JDBC driver class name, by default the Microsoft driver class name is used.' default='" + driverName + "' required='false'/>") : "";
            // The conn source is dbName plus "_conn"; for dbName "mysql" that is "mysql_conn".
            // Only the required attribute depends on dburlRequired.
            if (dburlRequired)
                conninfo += "<input name='conn' source='" + dbName + "_conn' desc='The connection string or database URL' required='true'/>";
            else
                conninfo += "<input name='conn' source='" + dbName + "_conn' desc='The connection string or database URL' />";
            // user and password are both marked required but given an empty default, and their
            // sources follow the same dbName plus suffix pattern as conn.
            if (hasLogin)
            {
                conninfo += "<input name='user' source='" + dbName + "_user' desc='The database username' required='true' default=''/>";
                conninfo += "<input name='password' source='" + dbName + "_password' desc='The database password' required='true' default=''/>";
            }
            return conninfo;
        }

        /// <summary>
        //
        //  @method:getInputLong
        //
        //  @description: Gets the input value of the specified input attribute of the response information whether the value is empty or others exception
        //  
        //  @param: ctx inputName defaultValue
        //
        //  @return:the long value of the specified input attribute/the default value of the specified input attribute
        //  
        //  @date: 2010-01-30 
        //
        /// </summary>
        protected internal long GetInputLong(RSBContext ctx, String inputName, long defaultValue)
        {
            // A null or empty string falls back to defaultValue; any other text is handed to
            // RSBUtils.GetAsLong as it stands.
            String value = ctx.GetInput(inputName);
            if (value != null && !value.Equals(""))
            {
                return RSBUtils.GetAsLong(value);
            }
            else
            {
                return defaultValue;
            }

        }

        /// <summary>
        //
        //  @method:getInputInt
        //
        //  @description: Gets the input value of the specified input attribute of the response information whether the value is empty or others exception
        //  
        //  @param: ctx inputName defaultValue
        //
        //  @return:the int value of the specified input attribute/the default value of the specified input attribute
        //  
        //  @date: 2010-01-30 
        //
        /// </summary>
        protected internal int GetInputInt(RSBContext ctx, String inputName, int defaultValue)
        {
            // Same rule as GetInputLong. Only null or empty input yields defaultValue; all other
            // text goes to RSBUtils.GetAsInt.
            String value = ctx.GetInput(inputName);
            if (value != null && !value.Equals(""))
            {
                return RSBUtils.GetAsInt(value);
            }
            else
            {
                return defaultValue;
            }

        }

        /// <summary>
        //
        //  @method:getInputBool
        //
        //  @description: Gets the input value of the specified input attribute of the response information whether the value is empty or others exception
        //  
        //  @param: ctx inputName defaultValue
        //
        //  @return:the boolean value of the specified input attribute/the default value of the specified input attribute
        //  
        //  @date: 2010-01-30 
        //
        /// </summary>
        protected internal bool GetInputBool(RSBContext ctx, String inputName, bool defaultValue)
        {
            // Same rule again, using RSBUtils.GetAsBool, so GetInputPushReturn and
            // GetHasReturnvalue get true only when the attribute is absent or empty.
            String value = ctx.GetInput(inputName);
            if (value != null && !value.Equals(""))
            {
                return RSBUtils.GetAsBool(value);
            }
            else
            {
                return defaultValue;
            }

        }

        /// <summary>
        //
        //  @method:GetInputDatabaseToDburl
        //
        //  @description: Gets the input value of the input:database, if value equals Microsoft OleDbEnterprisedatabase,this method translate "database" to "dburl" 
        //  
        //  @param: ctx 
        //
        //  @return:the string value of the specified input attribute
        //  
        //  @date: 2011-04-12
        //
        /// </summary>
        protected internal String GetInputDatabaseToDburl(RSBContext ctx)
        {
            // Reads the database value through GetInputDatabase, decoded as the other readers take it.
            String database = GetInputDatabase(ctx);
            // A null or empty database input returns null here, so no connection string is
            // produced.
            if (database == null)
                return null;
            if (database.Equals(""))
                return null;

            // The driver comes from GetInputDriver and is therefore decoded. A driver the caller
            // names is used as given.
            String Driver = GetInputDriver(ctx);
            if (Driver.Equals(""))
            {
                try
                {
                    // JET_4 is set before the registry probe, so it remains the provider if the
                    // key is missing or opening it throws; the empty catch keeps that fallback.
                    Driver = JET_4;
                    // OpenSubKey returns null when the key is absent. The using block disposes a
                    // found key once the check is done.
                    using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(ACE_12))
                    {
                        if (key != null)
                            Driver = ACE_12;
                    }
                }
                catch (Exception) { }
            }
            // For a database of C:\d\a.mdb with no driver given and the ACE key present, this
            // yields "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=C:\d\a.mdb;".
            String connectionString = string.Format(
            "Provider={0};Data Source={1};",
            Driver,
            database);

            return connectionString;
        }

        /// <summary>
        //
        //  @method:getInputDatabase
        //
        //  @description: Gets the input value of the input:database,and decode the value
        //  
        //  @param: ctx 
        //
        //  @return:the string value of the specified input attribute
        //  
        //  @date: 2011-04-12
        //
        /// </summary>
        protected internal String GetInputDatabase(RSBContext ctx)
        {
            // Returns the database value passed through StringHelper.DecodePass.
            String channel = ctx.GetInput("database");
            return StringHelper.DecodePass(channel);
        }

        /// <summary>
        //
        //  @method:getInputDriver
        //
        //  @description: Gets the input value of the input:driver ,and decode the value
        //  
        //  @param: ctx 
        //
        //  @return:the string value of the specified input attribute
        //  
        //  @date: 2011-04-12
        //
        /// </summary>
        protected internal String GetInputDriver(RSBContext ctx)
        {
            // The decoded driver value is what GetInputDatabaseToDburl compares with "" to decide
            // whether to choose a provider itself.
            String channel = ctx.GetInput("driver");
            return StringHelper.DecodePass(channel);
        }

        /// <summary>
        //
        //  @method:getInputDBUrl
        //
        //  @description: Gets the input value of the input:conn ,and decode the value
        //  
        //  @param: ctx 
        //
        //  @return:the string value of the specified input attribute
        //  
        //  @date: 2011-04-12
        //
        /// </summary>
        protected internal String GetInputDBUrl(RSBContext ctx)
        {
            // The conn input declared by GetCONNInfo, returned after DecodePass.
            String dburl = ctx.GetInput("conn");
            return StringHelper.DecodePass(dburl);
        }

        /// <summary>
        //
        //  @method:getInputUser
        //
        //  @description: Gets the input value of the input:user
        //  
        //  @param: ctx 
        //
        //  @return:the string value of the specified input attribute
        //  
        //  @date: 2011-04-12
        //
        /// </summary>
        protected internal String GetInputUser(RSBContext ctx)
        {
            // Returned exactly as given, without DecodePass, unlike conn and driver.
            String user = ctx.GetInput("user");
            return user;
        }

        /// <summary>
        //
        //  @method:getInputPassword
        //
        //  @description: Gets the input value of the input:password
        //  
        //  @param: ctx 
        //
        //  @return:the string value of the specified input attribute
        //  
        //  @date: 2011-04-12
        //
        /// </summary>
        protected internal String GetInputPassword(RSBContext ctx)
        {
            // Also returned without DecodePass.
            String password = ctx.GetInput("password");
            return password;
        }

        /// <summary>
        //
        //  @method:getInputQuery
        //
        //  @description: Gets the input value of the input:query ,and decode the value
        //  
        //  @param: ctx 
        //
        //  @return:the string value of the specified input attribute
        //  
        //  @date: 2011-04-12
        //
        /// </summary>
        protected internal String GetInputQuery(RSBContext ctx)
        {
            // The SQL text is passed through DecodePass before it is returned.
            String query = ctx.GetInput("query");
            return StringHelper.DecodePass(query);
        }

        /// <summary>
        //
        //  @method:getInputFeed
        //
        //  @description: Gets the input value of the input:feed
        //  
        //  @param: ctx 
        //
        //  @return:the string value of the specified input attribute
        //  
        //  @date: 2011-04-12
        //
        /// </summary>
        protected internal String GetInputFeed(RSBContext ctx)
        {
            // The feed value is returned without DecodePass.
            String feed = ctx.GetInput("feed");
            return feed;
        }

        /// <summary>
        //
        //  @method:GetInputBlobOutPath
        //
        //  @description: Gets the input value of the input:bloboutpath
        //  
        //  @param: ctx 
        //
        //  @return:the string value of the specified input attribute
        //  
        //  @date: 2011-04-12
        //
        /// </summary>
        protected internal String GetInputBlobOutPath(RSBContext ctx)
        {
            // Returned as given. INPUT_BLOB_OUTPATH and INPUT_BLOBOUTPATH both declare this same
            // attribute.
            String bloboutpath = ctx.GetInput("bloboutpath");
            return bloboutpath;
        }

        /// <summary>
        //
        //  @method:GetInputReturnValueType
        //
        //  @description: gets the retutnvaluetype parameter
        //
        //  @param: ctx 
        //
        //  @return: the retutnvaluetype parameter
        //  
        //  @date: 2011-04-12
        //
        /// </summary>
        protected internal int GetInputReturnValueType(int dbType, RSBContext ctx)
        {
            // The returnvaluetype text goes straight to ConvertParamType, so a subclass receives
            // whatever GetInput returns, including null when the attribute is absent.
            return ConvertParamType(dbType, ctx.GetInput("returnvaluetype"));
        }

        /// <summary>
        //
        //  @method:getInputQueryName
        //
        //  @description: Gets the input value of the input:queryname ,and decode the value
        //  
        //  @param: ctx 
        //
        //  @return:the string value of the specified input attribute
        //  
        //  @date: 2010-01-302
        //
        /// </summary>
        protected internal String GetInputQueryName(RSBContext ctx)
        {
            // The stored-query name is passed through DecodePass before use.
            String queryName = ctx.GetInput("queryname");
            return StringHelper.DecodePass(queryName);
        }

        /// <summary>
        //
        //  @method:getInputSp
        //
        //  @description: Gets the input value of the input:sp ,and decode the value
        //  
        //  @param: ctx 
        //
        //  @return:the string value of the specified input attribute
        //  
        //  @date: 2010-01-30
        //
        /// </summary>
        protected internal String GetInputSP(RSBContext ctx)
        {
            // The procedure name is passed through DecodePass before use.
            String feed = ctx.GetInput("sp");
            return StringHelper.DecodePass(feed);
        }

        /// <summary>
        //
        //  @method:getInputSort
        //
        //  @description: Gets the input value of the input:sort as a list
        //  
        //  @param: ctx 
        //
        //  @return:the string values of the specified input attribute
        //  
        //  @date: 2010-01-30 
        //
        /// </summary>
        protected internal String[] GetInputSort(RSBContext ctx)
        {
            // Entries keep any leading + or -, since GetList trims only whitespace.
            return GetList(ctx, "sort");
        }

        /// <summary>
        //
        //  @method:getInputCol
        //
        //  @description: Gets the input value of the input:cols as a list
        //  
        //  @param: ctx 
        //
        //  @return:the string values of the specified input attribute
        //  
        //  @date: 2010-01-30 
        //
        /// </summary>
        protected internal String[] GetInputCol(RSBContext ctx)
        {
            // An absent or empty cols input gives an empty array, not { "*" }.
            return GetList(ctx, "cols");
        }

        /// <summary>
        //
        //  @method:getInputMaxRows
        //
        //  @description: Gets the input value of the input:maxrows
        //  
        //  @param: ctx 
        //
        //  @return:the long value of the specified input attribute
        //  
        //  @date: 2010-01-30 
        //
        /// </summary>
        protected internal long GetInputMaxRows(RSBContext ctx)
        {
            // Defaults to -1, the value INPUT_ROWS describes as returning all rows.
            return GetInputLong(ctx, "maxrows", -1);
        }

        /// <summary>
        //
        //  @method:getInputFromRow
        //
        //  @description: Gets the input value of the input:fromrow
        //  
        //  @param: ctx 
        //
        //  @return:the long value of the specified input attribute
        //  
        //  @date: 2010-01-30 
        //
        /// </summary>
        protected internal long GetInputFromRow(RSBContext ctx)
        {
            // Defaults to 0, so no rows are skipped when fromrow is absent or empty.
            return GetInputLong(ctx, "fromrow", 0);
        }

        /// <summary>
        //
        //  @method:getInputGetNullAsEmpty
        //
        //  @description: Gets the input value of the input:getNullAsEmpty
        //  
        //  @param: ctx 
        //
        //  @return:the boolean value of the specified input attribute
        //  
        //  @date: 2010-01-30 
        //
        /// </summary>
        protected internal bool GetInputGetNullAsEmpty(RSBContext ctx)
        {
            // Defaults to false when getNullAsEmpty is absent or empty.
            return GetInputBool(ctx, "getNullAsEmpty", false);
        }

        /// <summary>
        //
        //  @method:getInputPushReturn
        //
        //  @description: Gets the input value of the input:pushreturn
        //  
        //  @param: ctx 
        //
        //  @return:the boolean value of the specified input attribute
        //  
        //  @date: 2010-01-30 
        //
        /// </summary>
        protected internal bool GetInputPushReturn(RSBContext ctx)
        {
            // Defaults to true, matching INPUT_SP_PUSHRETURN.
            return GetInputBool(ctx, "pushreturn", true);
        }

        /// <summary>
        //
        //  @method:getHasReturnvalue
        //
        //  @description: Gets the input value of the input:hasreturnvalue
        //  
        //  @param: ctx 
        //
        //  @return:the boolean value of the specified input attribute
        //  
        //  @date: 2010-01-30 
        //
        /// </summary>
        protected internal bool GetHasReturnvalue(RSBContext ctx)
        {
            // Defaults to true. GetHasReturnValue can advertise either default, but this reader
            // always falls back to true.
            return GetInputBool(ctx, "hasreturnvalue", true);
        }

        /// <summary>
        //
        //  @method:getInputTable
        //
        //  @description: Gets the input value of the input:table ,and decode the value
        //  
        //  @param: ctx 
        //
        //  @return:the string value of the specified input attribute
        //  
        //  @date: 2010-01-30 
        //
        /// </summary>
        protected internal String GetInputTable(RSBContext ctx)
        {
            // The table name is passed through DecodePass before it is returned.
            String tableName = ctx.GetInput("table");
            return StringHelper.DecodePass(tableName);
        }

        /// <summary>
        //
        //  @method:getInputReturnRows
        //
        //  @description: Gets the input value of the input:returnrows
        //  
        //  @param: ctx 
        //
        //  @return:the int value of the specified input attribute
        //  
        //  @date: 2010-01-30 
        //
        /// </summary>
        protected internal int GetInputReturnRows(RSBContext ctx)
        {
            // An absent returnrows input skips every comparison and yields -1.
            String returnRows = ctx.GetInput("returnrows");
            if (returnRows != null)
            {
                // ToLower makes the match case-insensitive, so "YES", "Yes" and "yes" all return
                // 0.
                if (returnRows.ToLower().Equals("yes"))
                {
                    return 0;
                }


                if (returnRows.ToLower().Equals("no"))
                {
                    return 1;
                }


                if (returnRows.ToLower().Equals("auto"))
                {
                    return 2;
                }

                // Any text other than yes, no or auto, including an empty string, ends here with
                // -1, the same result as an absent input.
                return -1;

            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        //
        //  @method:getInputSpParamType
        //
        //  @description: Gets the input values of the input:paramtype, converted to parameter types in a DataRecord
        //  
        //  @param: ctx 
        //
        //  @return:the DataRecord of parameter types
        //  
        //  @date: 2010-01-30 
        //
        /// </summary>
        protected internal DataRecord GetInputSpParamType(int dbType, RSBContext ctx)
        {
            // Uses the paramtype:* family. Keys are lower-cased parameter names and values are
            // ConvertParamType results.
            return GetInputParamType(dbType, "paramtype", ctx);
        }

        /// <summary>
        //
        //  @method:getInputRecType
        //
        //  @description: Gets the input values of the input:rectype, converted to parameter types in a DataRecord
        //  
        //  @param: ctx 
        //
        //  @return:the DataRecord of parameter types
        //  
        //  @date: 2010-01-30 
        //
        /// </summary>
        protected internal DataRecord GetInputRecType(int dbType, RSBContext ctx)
        {
            return GetInputParamType(dbType, "rectype", ctx);
        }

        /// <summary>
        //
        //  @method:getInputNewType
        //
        //  @description: Gets the input values of the input:newtype, converted to parameter types in a DataRecord
        //  
        //  @param: ctx 
        //
        //  @return:the DataRecord of parameter types
        //  
        //  @date: 2010-01-30 
        //
        /// </summary>
        protected internal DataRecord GetInputNewType(int dbType, RSBContext ctx)
        {
            return GetInputParamType(dbType, "newtype", ctx);
        }

        /// <summary>
        //
        //  @method:getInputParamType
        //
        //  @description: Gets the input values of the specified input, converted to parameter types in a DataRecord
        //  
        //  @param: ctx type
        //
        //  @return:the DataRecord of parameter types
        //  
        //  @date: 2010-01-30 
        //
        /// </summary>
        private DataRecord GetInputParamType(int dbType, String type, RSBContext ctx)
        {
            // GetInputs is called with trim false, so names are only lower-cased and the type text
            // is not decoded before conversion.
            DataRecord paramTypes = GetInputs(ctx, type, false);
            DataRecord paramTypesInt = new DataRecord();
            // When no attributes match, GetInputs returns null and an empty DataRecord comes back,
            // so callers of the three type readers never receive null.
            if (paramTypes != null)
            {
                RecordEnumerator ie = paramTypes.keys();
                while (ie.hasMoreElements())
                {
                    String key = (String)ie.nextElement();
                    String paramTypeStr = (String)paramTypes.get(key);

                    // Each type name is converted for the given dbType, so the same text can yield
                    // different integers for different databases.
                    int paramType = ConvertParamType(dbType, paramTypeStr);
                    // Lower-casing again keeps the keys in line with those from GetInputs; for
                    // example, "paramtype:City" = "INT" is stored under "city".
                    paramTypesInt.put(key.ToLower(), paramType);
                }
            }
            return paramTypesInt;
        }

        /// <summary>
        //
        //  @method:getInputTimeOut
        //
        //  @description: Gets the int value of the input:timeout
        //  
        //  @param: ctx 
        //
        //  @return:the int value of the specified input attribute
        //  
        //  @date: 2010-01-30 
        //
        /// </summary>
        protected internal int GetInputTimeOut(RSBContext ctx)
        {
            // Defaults to 60 when timeout is absent or empty.
            return GetInputInt(ctx, "timeout", 60);
        }

        /// <summary>
        //
        //  @method:getInputSpInParameters
        //
        //  @description: Gets the IN Parameters of the Sp, including the null parameters, in a DataRecord
        //  
        //  @param: ctx 
        //
        //  @return:the DataRecord of The Sp
        //  
        //  @date: 2010-01-30 
        //
        /// </summary>
        protected internal DataRecord GetInputSpInParameters(RSBContext ctx)
        {
            // inparam values are taken as given; trim false skips DecodePass.
            DataRecord inparams = GetInputs(ctx, "inparam", false);
            // Replaces null with an empty record so that null-only parameters can still be added
            // and a non-null record is always returned.
            if (inparams == null)
            {
                inparams = new DataRecord();
            }
            //获取所有的null参数并放到DataRecord中
            String[] nullParamsArr = GetList(ctx, "nullparams");
            if (nullParamsArr != null)
            {
                for (int i = 0; i < nullParamsArr.Length; i++)
                {
                    // Names from nullparams are stored as GetList returned them, trimmed but not
                    // lower-cased, while inparam keys are lower-cased. For "A, b", the keys are
                    // "A" and "b", each mapped to NULLVALUE.
                    inparams.put(nullParamsArr[i], NULLVALUE);
                }
            }
            return inparams;
        }

        /// <summary>
        //
        //  @method:getInputSpOutParameters
        //
        //  @description: Gets the out parameters of the input:outparams
        //  
        //  @param: ctx 
        //
        //  @return:the String[] of The Sp
        //  
        //  @date: 2010-01-30 
        //
        /// </summary>
        protected internal String[] GetInputSpOutParameters(RSBContext ctx)
        {
            // Returns trimmed names from the comma list, or an empty array when outparams is
            // absent or empty.
            return GetList(ctx, "outparams");
        }

        /// <summary>
        //
        //  @method:getInputNew
        //
        //  @description: Gets the new Parameters of the input:new and decode the parameters value ,and instantiate the DataRecord
        //  
        //  @param: ctx 
        //
        //  @return:the DataRecord of The input:new
        //  
        //  @date: 2010-01-30 
        //
        /// </summary>
        protected internal DataRecord GetInputNew(RSBContext ctx)
        {
            // trim true decodes both the name after new: and its value. The result is null when no
            // new:* attribute exists.
            DataRecord inparams = GetInputs(ctx, "new", true);
            return inparams;
        }

        /// <summary>
        //
        //  @method:getInputRec
        //
        //  @description: Gets the rec Attributes of the input:rec and decode the Attributes values ,and instantiate the DataRecord
        //  
        //  @param: ctx 
        //
        //  @return:the DataRecord of The input:rec
        //  
        //  @date: 2010-01-30 
        //
        /// </summary>
        protected internal DataRecord GetInputRec(RSBContext ctx)
        {
            // Decoded like new:*. The result is null, not empty, when no rec:* attribute exists.
            DataRecord recs = GetInputs(ctx, "rec", true);
            return recs;
        }

        /// <summary>
        //
        //  @method:getInputOp
        //
        //  @description: Gets the needed operator Attributes of the input:op and decode the Attributes values ,and instantiate the DataRecord
        //  
        //  @param: ctx 
        //
        //  @return:the DataRecord of The input:op
        //  
        //  @date: 2010-01-30 
        //
        /// </summary>
        protected internal DataRecord GetInputOp(RSBContext ctx)
        {
            // Decoded and lower-cased so each operator key matches the rec:* key it applies to.
            DataRecord ops = GetInputs(ctx, "op", true);
            return ops;
        }

        /// <summary>
        //
        //  @method:getInputMap
        //
        //  @description: Gets the needed map Attributes of the input:map and decode the Attributes values ,and instantiate the DataRecord
        //  
        //  @param: ctx 
        //
        //  @return:the DataRecord of The input:map
        //  
        //  @date: 2010-01-30 
        //
        /// </summary>
        protected internal DataRecord GetInputMap(RSBContext ctx)
        {
            // Decoded and lower-cased like rec:*; null when no map:* attribute is given.
            DataRecord maps = GetInputs(ctx, "map", true);
            return maps;
        }

        /// <summary>
        //
        //  @method:getInputs 
        //
        //  @description: Gets the Parameters of the Sp or accessquery, decoding them when trim is set, and instantiate the DataRecord
        //  
        //  @param: ctx prefix trim
        //
        //  @return:the DataRecord of the Sp or accessquery
        //  
        //  @date: 2010-01-30 
        //
        /// </summary>
        protected internal DataRecord GetInputs(RSBContext ctx, String prefix, bool trim)
        {
            // Stays null unless at least one prefixed attribute exists, so callers must handle a
            // null result.
            DataRecord inparams = null;
            // ListAttrs is asked for every attribute matching prefix plus ":*".
            string[] inparamNames = ctx.GetInputItem().ListAttrs(prefix + ":*");
            if (inparamNames != null && inparamNames.Length > 0)
            {
                inparams = new DataRecord();
                for (int i = 0; i < inparamNames.Length; i++)
                {
                    // Drops the prefix and its colon: with prefix "rec", "rec:City" becomes
                    // "City", because Substring starts at length 3 + 1 = 4.
                    String paramName = inparamNames[i].Substring(prefix.Length + 1);
                    // Reads the value by the full attribute name, not by the stripped one.
                    String paramValue = ctx.GetInput(inparamNames[i]);
                    if (trim)
                    {
                        // With trim set, both name and value pass through DecodePass, and the
                        // decoded name is then lower-cased.
                        inparams.put(StringHelper.DecodePass(paramName).ToLower(), StringHelper.DecodePass(paramValue));
                    }
                    else
                    {
                        // Without trim, only the name is lower-cased and the value is stored
                        // unchanged.
                        inparams.put(paramName.ToLower(), paramValue);
                    }
                }
            }
            return inparams;
        }

        /// <summary>
        //
        //  @method:getInputParamValuesArr
        //
        //  @description: Gets The value of paramvalue# in the SQL, and instantiate the string[]
        //  
        //  @param: ctx 
        //
        //  @return:the string[] of the paramvalues.
        //  
        //  @date: 2010-01-30 
        //
        /// </summary>
        protected internal String[] GetInputParamValuesArr(RSBContext ctx)
        {
            // Returns paramvalue# entries in index order, aligned with GetInputParamNamesArr.
            return GetArray(ctx, "paramvalue");
        }

        /// <summary>
        //
        //  @method:getInputParamNamesArr
        //
        //  @description: Gets The value of paramname# in the SQL, and instantiate the string[]
        //  
        //  @param: ctx 
        //
        //  @return:the string[] of the paramnames
        //  
        //  @date: 2010-01-30 
        //
        /// </summary>
        protected internal String[] GetInputParamNamesArr(RSBContext ctx)
        {
            // Index i of this array names the value at index i of GetInputParamValuesArr.
            return GetArray(ctx, "paramname");
        }

        /// <summary>
        //
        //  @method:getInputParamTypeArr
        //
        //  @description: Gets The value of paramtype# in the SQL, converted to parameter types in an int[]
        //  
        //  @param: ctx 
        //
        //  @return:the int[] of the paramtype
        //  
        //  @date: 2010-01-30 
        //
        /// </summary>
        protected internal int[] GetInputParamTypeArr(RSBContext ctx, int dbType)
        {
            // Converts paramtype# entries by position, so intParam[i] is the type of paramname#
            // entry i.
            String[] arr = GetArray(ctx, "paramtype");
            int[] intParam = new int[arr.Length];
            for (int i = 0; i < arr.Length; i++)
            {
                // Each entry goes through ConvertParamType for the given dbType, just as the keyed
                // paramtype:* form does.
                intParam[i] = ConvertParamType(dbType, arr[i]);
            }
            return intParam;
        }

        /// <summary>
        //
        //  @method:getArray
        //
        //  @description: Gets The values of the specified information, and instantiate the String[]
        //  
        //  @param: ctx name
        //
        //  @return:the String[] value of the specified information
        //  
        //  @date: 2010-01-30 
        //
        /// </summary>
        protected internal String[] GetArray(RSBContext ctx, String name)
        {
            // The array is sized from GetAttrCount, and entries are then fetched by index from 0
            // to count-1.
            int count = ctx.GetInputItem().GetAttrCount(name);
            String[] parms = new String[count];
            for (int i = 0; i < count; i++)
            {
                // GetInputItem is called again on each pass, and each indexed value is read with
                // GetAttr(name, i).
                parms[i] = ctx.GetInputItem().GetAttr(name, i);
            }
            return parms;
        }

        /// <summary>
        //
        //  @method:getList
        //
        //  @description: Gets The comma separated value of the specified information, trimmed, and instantiate the String[]
        //  
        //  @param: ctx name
        //
        //  @return:the String[] value of the specified name information
        //  
        //  @date: 2010-01-30 
        //
        /// </summary>
        protected internal String[] GetList(RSBContext ctx, String name)
        {
            // Null and empty input both yield a zero-length array, so callers can loop without a
            // null check.
            String s = ctx.GetInput(name);
            if (s == null)
            {
                return new String[0];
            }
            if ("".Equals(s))
            {
                return new String[0];
            }
            // Splits on commas, then trims each piece. For example, " a, b ,c" becomes "a", "b",
            // "c".
            String[] arr = TextHelper.split(s, ",");
            String[] sRet = new String[arr.Length];
            for (int i = 0; i < arr.Length; i++)
            {
                sRet[i] = arr[i].Trim();
            }
            return sRet;
        }

    }
}
