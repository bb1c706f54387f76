/*
 * Maps parameter type names to numeric codes and builds the connection string for a local SQLite
 * file. The SQLite operations derive from it and call GetSqliteDbUrl before they create their crud
 * object. When both inputs are given, the database input wins over the dburl input.
 */
using System;
using System.IO;

using DataAccess;
using MelmeTro.oputils.dbbase;

namespace MelmeTro.SqliteOps
{
	/// <summary>
	/// Base class for all sqlite database operations.
	/// </summary>
	public class SqliteDbBase : DbBase
	{
		/// <summary>
		/// Names are compared with TextHelper.AreEqual, and dbType is not used. An unknown name
		/// such as "Date" throws instead of falling back to a default code.
		/// </summary>
		protected internal override int ConvertParamType(int dbType, string typeName)
		{
			if (TextHelper.AreEqual(typeName, "String"))
			{
				return 1;
			}
			
			if (TextHelper.AreEqual(typeName, "Integer"))
			{
				return 2;
			}
			
			if (TextHelper.AreEqual(typeName, "Double"))
			{
				return 3;
			}
			
			if (TextHelper.AreEqual(typeName, "Blob"))
			{
				return 7;
			}
			
			throw new DataAccessException("SqliteOps doesn't support the '" + typeName + "' parameter type.");
		}

		/// <summary>
		/// Gets the Sqlite DbUrl based on the database inputs.
		/// </summary>
		/// <returns>The database URL.</returns>
		protected internal string GetSqliteDbUrl(RSBContext ctx)
		{
			// A non-empty mapped path is made absolute. For example, a mapped "data/app.db"
			// becomes "Version=3,uri=file:" followed by its full path under the current directory.
			string database = ctx.MapPath(GetInputDatabase(ctx));
			
			if (database != null && !database.Equals(""))
			{
                return "Version=3,uri=file:" + Path.GetFullPath(database);
			}
			
			string dburl = GetInputDBUrl(ctx);
			
			// Only a null dburl throws; an empty string is returned as the URL.
			if (dburl == null)
			{
				throw new DataAccessException("Please provide database or dburl.");
			}
			
			return dburl;
		}
	}
}
