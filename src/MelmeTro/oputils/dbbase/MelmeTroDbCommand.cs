/*
 * Runs SQL text or a stored procedure over the ADO.NET connection held by an IRSSBusDbConnection.
 * Parameters are kept in a list, attached by subclasses through AddParam and read back through
 * GetParamValue. Each Execute call builds a new IDbCommand, keeps it in command_ for Close to
 * dispose, and attaches the parameters in list order. For stored procedures, ExecuteReader also
 * returns the return and output values as named results. ExecuteNonQuery returns the provider's
 * affected-row count.
 */
using System;
using System.Data;
using System.Data.Common;

using DataAccess;

namespace MelmeTro.oputils.dbbase
{
	/// <summary>
	/// Base class for database commands.
	/// </summary>
	public abstract class MelmeTroDbCommand
	{
		protected internal IRSSBusDbConnection _connection;
		private string commandText_;
		private int commandType_;
		private int commandTimeout_;
		private ObjectList parameters_;
		private bool hasReturnValue_;

		protected abstract void AddParam(IDbCommand statement, MelmeTroDbDataParameter param, int index);
		protected abstract object GetParamValue(IDbCommand statement, string paramName);

		private IDbCommand command_ = null;
		/// <summary>
		/// Type code given to the RETURN_VALUE parameter when one is bound.
		/// </summary>
		private int returnValueType_ = 2;

		protected internal MelmeTroDbCommand(IRSSBusDbConnection connection)
		{
			_connection = connection;
			// New commands expect a return value, but ExecuteReader binds it only for stored
			// procedures.
			hasReturnValue_ = true;
		}

		public bool GetHasReturnValue()
		{
			return hasReturnValue_;
		}

		public void SetHasReturnValue(bool value)
		{
			hasReturnValue_ = value;
		}

		public int GetHasReturnValueType()
		{
			return returnValueType_;
		}

		public void SetHasReturnValueType(int value)
		{
			returnValueType_ = value;
		}

		public string GetCommandText()
		{
			return commandText_;
		}

		public void SetCommandText(string value)
		{
			commandText_ = value;
		}

		public int GetCommandType()
		{
			return commandType_;
		}

		public void SetCommandType(int value)
		{
			commandType_ = value;
		}

		public int GetCommandTimeout()
		{
			return commandTimeout_;
		}

		public void SetCommandTimeout(int value)
		{
			commandTimeout_ = value;
		}

		public IRSSBusDbConnection GetConnection()
		{
			return _connection;
		}

		public void SetConnection(IRSSBusDbConnection value)
		{
			_connection = value;
		}

		/// <summary>
		/// Both Execute methods take the text through here, so a subclass override changes what is
		/// sent.
		/// </summary>
		protected virtual string GetSQL()
		{
			return commandText_;
		}

		public MelmeTroDbDataReader ExecuteReader()
		{
			IDbConnection connection = _connection.GetInnerConnection();
			IDbCommand command = connection.CreateCommand();
			command.CommandText = GetSQL();

			// Code 101 is mapped to StoredProcedure. Any other value is cast directly, so 1 gives
			// Text and 4 gives StoredProcedure.
			if (commandType_ == 101)
			{
				command.CommandType = CommandType.StoredProcedure;
			}
			else
			{
				command.CommandType = (CommandType)commandType_;
			}

			command.CommandTimeout = commandTimeout_;
			command_ = command;

			// Only stored procedures get the RETURN_VALUE parameter; text commands are always run
			// without it.
			if (command.CommandType == CommandType.StoredProcedure)
			{
				AddParameters(command, hasReturnValue_);
			}
			else
			{
				AddParameters(command, false);
			}

			// Output values are looked up after this call, since the provider fills them in while
			// the command runs.
			IDataReader reader = command.ExecuteReader();
			CompositeDataReader composite = new CompositeDataReader();

			// output parameters holding result sets become readers of their own
			if (command.CommandType == CommandType.StoredProcedure)
			{
				for (int i = 0; i < GetParametersCount(); i++)
				{
					MelmeTroDbDataParameter param = GetParameter(i);

					// Direction 2 with type 13 marks an output that holds a result set. Each one
					// becomes an AdoDataReader tagged with the parameter name as its catalog. A
					// missing or non-reader value still yields a reader, one that reads no rows.
					if (param != null && param.GetDirection() == 2 && param.GetValueType() == 13)
					{
						DbParameter dbParam = command.Parameters[param.GetName()] as DbParameter;
						IDataReader cursor = dbParam == null ? null : dbParam.Value as IDataReader;
						AdoDataReader cursorReader = new AdoDataReader(cursor);
						cursorReader.SetCatalog(param.GetName());
						composite.AddReader(cursorReader);
					}
				}
			}

			// A composite is returned only if at least one result-set output was found, and the
			// main reader is then not part of the result, so it is closed.
			if (!composite.HasNoReaders())
			{
				reader.Close();
				AddResults(command, composite);
				return composite;
			}

			AdoDataReader result = new AdoDataReader(reader);

			// Text commands get no named results, so GetHasResult stays false.
			if (command.CommandType == CommandType.StoredProcedure)
			{
				AddResults(command, result);
			}

			return result;
		}

		/// <summary>
		/// Results come in a fixed order: "retvalue" first when enabled, then each output in list
		/// order, with result-set outputs given the placeholder text. For example, a procedure with
		/// outputs "total" (type 2) and "rows" (type 13) yields retvalue, total and rows = "(Result
		/// Set)".
		/// </summary>
		private void AddResults(IDbCommand command, MelmeTroDbDataReader reader)
		{
			if (hasReturnValue_)
			{
				reader.AddResult("retvalue", GetParamValue(command, "RETURN_VALUE"));
			}

			for (int i = 0; i < GetParametersCount(); i++)
			{
				MelmeTroDbDataParameter param = GetParameter(i);

				if (param != null && param.GetDirection() == 2)
				{
					object value = null;

					if (param.GetValueType() == 13)
					{
						value = resultSetValue_;
					}
					else
					{
						value = GetParamValue(command, param.GetName());
					}

					reader.AddResult(param.GetName(), value);
				}
			}
		}

		/// <summary>
		/// Code 101 is mapped to StoredProcedure as in ExecuteReader, but no RETURN_VALUE is bound
		/// even for procedures.
		/// </summary>
		public int ExecuteNonQuery()
		{
			IDbConnection connection = _connection.GetInnerConnection();
			IDbCommand command = connection.CreateCommand();
			command.CommandText = GetSQL();
			command.CommandType = commandType_ == 101 ? CommandType.StoredProcedure : (CommandType)commandType_;
			command.CommandTimeout = commandTimeout_;
			command_ = command;
			AddParameters(command, false);
			return command.ExecuteNonQuery();
		}

		/// <summary>
		/// The list is emptied but kept. A command that never had a parameter keeps a null list,
		/// which the getters treat as empty.
		/// </summary>
		public void ClearParameters()
		{
			if (parameters_ != null)
			{
				parameters_.Clear();
			}
		}

		public int GetParametersCount()
		{
			if (parameters_ == null)
			{
				return 0;
			}

			return parameters_.Size();
		}

		public MelmeTroDbDataParameter GetParameter(int index)
		{
			if (parameters_ == null)
			{
				return null;
			}

			return (MelmeTroDbDataParameter)parameters_.Get(index);
		}

		public void AddParameter(MelmeTroDbDataParameter value)
		{
			if (parameters_ == null)
			{
				parameters_ = new ObjectList();
			}

			parameters_.Add(value);
		}

		/// <summary>
		/// Default text formats for dates and times, which subclasses may override.
		/// </summary>
		protected internal virtual string GetValidTimestampFormat()
		{
			return "yyyy-MM-dd HH:mm:ss";
		}

		protected internal virtual string GetValidDateTimeFormat()
		{
			return "MM/dd/yyyy HH:mm:ss";
		}

		protected internal virtual string GetValidDateFormat()
		{
			return "yyyy-MM-dd";
		}

		protected internal virtual string GetValidTimeFormat()
		{
			return "HH:mm:ss";
		}

		private void AddInputParam(IDbCommand command, MelmeTroDbDataParameter param, int index)
		{
			AddParam(command, param, index);
		}

		private void AddOutputParam(IDbCommand command, MelmeTroDbDataParameter param, int index)
		{
			AddParam(command, param, index);
		}

		/// <summary>
		/// RETURN_VALUE gets index -1, and inputs and outputs get 1-based positions counted only
		/// among themselves. Other directions are skipped and use no number. For example, a list of
		/// an input, a direction-3 entry and an output gives indexes 1 and 2.
		/// </summary>
		private void AddParameters(IDbCommand command, bool withReturnValue)
		{
			int index = 0;

			if (withReturnValue)
			{
				AddParam(command, new MelmeTroDbDataParameter(6, "RETURN_VALUE", null, returnValueType_, -1), -1);
			}

			if (parameters_ != null)
			{
				for (int i = 0; i < parameters_.Size(); i++)
				{
					MelmeTroDbDataParameter param = (MelmeTroDbDataParameter)parameters_.Get(i);

					if (param.GetDirection() == 1)
					{
						AddInputParam(command, param, ++index);
					}
					else if (param.GetDirection() == 2)
					{
						AddOutputParam(command, param, ++index);
					}
				}
			}
		}

		/// <summary>
		/// Errors from Dispose are ignored and command_ is cleared either way, so a second Close
		/// does nothing.
		/// </summary>
		public void Close()
		{
			try
			{
				if (command_ != null)
				{
					command_.Dispose();
				}
			}
			catch (Exception)
			{
			}

			command_ = null;
		}

		/// <summary>
		/// One shared text reported as the value of every result-set output.
		/// </summary>
		private static string resultSetValue_ = "(Result Set)";
	}
}
