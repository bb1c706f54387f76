/*
 * Updates one estimate using two connections. Exec opens one on a new EEstimate, and ProcessUpdate
 * opens a second on an ECustomer that is used only to read a customer's addresses. ProcessUpdate
 * sets the id, chooses base bill and ship addresses, merges address inputs over them, reads header
 * and line data, logs, calls Update, applies custom fields and calls PushEstimate. The customer
 * connection is closed inside ProcessUpdate, and the estimate connection is closed afterwards in
 * Exec.
 */
using System;
using DataAccess;
using MelmeTro;
using nsoftware.InQB;

namespace MelmeTro.QbOps
{
	public class UpdateEstimate : EstimateBase, RSBOperation
	{

		private static string UPDATEESTIMATE = "updateestimate";

		#region RSBOperation Members

		public void Exec(RSBContext ctx)
		{
			EEstimate estimate = new EEstimate();
			try
			{
				OpenQBConnection(ctx, estimate);
				ProcessUpdate(ctx, estimate);

			}
			catch (Exception e)
			{
				throw new DataAccessException(e);
			}
			finally
			{
				CloseQBConnection(ctx, estimate);
			}
		}


		public string Info()
		{
			InfoBuilder sb = new InfoBuilder();
			sb.Append("<rsb:info                 desc='Updates an Estimate in QuickBooks. Not supported when using QuickBooks Online Edition.'>");
			sb.Append(NS);
			sb.Append(QBBasic);
			sb.Append("<input name=id            desc='The estimate ID. The estimate must exist in QuickBooks.' required=true/>");
			sb.Append("<input name=customername  desc='New customer name this invoice is to be recorded under. Customer must exist in QuickBooks (in Customer list).'/>");
			sb.Append("<input name=customerid    desc='New customer id this invoice is to be recorded under. Customer must exist in QuickBooks (in Customer list).'/>");
			sb.Append("<input name=deleteabsentlines     desc='A comma separated list of line item or other 1-n collections that individual line items should be deleted from if they are absent in the update. Valid entries include: EstimateLineItems.' />");
			sb.Append("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,linkedtxn'/>");
			sb.Append(GetInEstimateInfo());
			sb.Append(InCustomField);
			sb.Append(EstimateBase.OutEstimateInfo);
			sb.Append("</rsb:info>");

			string ret = sb.ToString();
			return ret;
		}

		#endregion

		/// <summary>
		/// Expects estimate to already have an open connection. There is no catch here; Exec wraps
		/// whatever escapes in DataAccessException.
		/// </summary>
		internal void ProcessUpdate(RSBContext ctx, EEstimate estimate)
		{
			ECustomer cust = new ECustomer();
			try
			{
				OpenQBConnection(ctx, cust);

				String billaddr;
				String shipaddr;

				// Setting the ID and Customer Info
				if (!StringHelper.IsEmpty(ctx.GetInput("id")))
					estimate.SetId(ctx.GetInput("id"));
				else
					throw new DataAccessException("Please enter Estimate ID.");


				// Only customername switches the address source. When it is given, the estimate's
				// customer is set to it and that customer's stored bill and ship addresses become
				// the base; otherwise the estimate's own addresses are used.
				if (!StringHelper.IsEmpty(ctx.GetInput("customername")))
				{
					estimate.SetCustomerName(ctx.GetInput("customername"));
					cust.SetName(ctx.GetInput("customername"));
					billaddr = cust.GetBillAddress();
					shipaddr = cust.GetShipAddress();
				}
				else
				{
					billaddr = estimate.GetBillAddress();
					// The estimate's ship address is read and written through Config with the
					// ShippingAddress key, not through a dedicated property.
					shipaddr = estimate.Config("ShippingAddress");
				}
				String billing = InputAddress(ctx, "billing", billaddr);
				estimate.SetBillAddress(billing);

				String shipping = InputAddress(ctx, "shipping", shipaddr);
				// Config takes a key=value string, so the merged address is appended after
				// ShippingAddress=.
				estimate.Config("ShippingAddress=" + shipping);

				// Next, we get the general Estimate data
				GetOtherData(ctx, estimate);

				// Then, we get line item data
				GetItemData(ctx, estimate);


				// Then we finally log the request (if logfile is set) and push the Estimate to QB
				LogRequest(ctx, estimate);
				estimate.Update();
				UpdateCustomFields(ctx, estimate);

				PushEstimate(ctx, estimate);
			}
			finally
			{
				CloseQBConnection(ctx, cust);
			}
		}

		protected internal override int GetJobType()
		{
			int jobType = 1;
			return jobType;
		}

	}



}
