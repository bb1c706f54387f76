/*
 * Updates one credit card credit in the same sequence as the charge update: open a connection on a
 * new ECCCredit, require an id, copy the other inputs with GetData, log, call Update, apply custom
 * fields, then call PushCCCredit. Info describes inputs and outputs; its deleteabsentlines input
 * names the two collections CreditCardCreditLineItems and CreditCardCreditExpenseItems.
 */
using System;
using MelmeTro;
using nsoftware.InQB;
using DataAccess;
using System.Xml.XPath;

namespace MelmeTro.QbOps
{
	public class UpdateCCCredit : CCCreditBase, RSBOperation
	{

		#region RSBOperation Members

		public void Exec(RSBContext ctx)
		{
			ECCCredit cccredit = new ECCCredit();
			// Every exception raised while opening, validating or updating is rethrown wrapped in
			// DataAccessException, and the connection is closed in finally either way.
			try
			{
				OpenQBConnection(ctx, cccredit);
				string id = ctx.GetInput("id");
				// A null or empty id ends the operation before any other input is read or anything
				// is sent.
				if (id == null || id.Equals(""))
				{
					throw new DataAccessException("You must specify the id of the Bill to update.");
				}
				cccredit.SetId(id);
				GetData(ctx, cccredit);
				LogRequest(ctx, cccredit);
				cccredit.Update();
				UpdateCustomFields(ctx, cccredit);

				PushCCCredit(ctx, cccredit);

			}
			catch (Exception e)
			{
				throw new DataAccessException(e);
			}
			finally
			{
				CloseQBConnection(ctx, cccredit);
			}
		}


		public string Info()
		{
			InfoBuilder sb = new InfoBuilder();
			sb.Append("<rsb:info                   desc='Updates a Credit card credit in QuickBooks.'>");
			sb.Append(NS);
			sb.Append(QBBasic);
			sb.Append("<input name=id              desc='The CCCredit ID. The CCCredit must exist in QuickBooks.' required=true/>");
			sb.Append("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,expenseitem'/>");
			sb.Append("<input name=deleteabsentlines     desc='A comma separated list of line item or other 1-n collections that individual line items should be deleted from if they are absent in the update. Valid entries include: CreditCardCreditLineItems, CreditCardCreditExpenseItems.' />");

			sb.Append(GetInCCCreditInfo());
			sb.Append(CCCreditBase.OutCCCreditInfo);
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
