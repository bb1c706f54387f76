/*
 * Stores a driver, URL, user, password and a numeric state, and wraps an ADO.NET IDbConnection
 * held in _connection. Subclasses must set that connection: the base Open does nothing, so until
 * then GetInnerConnection returns null to commands. Close closes and drops the inner connection
 * and resets the state to 0.
 */
using System.Data;

namespace MelmeTro.oputils.dbbase
{
	/// <summary>
	/// Base class for database connections.
	/// </summary>
	public abstract class MelmeTroDbConnection : IRSSBusDbConnection
	{
		private int state_;
		private string driver_;
		private string dbUrl_;
		private string user_;
		private string password_;

		public abstract MelmeTroDbCommand CreateCommand();

		protected IDbConnection _connection = null;

		public MelmeTroDbConnection()
		{
			state_ = 0;
		}

		public string GetDriver()
		{
			return driver_;
		}

		public void SetDriver(string value)
		{
			driver_ = value;
		}

		public string GetDBUrl()
		{
			return dbUrl_;
		}

		public void SetDBUrl(string value)
		{
			dbUrl_ = value;
		}

		public string GetUser()
		{
			return user_;
		}

		public void SetUser(string value)
		{
			user_ = value;
		}

		public string GetPassword()
		{
			return password_;
		}

		public void SetPassword(string value)
		{
			password_ = value;
		}

		public int GetState()
		{
			return state_;
		}

		public void SetState(int value)
		{
			state_ = value;
		}

		/// <summary>
		/// Database name of the inner connection, or null before one is set or after Close.
		/// </summary>
		public string GetConnectionCatalog()
		{
			if (_connection != null)
			{
				return _connection.Database;
			}

			return null;
		}

		public virtual void Open()
		{
		}

		/// <summary>
		/// A second Close finds _connection null and only resets the state.
		/// </summary>
		public void Close()
		{
			if (_connection != null)
			{
				_connection.Close();
				_connection = null;
			}

			state_ = 0;
		}

		public IDbConnection GetInnerConnection()
		{
			return _connection;
		}
	}
}
