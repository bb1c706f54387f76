/*
 * Updates one invoice. Exec opens a connection on a new EInvoice and calls UpdateInv, which opens
 * a second connection on an ECustomer and sets the invoice id. UpdateInv may move the invoice to
 * another customer and takes its base addresses from that customer or from the invoice. It then
 * applies the template and merged addresses, reads header and line data, logs, calls Update,
 * applies custom fields and calls PushInvoice.
 */
using System;
using MelmeTro;
using nsoftware.InQB;
using DataAccess;

namespace MelmeTro.QbOps
{
	public class UpdateInvoice : InvoiceBase, RSBOperation
	{

		#region RSBOperation Members

		public void Exec(RSBContext ctx)
		{
			EInvoice invoice = new EInvoice();
			try
			{
				OpenQBConnection(ctx, invoice);

				UpdateInv(ctx, invoice);

			}
			catch (Exception e)
			{
				// An exception whose message contains the IsTaxIncluded not-supported text is
				// swallowed, so Exec returns normally. The steps after the call that threw, which
				// may include Update or PushInvoice, do not run.
				if (!e.Message.Contains("The field \"IsTaxIncluded\" is not supported by this implementation."))
					throw new DataAccessException(e);
			}
			finally
			{
				CloseQBConnection(ctx, invoice);
			}
		}


		public string Info()
		{
			InfoBuilder sb = new InfoBuilder();
			sb.Append("<rsb:info               desc='Updates an Invoice in QuickBooks.'>");
			sb.Append(NS);
			sb.Append(QBBasic);
			sb.Append("<input name=id          desc='The invoice ID. The invoice must exist in QuickBooks.' required=true/>");
			sb.Append("<input name=customername  desc='New customer name this invoice is to be recorded under. Customer must exist in QuickBooks (in Customer list).'/>");
			sb.Append("<input name=customerid  desc='New customer id this invoice is to be recorded under. Customer must exist in QuickBooks (in Customer list).'/>");
			sb.Append("<input name=deleteabsentlines     desc='A comma separated list of line item or other 1-n collections that individual line items should be deleted from if they are absent in the update. Valid entries include: InvoiceLineItems.' />");
			sb.Append("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,linkedtxn'/>");
			sb.Append(GetInItemLineInfo());
			sb.Append(InCustomField);
			sb.Append(InvoiceBase.OutInvoiceInfo);
			sb.Append("</rsb:info>");

			string ret = sb.ToString();

			return ret;
		}

		#endregion


		private static string UPDATEINVOICE = "updateinvoice";

		/// <summary>
		/// Requires invoice to already have an open connection. The customer connection this method
		/// opens is closed in its own finally, before Exec closes the invoice connection.
		/// </summary>
		private void UpdateInv(RSBContext ctx, EInvoice invoice)
		{
			ECustomer cust = new ECustomer();
			try{
			OpenQBConnection(ctx, cust);

			string billing;
			string shipping;

			// Setting the ID, Customer and Invoice Info
			if (!StringHelper.IsEmpty(ctx.GetInput("id")))
				invoice.SetId(ctx.GetInput("id"));
			else
				throw new DataAccessException("Please enter the ID of the Invoice you want to update.");

			// customerid is used only when customername is empty, so when both are given
			// customerid is ignored. Either one makes that customer's stored addresses the base
			// for the merge below.
			if (!StringHelper.IsEmpty(ctx.GetInput("customername")) || !StringHelper.IsEmpty(ctx.GetInput("customerid")))
			{
				if (!StringHelper.IsEmpty(ctx.GetInput("customername")))
				{
					cust.SetName(ctx.GetInput("customername"));
					invoice.SetCustomerName(ctx.GetInput("customername"));
				}
				else
				{
					cust.SetId(ctx.GetInput("customerid"));
					invoice.SetCustomerId(ctx.GetInput("customerid"));

				}
				billing = cust.GetBillAddress();
				shipping = cust.GetShipAddress();
			}
			else
			{
				billing = invoice.GetBillAddress();
				shipping = invoice.GetShipAddress();
			}
			// The template is changed only when the input is non-empty.
			if (!StringHelper.IsEmpty(ctx.GetInput("template")))
			{
				invoice.SetTemplateName(ctx.GetInput("template"));
			}

			invoice.SetBillAddress(InputAddress(ctx, "billing", billing));
			invoice.SetShipAddress(InputAddress(ctx, "shipping", shipping));


			// Next, we get the general invoice data
			GetOtherData(ctx, invoice);

			// Then, we get line item data
			GetItemData(ctx, invoice);


			// Then we finally log the request (if logfile is set) and push the Invoice to QB
			LogRequest(ctx, invoice);
			invoice.Update();
			UpdateCustomFields(ctx, invoice);
			PushInvoice(ctx, invoice);
			}finally
			{
				CloseQBConnection(ctx, cust);
			}
		}

		/// <summary>
		/// Returns job type 1.
		/// </summary>
		protected internal override int GetJobType()
		{
			int jobType = 1;
			return jobType;
		}

	}
}
