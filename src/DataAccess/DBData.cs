/*
 * Describes the target databases: how to open a connection, how names and parameters are written,
 * and which column type names to use for cache tables. DatabaseProvider keeps a shared registry
 * keyed by the upper-cased provider invariant name, filled with four built-in providers in its
 * static constructor. GetProvider looks names up there and registers a SqlDialect for any name it
 * does not know, so later lookups return that same object. Each subclass overrides the type-name
 * methods and, where the database differs, quoting, parameter conversion and parameter prefixes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace DataAccess {
  internal sealed class SqliteProvider : DatabaseProvider {
    public static string ProviderInvariantName = "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
    public SqliteProvider() {
      // GetTableNames reads this column from the TABLES schema, so this provider looks for name
      // instead of TABLE_NAME.
      TableNameColumn = "name";
    }

    public override string GetProviderName() {
      return ProviderInvariantName;
    }

    public override object ConvertParameterValue(Object value, DbType type) {
      object toReturn;
      if (value == null) {
        toReturn = null;
      }
      else {
        // Time values are passed as their ToString text; null stays null and other types pass
        // through unchanged.
        if (type == DbType.Time) {
          toReturn = value.ToString();
        }
        else {
          toReturn = value;
        }
      }

      return toReturn;
    }

    /// <summary>
    /// No length limit switches the type here, unlike the SQL Server and MySQL mappings.
    /// </summary>
    public override string VarCharTypeName(int charLength) {
      return "nvarchar(" + charLength + ")";
    }

    public override string TimeTypeName() {
      return "datetime";
    }

    public override string DateTimeTypeName() {
      return "datetime";
    }

    public override string FloatTypeName() {
      return "double";
    }

    public override string DecimalTypeName() {
      return "decimal";
    }

    public override string BigIntTypeName() {
      return "bigint";
    }

    public override string IntTypeName() {
      return "integer";
    }

    public override string TinyIntTypeName() {
      return "tinyint";
    }

    public override string OpenQuote() {
      return "[";
    }
  }

  internal abstract class DatabaseProvider {
    public static KeyedCache<string, DatabaseProvider> Providers;

    protected internal string TableNameColumn = "TABLE_NAME";

    /// <summary>
    /// Keys are upper-cased so that GetProvider, which upper-cases its argument too, matches
    /// regardless of case.
    /// </summary>
    static DatabaseProvider() {
      Providers = new KeyedCache<string, DatabaseProvider>();
      Providers.Add(SqlServerProvider.ProviderInvariantName.ToUpper(), new SqlServerProvider());
      Providers.Add(SqliteProvider.ProviderInvariantName.ToUpper(), new SqliteProvider());
      Providers.Add(MySqlProvider.ProviderInvariantName.ToUpper(), new MySqlProvider());
      Providers.Add(OracleProvider.ProviderInvariantName.ToUpper(), new OracleProvider());
    }

    protected DatabaseProvider() {
    }

    /// <summary>
    /// Tries three sources in turn and moves on when one yields nothing or throws: NativeConnection
    /// for the SQLite provider name, then a registered DbProviderFactory, and finally the name
    /// taken as a type whose instance must be a DbConnection.
    /// </summary>
    public virtual System.Data.Common.DbConnection CreateConnection(string connectionstring) {
      string dataprovider = GetProviderName();

      System.Data.Common.DbConnection toReturn = null;

      if (String.Compare(dataprovider, SqliteProvider.ProviderInvariantName, true) == 0) {
        toReturn = new NativeConnection();
      }

      if (toReturn == null) {
        try {
          System.Data.Common.DbProviderFactory f = System.Data.Common.DbProviderFactories.GetFactory(dataprovider);
          if (f != null) {
            toReturn = f.CreateConnection();
          }
        } catch (Exception) {
        }
      }

      if (toReturn == null) {
        try {
          System.Type t = System.Type.GetType(dataprovider);
          if (t != null) {
            object o = System.Activator.CreateInstance(t);
            if (o is System.Data.Common.DbConnection) {
              toReturn = (System.Data.Common.DbConnection)o;
            }
          }
        } catch (Exception) {
        }
      }

      if (toReturn == null) {
        throw new Exception("Unable to establish a connection using provider: [" + dataprovider + "]");
      }

      // The connection string is assigned only once a connection object exists; the connection is
      // not opened here.
      toReturn.ConnectionString = connectionstring;
      return toReturn;
    }

    public virtual string OpenQuote() {
      return "\"";
    }

    public virtual Boolean UsesPrefixedParameters() {
      return false;
    }

    public virtual object ConvertParameterValue(Object value, DbType type) {
      return value;
    }

    public virtual string ParameterPrefix() {
      return "@";
    }

    public virtual string[] GetTableNames(System.Data.Common.DbConnection conn) {
      List<String> list = new List<String>();

      System.Data.DataTable dt = conn.GetSchema("TABLES");
      string col = TableNameColumn;

      // If the schema table lacks the configured column, an empty array is returned instead of an
      // error.
      if (dt.Columns.Contains(col)) {
        foreach (System.Data.DataRow r in dt.Rows) {
          list.Add(r[col].ToString());
        }
      }
      return list.ToArray();
    }

    public static DatabaseProvider GetProvider(string type) {
      DatabaseProvider retval;
      // A name not yet in the registry gets a new SqlDialect, cached under the upper-cased name.
      if (Providers.ContainsKey(type.ToUpper())) {
        retval = Providers[type.ToUpper()];
      }
      else {
        SqlDialect dialect = new SqlDialect(type);
        Providers.Add(type.ToUpper(), dialect);
        retval = dialect;
      }
      return retval;
    }

    public abstract string GetProviderName();

    public abstract string TinyIntTypeName();
    public abstract string IntTypeName();
    public abstract string BigIntTypeName();
    public abstract string FloatTypeName();
    public abstract string DecimalTypeName();
    public abstract string TimeTypeName();
    public abstract string DateTimeTypeName();
    public abstract string VarCharTypeName(int charLength);
  }

  internal sealed class SqlServerProvider : DatabaseProvider {
    public static string ProviderInvariantName = "System.Data.SqlClient";

    public SqlServerProvider() {
    }

    public override string GetProviderName() {
      return ProviderInvariantName;
    }

    public override string OpenQuote() {
      return "[";
    }

    /// <summary>
    /// Bounds for date parameters: MinDate is noon on its day, and MaxDate has no fractional
    /// second.
    /// </summary>
    public static DateTime MaxDate = new DateTime(9999, 12, 31, 23, 59, 59, 00);
    public static DateTime MinDate = new DateTime(1753, 01, 01, 12, 00, 00, 000);
    public override object ConvertParameterValue(Object value, DbType type) {
      Object retval = value;

      switch (type) {
        case DbType.Date:
        case DbType.DateTime:
        case DbType.DateTime2:
        case DbType.DateTimeOffset:
          // A boxed DateTime outside the bounds becomes null, for example DateTime.MinValue, or
          // 23:59:59.5 on the last day, which exceeds MaxDate; other values pass through.
          if (value is DateTime) {
            DateTime dt = (DateTime)value;
            if (dt > MaxDate || dt < MinDate) {
              retval = null;
            }
          }
          break;
      }

      return retval;
    }

    public override string VarCharTypeName(int charLength) {
      // Lengths up to 4000 keep their size, so 100 gives nvarchar(100), while 4001 or more gives
      // nvarchar(max).
      if (charLength > 4000) {
        return "nvarchar(max)";
      }
      else {
        return "nvarchar(" + charLength + ")";
      }
    }

    public override string TimeTypeName() {
      return "time";
    }

    public override string DateTimeTypeName() {
      return "datetime2";
    }

    public override string FloatTypeName() {
      return "float";
    }

    public override string DecimalTypeName() {
      return "decimal";
    }

    public override string BigIntTypeName() {
      return "bigint";
    }

    public override string IntTypeName() {
      return "int";
    }

    public override string TinyIntTypeName() {
      return "tinyint";
    }
  }

  internal sealed class MySqlProvider : DatabaseProvider {
    public static string ProviderInvariantName = "MySql.Data.MySqlClient";

    public override string GetProviderName() {
      return ProviderInvariantName;
    }

    public override string DateTimeTypeName() {
      return "datetime";
    }

    public override string TimeTypeName() {
      return "time";
    }

    public override string FloatTypeName() {
      return "double";
    }

    public override string DecimalTypeName() {
      return "decimal";
    }

    public override string BigIntTypeName() {
      return "bigint";
    }

    public override string IntTypeName() {
      return "int";
    }

    public override string TinyIntTypeName() {
      return "tinyint";
    }

    public override string VarCharTypeName(int charLength) {
      // Lengths above 255 map to longtext, so 300 gives longtext and 255 gives varchar(255).
      if (charLength > 255) {
        return "longtext";
      }
      else {
        return "varchar(" + charLength + ")";
      }
    }

    public override string OpenQuote() {
      return "`";
    }
  }

  internal sealed class OracleProvider : DatabaseProvider {
    public static string ProviderInvariantName = "Oracle.DataAccess.Client";

    /// <summary>
    /// Date and time both map to DATE, and every integer and floating type maps to Number.
    /// </summary>
    public override string DateTimeTypeName() {
      return "DATE";
    }

    public override string TimeTypeName() {
      return "DATE";
    }

    public override string FloatTypeName() {
      return "Number";
    }

    public override string DecimalTypeName() {
      return "decimal";
    }

    public override string BigIntTypeName() {
      return "Number";
    }

    public override string IntTypeName() {
      return "Number";
    }

    public override string TinyIntTypeName() {
      return "Number";
    }

    /// <summary>
    /// 4000 characters or fewer give VARCHAR2(n); longer columns become CLOB.
    /// </summary>
    public override string VarCharTypeName(int charLength) {
      if (charLength > 4000) {
        return "CLOB";
      }
      else {
        return "VARCHAR2(" + charLength + ")";
      }
    }

    /// <summary>
    /// Parameters take a colon prefix and UsesPrefixedParameters reports true, while name quoting
    /// keeps the base double quote.
    /// </summary>
    public override string ParameterPrefix() {
      return ":";
    }

    public override Boolean UsesPrefixedParameters() {
      return true;
    }

    public override string GetProviderName() {
      return ProviderInvariantName;
    }
  }
}
