/*
 * Updates one credit card charge. Exec opens a connection on a new ECCCharge and requires an id.
 * GetData copies the remaining inputs onto the object, then Exec logs, calls Update, applies
 * custom fields and hands the result to PushCCCharge. Info returns the descriptor of the accepted
 * inputs and outputs, and GetJobType reports the job type.
 */
using System;
using MelmeTro;
using nsoftware.InQB;
using DataAccess;
using System.Xml.XPath;

namespace MelmeTro.QbOps
{
	public class UpdateCCCharge : CCChargeBase, RSBOperation
	{

		#region RSBOperation Members

		public void Exec(RSBContext ctx)
		{
			ECCCharge cccharge = new ECCCharge();
			// Any failure, including the missing-id DataAccessException thrown below, is caught
			// and wrapped in a new DataAccessException. The finally block closes the connection
			// whether or not the update succeeded.
			try
			{
				OpenQBConnection(ctx, cccharge);
				string id = ctx.GetInput("id");
				// Both null and the empty string count as a missing id.
				if (id == null || id.Equals(""))
				{
					throw new DataAccessException("You must specify the id of the Bill to update.");
				}
				cccharge.SetId(id);
				GetData(ctx, cccharge);
				LogRequest(ctx, cccharge);
				cccharge.Update();
				UpdateCustomFields(ctx, cccharge);

				PushCCCharge(ctx, cccharge);

			}
			catch (Exception e)
			{
				throw new DataAccessException(e);
			}
			finally
			{
				CloseQBConnection(ctx, cccharge);
			}
		}


		public string Info()
		{
			InfoBuilder sb = new InfoBuilder();
			sb.Append("<rsb:info                   desc='Updates a Credit card charge in QuickBooks.'>");
			sb.Append(NS);
			sb.Append(QBBasic);
			sb.Append("<input name=id              desc='The CCCharge ID. The CCCharge must exist in QuickBooks.' required=true/>");
			sb.Append("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,expenseitem'/>");
			sb.Append("<input name=deleteabsentlines     desc='A comma separated list of line item or other 1-n collections that individual line items should be deleted from if they are absent in the update. Valid entries include: CreditCardChargeLineItems, CreditCardChargeExpenseItems.' />");

			sb.Append(GetInCCChargeInfo());
			sb.Append(CCChargeBase.OutCCChargeInfo);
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
