/*
 * Abstract reader for database commands. Subclasses supply row and field access, while the base
 * keeps a closed flag, a catalog name and a list of named result values. Names and values sit in
 * two parallel lists filled together by AddResult, so one index reads a matching pair.
 */
using DataAccess;

namespace MelmeTro.oputils.dbbase
{
	/// <summary>
	/// Base class for the readers returned by database commands.
	/// </summary>
	public abstract class MelmeTroDbDataReader
	{
		public abstract bool Read();
		public abstract int GetFieldCount();
		public abstract string GetName(int index);
		public abstract object GetValue(int index);
		public abstract string GetString(int index);

		/// <summary>
		/// By default a reader exposes a single result set.
		/// </summary>
		public virtual bool NextResultSet()
		{
			return false;
		}

		public virtual bool IsClosed()
		{
			return _closed;
		}

		public virtual void Close()
		{
			_closed = true;
		}

		public bool GetHasResult()
		{
			return _hasResult;
		}

		public virtual void SetCatalog(string value)
		{
			catalog_ = value;
		}

		public virtual string GetCatalog()
		{
			return catalog_;
		}

		public int GetResultCount()
		{
			return _keys.Size();
		}

		public string GetResultName(int index)
		{
			return (string)_keys.Get(index);
		}

		public object GetResultValue(int index)
		{
			return _values.Get(index);
		}

		/// <summary>
		/// Order is kept and names are not checked for duplicates. For example,
		/// AddResult("retvalue", 0) then AddResult("out1", "x") gives a count of 2, with index 1
		/// reading "out1" and "x". The first call sets _hasResult to true.
		/// </summary>
		public void AddResult(string name, object value)
		{
			_keys.Add(name);
			_values.Add(value);
			_hasResult = true;
		}

		private string catalog_ = null;
		protected bool _hasResult = false;
		protected ObjectList _keys = new ObjectList();
		protected ObjectList _values = new ObjectList();
		protected internal bool _closed = false;

		protected MelmeTroDbDataReader()
		{
		}
	}
}
