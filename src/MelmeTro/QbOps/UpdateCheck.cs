/*
 * Updates one check. Exec first passes the qbxmlversion input to EnsureQbXmlVer together with 6.0,
 * then opens a connection on a new ECheck and requires an id. It copies inputs with GetData, logs,
 * calls Update, applies custom fields and calls PushCheck. Info lists the connection and log file
 * inputs, the version input, and the check, custom field, expense line and item line inputs and
 * outputs.
 */
using System;
using MelmeTro;
using nsoftware.InQB;
using DataAccess;

namespace MelmeTro.QbOps
{
	public class UpdateCheck : CheckBase, RSBOperation
	{

		#region RSBOperation Members

		public void Exec(RSBContext ctx)
		{
			ECheck check = new ECheck();
			// There is no catch here, so exceptions reach the caller as thrown, not wrapped in
			// DataAccessException. The finally block still closes the connection.
			try
			{
				string qbxmlversion = ctx.GetInput("qbxmlversion");
				// The 6.0 passed here matches the default that Info shows for qbxmlversion.
				EnsureQbXmlVer(qbxmlversion, 6.0);
				OpenQBConnection(ctx, check);
				string id = ctx.GetInput("id");
				// Null and empty ids are both rejected.
				if (id == null || id.Equals(""))
				{
					throw new DataAccessException("You must specify the id of the Bill to update.");
				}
				check.SetId(id);
				GetData(ctx, check);
				LogRequest(ctx, check);
				check.Update();
				UpdateCustomFields(ctx, check);
				PushCheck(ctx, check);

			}
			finally
			{
				CloseQBConnection(ctx, check);
			}
		}


		public string Info()
		{
			InfoBuilder sb = new InfoBuilder();
			sb.Append("<rsb:info                    desc='Updates a Check in QuickBooks.'>");
			sb.Append(NS);
			sb.Append(CONN + InLogFile);
			sb.Append("<input name=qbxmlversion     desc='The version of QBXML used.  It is recommended that you set the QBXMLVersion property to correspond to the version of QuickBooks you are interacting with. The default value is 6.0.'  def='6.0' />");
			sb.Append("<input name=id               desc='The Check ID. The Check must exist in QuickBooks.' required=true/>");
			sb.Append("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,expenseitem'/>");
			sb.Append("<input name=deleteabsentlines     desc='A comma separated list of line item or other 1-n collections that individual line items should be deleted from if they are absent in the update. Valid entries include: CheckLineItems, CheckExpenseItems.' />");

			sb.Append(GetInCheckInfo());
			sb.Append(InCustomField);
			sb.Append(GetInExpenseLineInfo());
			sb.Append(GetInItemLineInfo());
			sb.Append(OutCheckInfo);
			sb.Append(OutExpenseLineInfo);
			sb.Append(OutItemLineInfo);
			sb.Append("</rsb:info>");
			string ret = sb.ToString();

			return ret;

		}

		#endregion


		protected internal override int GetJobType()
		{
			int jobType = 1;
			return jobType;
		}
	}



}
