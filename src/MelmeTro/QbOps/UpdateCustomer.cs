/*
 * Updates one customer by one of two routes, chosen by the editsequence input. Without it,
 * UpdateCust sets the id on the ECustomer, reads the current bill and ship addresses, copies
 * inputs with GetData and GetShipToAddr, merges address inputs over the addresses it read using
 * InputAddress, logs and calls Update. With it, a separate EQBObject builds a raw List/Customer
 * request from individual inputs, processes it and loads the response XML into the ECustomer. Both
 * routes then apply custom fields and call PushCustomer, while Exec only opens and closes the
 * connection on the ECustomer around this.
 */
using System;
using System.Security;
using MelmeTro;
using nsoftware.InQB;
using DataAccess;

namespace MelmeTro.QbOps
{
	public class UpdateCustomer : CustomerBase, RSBOperation
	{

		#region RSBOperation Members

		public void Exec(RSBContext ctx)
		{
			ECustomer cust = new ECustomer();
			// Exceptions from UpdateCust arrive already wrapped in DataAccessException and are
			// wrapped once more here.
			try
			{
				OpenQBConnection(ctx, cust);

				UpdateCust(ctx, cust);

			}
			catch (Exception e)
			{
				throw new DataAccessException(e);
			}
			finally
			{
				CloseQBConnection(ctx, cust);
			}
		}


		public string Info()
		{
			InfoBuilder sb = new InfoBuilder();
			sb.Append("<rsb:info                   desc='Updates a Customer in QuickBooks.'>");
			sb.Append(NS);
			sb.Append(QBBasic);
			sb.Append("<input name=id              desc='The customer ID. The customer must exist in QuickBooks Customer list.' required=true/>");
			sb.Append("<input name='includejobs'   desc='Whether or not to include jobs among the results.' values='FALSE,TRUE' />");
			sb.Append("<input name=editsequence    desc='Quickbooks assigned value used for versioning. If set, the request will only be accepted if the editsequence is current, preventing the op from overwriting data entered by another user since the editsequence was last obtained. If not set, changes entered here will overwrite any conflicting data.' required=false/>");
			sb.Append("<input name=name            desc='The name of the customer.' />");
			sb.Append("<input name=deleteabsentlines     desc='A comma separated list of line item or other 1-n collections that individual line items should be deleted from if they are absent in the update. Valid entries include: CustomerShippingAddresses.' />");
			sb.Append("<input name='outputitem'    desc='The type of item to output. Unless otherwise specified, each output item will be an entity.' default='entity' values='entity,shipto'/>");

			sb.Append(InCustInfo());
			sb.Append(InCustomField);
			sb.Append(OutCustInfo);

			sb.Append("</rsb:info>");
			string ret = sb.ToString();
			return ret;
		}

		#endregion


		/// <summary>
		/// The session object gets its own connection only on the editsequence route, but the
		/// finally block closes it on both routes. The ECustomer connection belongs to Exec.
		/// </summary>
		private void UpdateCust(RSBContext ctx, ECustomer cust)
		{
			EQBObject session = new EQBObject();
			try{
			string custId = ctx.GetInput("id");
			string editSequence = ctx.GetInput("editsequence");
			// The id is required on both routes.
			if (StringHelper.IsEmpty(custId))
				throw new DataAccessException("Please enter the ID of the Customer you want to update.");
			// An empty editsequence selects the component route. A non-empty one selects the raw
			// request, which sends the value as EditSequence alongside ListID.
			if (StringHelper.IsEmpty(editSequence))
			{
				cust.SetId(ctx.GetInput("id"));
				// The addresses are read before GetData, so InputAddress receives as its third
				// argument the values that were present before any input was applied.
				string billingaddr = cust.GetBillAddress();
				string shippingAddress = cust.GetShipAddress();
				GetData(ctx, cust);
				GetShipToAddr(ctx, cust);
				// Runs after GetData and GetShipToAddr, so if those calls set the same address
				// fields, these merged values win.
				cust.SetBillAddress(InputAddress(ctx, "billing", billingaddr));
				cust.SetShipAddress(InputAddress(ctx, "shipping", shippingAddress));

				LogRequest(ctx, cust);
				cust.Update();
				UpdateCustomFields(ctx, cust);
			}
			else
			{
				session = new EQBObject();

				// Each input is read once. A field is added to the request only when its input is
				// not null, so an empty string is still added.
				string accountNumber = ctx.GetInput("accountnumber");
				string company = ctx.GetInput("company");
				string phone = ctx.GetInput("phone");
				string alternatePhone = ctx.GetInput("alternatephone");
				string fax = ctx.GetInput("fax");
				string email = ctx.GetInput("email");
				string contact = ctx.GetInput("contact");
				string altcontact = ctx.GetInput("altcontact");
				string jobstatus = ctx.GetInput("job_status");
				string jobstart = ctx.GetInput("job_startdate");
				string jobpjenddate = ctx.GetInput("job_projectedenddate");
				string jobenddate = ctx.GetInput("job_enddate");
				string jobdesc = ctx.GetInput("job_desc");
				string notes = ctx.GetInput("notes");
				string limit = ctx.GetInput("creditlimit");
				string type = ctx.GetInput("customertype");
				string active = ctx.GetInput("isactive");
				string resale = ctx.GetInput("resalenumber");
				string rep = ctx.GetInput("salesrep");
				string taxcode = ctx.GetInput("taxcode");
				string taxobj = ctx.GetInput("taxitemname");
				string terms = ctx.GetInput("terms");
				string creditaddress = ctx.GetInput("creditcard_address");
				string creditexpmonth = ctx.GetInput("creditcard_expmonth");
				string creditexpyear = ctx.GetInput("creditcard_expyear");
				string creditcardname = ctx.GetInput("creditcard_nameoncard");
				string creditcardnum = ctx.GetInput("creditcard_number");
				string creditpostalcode = ctx.GetInput("creditcard_postalcode");

				//set input fields
				OpenQBConnection(ctx, session);
				// Request type List with operation Customer, plus ListID and EditSequence,
				// identify the record and its version.
				session.SetRequestType("List");
				session.SetOperation("Customer");

				session.AddField("ListID", custId);
				session.AddField("EditSequence", editSequence);
				if (active != null)
				{
					// IsActive is lower-cased, so TRUE is sent as true.
					session.AddField("IsActive", active.ToLower());
				}
				if (company != null)
				{
					session.AddField("CompanyName", SecurityElement.Escape(company));
				}
				// With an empty base, these strings hold only what the address inputs supply, and
				// each address field is added only when its result is non-empty.
				String billaddr = InputAddress(ctx, "billing", "");
				String shipaddr = InputAddress(ctx, "shipping", "");

				if (!StringHelper.IsEmpty(billaddr))
				{
					session.AddField("BillAddress", billaddr);
				}

				if (!StringHelper.IsEmpty(shipaddr))
				{
					session.AddField("ShipAddress", shipaddr);
				}

				if (phone != null)
				{
					session.AddField("Phone", SecurityElement.Escape(phone));
				}
				if (alternatePhone != null)
				{
					session.AddField("AltPhone", SecurityElement.Escape(alternatePhone));
				}
				if (fax != null)
				{
					session.AddField("Fax", SecurityElement.Escape(fax));
				}
				if (email != null)
				{
					session.AddField("Email", SecurityElement.Escape(email));
				}
				if (contact != null)
				{
					session.AddField("Contact", SecurityElement.Escape(contact));
				}
				if (altcontact != null)
				{
					session.AddField("AltContact", SecurityElement.Escape(altcontact));
				}
				if (type != null)
				{
					// Reference fields are sent as a nested FullName element.
					// SecurityElement.Escape turns characters such as < and & into entities, so a
					// sales rep input of A&B is sent as A&amp;B inside the element.
					session.AddField("CustomerTypeRef", "<FullName>" + SecurityElement.Escape(type) + "</FullName>");
				}
				if (terms != null)
				{
					session.AddField("TermsRef", "<FullName>" + SecurityElement.Escape(terms) + "</FullName>");
				}
				if (rep != null)
				{
					session.AddField("SalesRepRef", "<FullName>" + SecurityElement.Escape(rep) + "</FullName>");
				}
				if (taxcode != null)
				{
					session.AddField("SalesTaxCodeRef", "<FullName>" + SecurityElement.Escape(taxcode) + "</FullName>");
				}
				if (taxobj != null)
				{
					session.AddField("ItemSalesTaxRef", "<FullName>" + SecurityElement.Escape(taxobj) + "</FullName>");
				}
				if (resale != null)
				{
					session.AddField("ResaleNumber", SecurityElement.Escape(resale));
				}
				if (accountNumber != null)
				{
					session.AddField("AccountNumber", SecurityElement.Escape(accountNumber));
				}
				if (limit != null)
				{
					session.AddField("CreditLimit", SecurityElement.Escape(limit));
				}
				// Any one of the six card inputs triggers a single CreditCardInfo field, whose
				// child elements appear only for inputs that were given. For example, giving only
				// creditcard_number and creditcard_expyear yields those two elements, in that
				// order.
				if (creditaddress != null || creditexpmonth != null || creditexpyear != null || creditcardname != null || creditcardnum != null || creditpostalcode != null)
				{
					String ccinfo = "";
					if (creditcardnum != null)
					{
						ccinfo += "<CreditCardNumber>" + SecurityElement.Escape(creditcardnum) + "</CreditCardNumber>";
					}
					if (creditexpmonth != null)
					{
						ccinfo += "<ExpirationMonth>" + SecurityElement.Escape(creditexpmonth) + "</ExpirationMonth>";
					}
					if (creditexpyear != null)
					{
						ccinfo += "<ExpirationYear>" + SecurityElement.Escape(creditexpyear) + "</ExpirationYear>";
					}
					if (creditcardname != null)
					{
						ccinfo += "<NameOnCard>" + SecurityElement.Escape(creditcardname) + "</NameOnCard>";
					}
					if (creditaddress != null)
					{
						ccinfo += "<CreditCardAddress>" + SecurityElement.Escape(creditaddress) + "</CreditCardAddress>";
					}
					if (creditpostalcode != null)
					{
						ccinfo += "<CreditCardPostalCode>" + SecurityElement.Escape(creditpostalcode) + "</CreditCardPostalCode>";
					}
					session.AddField("CreditCardInfo", ccinfo);
				}
				if (jobstatus != null)
				{
					session.AddField("JobStatus", SecurityElement.Escape(jobstatus));
				}
				if (jobstart != null)
				{
					// The three job dates pass through NormalizeDate before being added, while job
					// status and description are sent as given.
					session.AddField("JobStartDate", NormalizeDate(jobstart));
				}
				if (jobpjenddate != null)
				{
					session.AddField("JobProjectedEndDate", NormalizeDate(jobpjenddate));
				}
				if (jobenddate != null)
				{
					session.AddField("JobEndDate", NormalizeDate(jobenddate));
				}
				if (jobdesc != null)
				{
					session.AddField("JobDesc", SecurityElement.Escape(jobdesc));
				}
				if (notes != null)
				{
					session.AddField("Notes", SecurityElement.Escape(notes));
				}

				// The log records the ECustomer, not the session that carries this request.
				LogRequest(ctx, cust);
				session.Process();
				// Copies the response XML into cust, so the shared steps below work on the same
				// object on both routes.
				cust.SetQbXML(session.GetResponse());
			}

			// Shared by both routes and run after the record has been written.
			UpdateCustomFields(ctx, cust);
			PushCustomer(ctx, cust);

			}catch (Exception e)
			{
				throw new DataAccessException(e);
			}
			finally
			{
				CloseQBConnection(ctx, session);
			}
		}



		protected internal override int GetJobType()
		{
			int jobType = 1;
			return jobType;
		}

	}
}
