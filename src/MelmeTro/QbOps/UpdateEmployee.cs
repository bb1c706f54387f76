/*
 * Updates one employee. Exec opens a connection on a new EEmployee, requires an id, copies the
 * remaining inputs with GetData, logs, calls Update, applies custom fields and calls PushEmployee.
 * Info lists the accepted inputs and outputs, where outputitem selects entity or earnings.
 */
using System;
using nsoftware.InQB;
using MelmeTro;
using DataAccess;

namespace MelmeTro.QbOps
{
	public class UpdateEmployee : EmployeeBase, RSBOperation
	{

		#region RSBOperation Members

		public void Exec(RSBContext ctx)
		{
			EEmployee empl = new EEmployee();
			// All exceptions, including the missing-id one, are wrapped in DataAccessException,
			// and the connection is closed in finally.
			try
			{
				OpenQBConnection(ctx, empl);
				// The id is checked only after the connection is open.
				if (!StringHelper.IsEmpty(ctx.GetInput("id")))
					empl.SetId(ctx.GetInput("id"));
				else
					throw new DataAccessException("Please enter the ID of the Employee you want to update.");
				GetData(ctx, empl);
				LogRequest(ctx, empl);
				empl.Update();
				UpdateCustomFields(ctx, empl);

				PushEmployee(ctx, empl);
			}
			catch (Exception e)
			{
				throw new DataAccessException(e);
			}
			finally
			{
				CloseQBConnection(ctx, empl);
			}
		}


		public string Info()
		{
			InfoBuilder sb = new InfoBuilder();
			sb.Append("<rsb:info            desc='Updates a Employee in QuickBooks.'>");
			sb.Append(NS);
			sb.Append(QBBasic);
			sb.Append("<input name=id       desc='The Employee ID. The employee must exist in QuickBooks Employee list.' required=true/>");
			sb.Append("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be an entity.' default='entity' values='entity,earnings'/>");
			sb.Append(GetInEmplInfo());
			sb.Append(InCustomField);

			sb.Append(OutEmplInfo);
			sb.Append("</rsb:info>");
			string ret = sb.ToString();
			return ret;
		}

		#endregion



		private static string UPDATEEMPLOYEE = "updateemployee";

		/// <summary>
		/// Returns job type 1, like the other update operations.
		/// </summary>
		protected internal override int GetJobType()
		{
			int jobType = 1;
			return jobType;
		}

	}



}
