/*
 * Adapts an ADO.NET IDataReader to the MelmeTroDbDataReader calls, passing each one through. A null
 * inner reader, whether given at construction or left by Close, makes it act as an empty, closed
 * reader: Read gives false, there are no fields, and names and values are null.
 */
using System;
using System.Data;
using System.Text;

using MelmeTro.oputils.dbbase;

namespace DataAccess
{
	/// <summary>
	/// Reader over an ADO.NET data reader.
	/// </summary>
	internal sealed class AdoDataReader : MelmeTroDbDataReader
	{
		private IDataReader reader_ = null;

		public AdoDataReader(IDataReader reader)
		{
			reader_ = reader;
		}

		public override bool Read()
		{
			if (reader_ == null)
			{
				return false;
			}

			return reader_.Read();
		}

		public override bool IsClosed()
		{
			if (reader_ == null)
			{
				return true;
			}

			return reader_.IsClosed;
		}

		public override void Close()
		{
			if (reader_ != null)
			{
				reader_.Close();
			}

			// Dropping the reference after closing makes later calls answer as an empty reader.
			reader_ = null;
		}

		public override int GetFieldCount()
		{
			if (reader_ == null)
			{
				return 0;
			}

			return reader_.FieldCount;
		}

		public override string GetName(int index)
		{
			if (reader_ == null)
			{
				return null;
			}

			return reader_.GetName(index);
		}

		public override object GetValue(int index)
		{
			if (reader_ == null)
			{
				return null;
			}

			// CLOB values are returned as UTF-8 bytes
			if (reader_.GetDataTypeName(index).Equals("CLOB"))
			{
				// A CLOB is read as a string; a value that is not a string, such as DBNull, gives
				// null rather than bytes. For example, "ab" becomes the bytes 97 and 98.
				string text = reader_.GetValue(index) as string;
				return text != null ? Encoding.UTF8.GetBytes(text) : null;
			}

			return reader_.GetValue(index);
		}

		public override string GetString(int index)
		{
			if (reader_ == null)
			{
				return null;
			}

			return reader_.GetString(index);
		}
	}
}
