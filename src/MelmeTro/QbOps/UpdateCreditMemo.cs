/*
 * Updates one credit memo. Exec opens a connection on a new ECreditMemo and delegates to
 * ProcessUpdate. ProcessUpdate sets the id, reads header data with GetOtherData and line data with
 * GetItemData, logs, calls Update, applies custom fields and calls PushCreditMemo. Any exception
 * from either step is wrapped in DataAccessException, and the connection is closed in finally.
 */
using System;
using nsoftware.InQB;
using MelmeTro;
using DataAccess;

namespace MelmeTro.QbOps
{
	public class UpdateCreditMemo : CreditMemoBase, RSBOperation
	{

		#region RSBOperation Members

		public void Exec(RSBContext ctx)
		{
			ECreditMemo creditmemo = new ECreditMemo();
			try
			{
				OpenQBConnection(ctx, creditmemo);

				// The connection is already open when ProcessUpdate runs; ProcessUpdate neither
				// opens nor closes it.
				ProcessUpdate(ctx, creditmemo);

			}
			catch (Exception e)
			{
				throw new DataAccessException(e);
			}
			finally
			{
				CloseQBConnection(ctx, creditmemo);
			}
		}


		public string Info()
		{
			InfoBuilder sb = new InfoBuilder();
			sb.Append("<rsb:info                 desc='Updates a Credit Memo from QuickBooks. Not supported when using QuickBooks Online Edition.'>");
			sb.Append(NS);
			sb.Append(QBBasic);
			sb.Append("<input name=id            desc='The credit memo ID. The credit memo must exist in QuickBooks.' required=true/>");
			sb.Append("<input name=customername  desc='New customer name this Credit Memo is to be recorded under.'/>");
			sb.Append("<input name=customerid    desc='New customer id this Credit Memo is to be recorded under.'/>");
			sb.Append("<input name=deleteabsentlines     desc='A comma separated list of line item or other 1-n collections that individual line items should be deleted from if they are absent in the update. Valid entries include: CreditMemoLineItems.' />");
			// outputitem accepts transaction, lineitem or linkedtxn, and defaults to transaction.
			sb.Append("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,linkedtxn'/>");

			sb.Append(GetInCreditMemoInfo());
			sb.Append(InCustomField);
			sb.Append(OutCreditMemoInfo);
			sb.Append("</rsb:info>");

			string ret = sb.ToString();
			return ret;
		}

		#endregion



		private static string UPDATECREDITMEMO = "updatecreditmemo";

		/// <summary>
		/// Expects creditmemo to already have an open connection. A missing id throws before any
		/// other input is read, and Exec wraps that exception once more.
		/// </summary>
		internal void ProcessUpdate(RSBContext ctx, ECreditMemo creditmemo)
		{
			// Setting the ID
			if (!StringHelper.IsEmpty(ctx.GetInput("id")))
				creditmemo.SetId(ctx.GetInput("id"));
			else
				throw new DataAccessException("Please enter the ID of the Credit Memo you want to update.");

			// Next, we get the general credit memo data
			GetOtherData(ctx, creditmemo);

			// Then, we get line item data
			GetItemData(ctx, creditmemo);


			// Then we finally log the request (if logfile is set) and push the Credit Memo to QB
			LogRequest(ctx, creditmemo);
			creditmemo.Update();
			UpdateCustomFields(ctx, creditmemo);

			PushCreditMemo(ctx, creditmemo);
		}


		/// <summary>
		/// Returns job type 1, as every other operation in these files does.
		/// </summary>
		protected internal override int GetJobType()
		{
			int jobType = 1;
			return jobType;
		}

	}
}
