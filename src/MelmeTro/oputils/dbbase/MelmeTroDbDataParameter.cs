/*
 * Holds one command parameter's direction, name, value, type code and size, all fixed at
 * construction, and converts the value on demand. The numeric getters return a boxed object so
 * that null can mean no value. Null and the empty string both give null, and a value already of
 * the target type is returned as it is. Anything else is parsed as a string, and a failure becomes
 * a DataAccessException naming the parameter.
 */
using System;

using DataAccess;

namespace MelmeTro.oputils.dbbase
{
	/// <summary>
	/// A parameter of a database command.
	/// </summary>
	public class MelmeTroDbDataParameter
	{
		private int direction_;
		private string name_;
		private object value_;
		private int type_;
		private int size_;

		/// <summary>
		/// Nothing is validated. MelmeTroDbCommand passes size -1 for its return-value parameter.
		/// </summary>
		public MelmeTroDbDataParameter(int direction, string name, object value, int type, int size)
		{
			direction_ = direction;
			name_ = name;
			value_ = value;
			type_ = type;
			size_ = size;
		}

		public int GetDirection()
		{
			return direction_;
		}

		public string GetName()
		{
			return name_;
		}

		public object GetValue()
		{
			return value_;
		}

		public int GetValueSize()
		{
			return size_;
		}

		public int GetValueType()
		{
			return type_;
		}

		public string GetStringValue()
		{
			if (value_ == null)
			{
				return null;
			}

			// This is a cast, not a conversion: a boxed int 5 throws here instead of becoming "5".
			try
			{
				return (string)value_;
			}
			catch (Exception)
			{
				throw new DataAccessException("The value of parameter '" + name_ + "' is not a valid string value.");
			}
		}

		public object GetIntValue()
		{
			if (value_ == null)
			{
				return null;
			}

			// Only an exact boxed int passes this test. A boxed long 5L fails the string cast
			// below and is reported as invalid.
			if (value_ is int)
			{
				return (int)value_;
			}

			if ("".Equals(value_))
			{
				return null;
			}

			try
			{
				// Overflow is caught like bad text: "42" gives 42, while "4.2" or "99999999999"
				// throw and become DataAccessException.
				return int.Parse((string)GetValue());
			}
			catch (Exception)
			{
				throw new DataAccessException("The value of parameter '" + name_ + "' is not a valid integer value.");
			}
		}

		public object GetLongValue()
		{
			if (value_ == null)
			{
				return null;
			}

			if (value_ is long)
			{
				return (long)value_;
			}

			if ("".Equals(value_))
			{
				return null;
			}

			try
			{
				return long.Parse((string)GetValue());
			}
			catch (Exception)
			{
				throw new DataAccessException("The value of parameter '" + name_ + "' is not a valid long value.");
			}
		}

		public object GetFloatValue()
		{
			if (value_ == null)
			{
				return null;
			}

			if (value_ is float)
			{
				return (float)value_;
			}

			if ("".Equals(value_))
			{
				return null;
			}

			try
			{
				// float.Parse and double.Parse use the current culture, so "1.5" can fail where
				// the decimal separator is a comma.
				return float.Parse((string)GetValue());
			}
			catch (Exception)
			{
				throw new DataAccessException("The value of parameter '" + name_ + "' is not a valid float value.");
			}
		}

		public object GetDoubleValue()
		{
			if (value_ == null)
			{
				return null;
			}

			if (value_ is double)
			{
				return (double)value_;
			}

			if ("".Equals(value_))
			{
				return null;
			}

			try
			{
				return double.Parse((string)GetValue());
			}
			catch (Exception)
			{
				throw new DataAccessException("The value of parameter '" + name_ + "' is not a valid double value.");
			}
		}

		public byte[] GetBinaryValue()
		{
			if (value_ == null)
			{
				return null;
			}

			// Strings and other types are not converted; only a byte array or null passes.
			if (value_ is byte[])
			{
				return (byte[])value_;
			}

			throw new DataAccessException("The value of parameter '" + name_ + "' is not a valid binaray data.");
		}

		public string GetDatetimeValue(string format)
		{
			if (value_ == null)
			{
				return null;
			}

			// The empty-string test runs before the DateTime test. A date held as a string is
			// rejected, not parsed. A DateTime is formatted by StringHelper.FormatDateTime with
			// the caller's format.
			if (value_.Equals(""))
			{
				return null;
			}

			if (value_ is DateTime)
			{
				return StringHelper.FormatDateTime((DateTime)value_, format);
			}

			throw new DataAccessException("The value of parameter '" + name_ + "' is not a valid datetime data.");
		}
	}
}
