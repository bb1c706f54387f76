/*
 * Presents several readers as the successive result sets of one reader. Row and field calls go to
 * the reader at current_, starting with the first one added. NextResultSet moves to the next
 * reader until the last. With a list that has no reader at current_, row and field calls answer as
 * an empty reader. Named results from the base class belong to the composite itself, not to its
 * inner readers.
 */
using MelmeTro.oputils.dbbase;

namespace DataAccess
{
	/// <summary>
	/// Reader over several readers, one per result set.
	/// </summary>
	internal sealed class CompositeDataReader : MelmeTroDbDataReader
	{
		/// <summary>
		/// The list is created even for a null reader, so HasNoReaders turns false after any
		/// AddReader call, while null readers themselves are not stored.
		/// </summary>
		public void AddReader(MelmeTroDbDataReader reader)
		{
			if (readers_ == null)
			{
				readers_ = new ObjectList();
			}

			if (reader != null)
			{
				readers_.Add(reader);
			}
		}

		/// <summary>
		/// Reaching the end of one reader does not move to the next; the caller must call
		/// NextResultSet. For example, with two readers of two rows each: true, true, false, then
		/// NextResultSet and two more rows.
		/// </summary>
		public override bool Read()
		{
			MelmeTroDbDataReader reader = GetCurrentReader();
			return reader != null && reader.Read();
		}

		public override int GetFieldCount()
		{
			MelmeTroDbDataReader reader = GetCurrentReader();
			return reader != null ? reader.GetFieldCount() : 0;
		}

		public override string GetName(int index)
		{
			MelmeTroDbDataReader reader = GetCurrentReader();
			return reader != null ? reader.GetName(index) : null;
		}

		public override object GetValue(int index)
		{
			MelmeTroDbDataReader reader = GetCurrentReader();
			return reader != null ? reader.GetValue(index) : null;
		}

		public override string GetString(int index)
		{
			MelmeTroDbDataReader reader = GetCurrentReader();
			return reader != null ? reader.GetString(index) : null;
		}

		public override string GetCatalog()
		{
			MelmeTroDbDataReader reader = GetCurrentReader();
			return reader != null ? reader.GetCatalog() : null;
		}

		/// <summary>
		/// Reports the state of the first stored reader, whatever current_ is. With no reader, it
		/// reports closed.
		/// </summary>
		public override bool IsClosed()
		{
			if (readers_ != null)
			{
				for (int i = 0; i < readers_.Size(); i++)
				{
					MelmeTroDbDataReader reader = (MelmeTroDbDataReader)readers_.Get(i);

					if (reader != null)
					{
						return reader.IsClosed();
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Closes every inner reader; the composite's own _closed flag is not set here.
		/// </summary>
		public override void Close()
		{
			if (readers_ != null)
			{
				for (int i = 0; i < readers_.Size(); i++)
				{
					MelmeTroDbDataReader reader = (MelmeTroDbDataReader)readers_.Get(i);

					if (reader != null)
					{
						reader.Close();
					}
				}
			}
		}

		/// <summary>
		/// For example, with three readers current_ goes from 0 to 1 to 2, and a fourth call
		/// returns false and leaves it at 2.
		/// </summary>
		public override bool NextResultSet()
		{
			if (readers_ != null && current_ + 1 < readers_.Size())
			{
				current_++;
				return true;
			}

			return false;
		}

		public bool HasNoReaders()
		{
			return readers_ == null;
		}

		private MelmeTroDbDataReader GetCurrentReader()
		{
			if (readers_ != null && current_ > -1 && current_ < readers_.Size())
			{
				return (MelmeTroDbDataReader)readers_.Get(current_);
			}

			return null;
		}

		private ObjectList readers_ = null;
		/// <summary>
		/// Starts at 0, so the first added reader is active without a NextResultSet call.
		/// </summary>
		private int current_ = 0;
	}
}
