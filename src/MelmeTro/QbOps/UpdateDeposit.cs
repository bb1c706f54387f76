/*
 * Updates one deposit in the same sequence as the check update, but passes 7.0 with the
 * qbxmlversion input to EnsureQbXmlVer before opening a connection on a new EDeposit. It requires
 * an id, copies inputs with GetData, logs, calls Update, applies custom fields and calls
 * PushDeposit. Info adds item line inputs and outputs to the deposit ones.
 */
using System;

using DataAccess;

using MelmeTro;
using nsoftware.InQB;

namespace MelmeTro.QbOps
{
	public class UpdateDeposit : DepositBase, RSBOperation
	{

		#region RSBOperation Members

		public void Exec(RSBContext ctx)
		{
			nsoftware.InQB.EDeposit deposit = new nsoftware.InQB.EDeposit();
			// There is no catch, so exceptions propagate unwrapped. The finally block still runs
			// even when the version check or the id check throws.
			try
			{
				string qbxmlversion = ctx.GetInput("qbxmlversion");
				// The 7.0 here is the same default that Info gives for qbxmlversion.
				EnsureQbXmlVer(qbxmlversion, 7.0);
				OpenQBConnection(ctx, deposit);
				string id = ctx.GetInput("id");

				if (id == null || id.Equals(""))
				{
					throw new DataAccessException("You must specify the id of the Deposit to update.");
				}
				deposit.SetId(id);
				GetData(ctx, deposit);
				LogRequest(ctx, deposit);
				deposit.Update();
				UpdateCustomFields(ctx, deposit);
				PushDeposit(ctx, deposit);

			}
			finally
			{
				CloseQBConnection(ctx, deposit);
			}
		}


		public string Info()
		{
			InfoBuilder sb = new InfoBuilder();
			sb.Append("<rsb:info                   desc='Updates a Deposit in QuickBooks.'>");
			sb.Append(NS);
			sb.Append(CONN + InLogFile);

			sb.Append("<input name=qbxmlversion    desc='The version of QBXML used.  It is recommended that you set the QBXMLVersion property to correspond to the version of QuickBooks you are interacting with. The default value is 7.0.'  def='7.0' />");
			sb.Append("<input name=id              desc='The Deposit ID. The Deposit must exist in QuickBooks.' required=true/>");
			// deleteabsentlines accepts only DepositLineItems here, and outputitem accepts
			// transaction or lineitem.
			sb.Append("<input name=deleteabsentlines     desc='A comma separated list of line item or other 1-n collections that individual line items should be deleted from if they are absent in the update. Valid entries include: DepositLineItems.' />");
			sb.Append("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem'/>");

			sb.Append(GetInDepositInfo());
			sb.Append(GetInItemLineInfo());
			sb.Append(InCustomField);
			sb.Append(OutDepositInfo);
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
