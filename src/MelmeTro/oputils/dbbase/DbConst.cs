/*
 * Holds the integer codes shared by database operations: database kinds passed as dbType to
 * ConvertParamType, connection states, command types, parameter types and parameter directions.
 * The values are compile-time constants, so code using them has the numbers built in.
 */
using MelmeTro.oputils.dbbase;

namespace MelmeTro.oputils.dbbase
{
    //
    /// <summary>
    //
    //  @class:DbConst
    //
    //  @description:This is a constant class which can only get and extend this class.Define some sql types and 
    //               connection params,such as "sqlserver","sqlce","mysql","access" and some sql column type and types,datatype, etc.
    //
    //  @date:	2010-01-30 
    //
    //  @version:1.0 
    //
    /// </summary>
    public class DbConst
    {
        /// <summary>
        //
        //  @description: the 14 base types of database; 
        //
        /// </summary>
        public const int DB_SQLSERVER = 0;
        /// <summary>
        /// Codes run from 0 to 13 without gaps, one per database kind.
        /// </summary>
        public const int DB_MYSQL = 1;
        public const int DB_ACCESS = 2;
        public const int DB_ORACLE = 3;
        public const int DB_SQLITE = 4;
        public const int DB_PGSQL = 5;
        public const int DB_DB2 = 6;
        public const int DB_DBASE = 7;
        public const int DB_DB = 8;
        public const int DB_FIREBIRD = 9;
        public const int DB_OLEDB = 10;
        public const int DB_SQLCE = 11;
        public const int DB_SYBASE = 12;
        public const int DB_VISTADB = 13;
        /// <summary>
        //
        //  @description: the qp connection status,include the closed and opend connection; 
        //
        /// </summary>
        public const int CS_CLOSED = 0;
        /// <summary>
        /// The values 0 and 1 are the same as ConnectionState.Closed and ConnectionState.Open in
        /// System.Data.
        /// </summary>
        public const int CS_OPEN = 1;
        /// <summary>
        //
        //  @description: the command type of body node; 
        //
        /// </summary>
        public const int CT_TEXT = 1;
        /// <summary>
        /// CT_TEXT and CT_STOREDPROCEDURE use the same numbers as CommandType.Text and
        /// CommandType.StoredProcedure. CT_ACCESSQUERY falls outside that enum.
        /// </summary>
        public const int CT_STOREDPROCEDURE = 4;
        public const int CT_ACCESSQUERY = 101;
        /// <summary>
        //
        //  @description: the general parames types of sql in all database; 
        //
        /// </summary>
        public const int PT_STRING = 1;
        /// <summary>
        /// These follow the order of the type names in the describing strings, STRING through
        /// CURSOR, numbered 1 to 13.
        /// </summary>
        public const int PT_INT = 2;
        public const int PT_DOUBLE = 3;
        public const int PT_BINARY = 4;
        public const int PT_DATETIME = 5;
        public const int PT_DATETIME_SQL = 6;
        public const int PT_BLOB = 7;
        //简单的定义,用于在oracle中进行区分date和datetime. 
        public const int PT_DATE= 8;
        public const int PT_TIME= 9;
        public const int PT_CLOB = 10;
        public const int PT_RAW = 11;
        public const int PT_LONGRAW = 12;
        /// <summary>
        /// PT_CURSOR is the only extra name in the parameter type lists.
        /// </summary>
        public const int PT_CURSOR = 13;
        /// <summary>
        //
        //  @description: the direction of sql in all database; 
        //
        /// </summary>
        public const int PD_INPUT = 1;
        /// <summary>
        /// The three directions use the same numbers as ParameterDirection Input, Output and
        /// ReturnValue in System.Data.
        /// </summary>
        public const int PD_OUTPUT = 2;
        public const int PD_RETURN = 6;
    }
}
