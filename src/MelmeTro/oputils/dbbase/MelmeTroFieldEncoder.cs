/*
 * Wraps table and column names in a pair of quote characters, [ and ] by default. A column is
 * quoted only when quote-always is set or its name contains a character from _quoteThese, a space
 * by default. A table is also quoted whenever _quoteTable is true, which is the default, and a
 * subclass can change how through Quotetable.
 */
using System;

using DataAccess;

namespace MelmeTro.oputils.dbbase
{
	/// <summary>
	/// Quotes table and column names where needed.
	/// </summary>
	public class MelmeTroFieldEncoder
	{
		public void SetQuoteAlways(bool value)
		{
			_quoteAlways = value;
		}

		public bool GetQuoteAlways()
		{
			return _quoteAlways;
		}

		public char[] GetQuoteChars()
		{
			return _quoteChars;
		}

		public void SetQuoteChars(char[] value)
		{
			_quoteChars = value;
		}

		public string GetQuoteThese()
		{
			return _quoteThese;
		}

		public void SetQuoteThese(string value)
		{
			_quoteThese = value;
		}

		public void SetQuoteTable(bool value)
		{
			_quoteTable = value;
		}

		public bool GetQuoteTable()
		{
			return _quoteTable;
		}

		public virtual string EncodeTableName(string tableName)
		{
			string name = tableName;

			// ShouldQuote runs first, so a null or empty table name throws even when _quoteTable
			// is set. With the defaults, "Orders" becomes "[Orders]".
			if (ShouldQuote(name) || _quoteTable)
			{
				name = Quotetable(name, _quoteChars);
			}

			return name;
		}

		public virtual string EncodeColumnName(string columnName)
		{
			string name = columnName;

			if (ShouldQuote(name))
			{
				// With the defaults, "Order Date" becomes "[Order Date]" while "OrderId" stays as
				// it is. Only entries 0 and 1 of _quoteChars are used, so the array needs at least
				// two.
				name = string.Concat(_quoteChars[0], name, _quoteChars[1]);
			}

			return name;
		}

		protected internal virtual bool ShouldQuote(string name)
		{
			if (name == null || name.Length == 0)
			{
				throw new DataAccessException("identifier: Identifier name not specified in query.");
			}

			if (_quoteAlways)
			{
				return true;
			}

			// Every character of _quoteThese is a trigger. An empty string turns quoting off
			// unless quote-always is set.
			char[] chars = _quoteThese.ToCharArray();

			for (int i = 0; i < chars.Length; i++)
			{
				if (name.IndexOf(chars[i]) != -1)
				{
					return true;
				}
			}

			return false;
		}

		protected virtual string Quotetable(string tableName, char[] quoteChars)
		{
			// The name is placed unchanged between the two characters.
			return string.Concat(quoteChars[0], tableName, quoteChars[1]);
		}

		protected internal bool _quoteTable = true;
		protected internal bool _quoteAlways = false;
		protected internal char[] _quoteChars = new char[] { '[', ']' };
		protected internal string _quoteThese = " ";

		public MelmeTroFieldEncoder()
		{
		}
	}
}
