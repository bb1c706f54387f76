/*
 * The base of the customer operations: a customer's inputs and outputs, copying them onto an
 * ECustomer (its addresses are merged by the operations through InputAddress, its ship-to address
 * by GetShipToAddr) and pushing it back.
 */
using System;
using System.Linq;
using nsoftware.InQB;

namespace MelmeTro
{
    /// <summary>
    /// Customer operations read their inputs through GetData and GetShipToAddr and push the result
    /// through PushCustomer; unlike the transaction bases, this class defines no kinds of lines, so
    /// a customer goes out as one record.
    /// </summary>
    public abstract class CustomerBase : QBBase
    {
        /// <summary>
        /// Each name here is one that PushCustomer can set: id and editsequence come from
        /// PushRecord, customfield:* from PushCustomFields, and the rest from the rows of
        /// CustomerOutputs.
        /// </summary>
        public static String OutCustInfo = "<output name='id' desc='The customer ID.'/><output name='editsequence' desc='The edit sequence QuickBooks assigned.'/>"
            + "<output name='name' desc='The customer name.'/><output name='company' desc='The company name.'/><output name='phone' desc='The phone number.'/>"
            + "<output name='alternatephone' desc='The alternate phone number.'/><output name='fax' desc='The fax number.'/><output name='email' desc='The email address.'/>"
            + "<output name='contact' desc='The contact.'/><output name='altcontact' desc='The alternate contact.'/><output name='notes' desc='The notes.'/>"
            + "<output name='creditlimit' desc='The credit limit.'/><output name='accountnumber' desc='The account number.'/><output name='isactive' desc='Whether the customer is active.'/>"
            + "<output name='customertype' desc='The customer type.'/><output name='terms' desc='The terms.'/><output name='salesrep' desc='The sales rep.'/>"
            + "<output name='resalenumber' desc='The resale number.'/><output name='taxcode' desc='The sales tax code.'/><output name='taxitemname' desc='The sales tax item.'/>"
            + "<output name='job_status' desc='The job status.'/><output name='job_desc' desc='The job description.'/>"
            + "<output name='balance' desc='The balance.'/><output name='billing_*' desc='The billing address.'/><output name='shipping_*' desc='The shipping address.'/>"
            + "<output name='shipto_*' desc='The ship-to address.'/><output name='customfield:*' desc='The custom fields.'/>";

        /// <summary>
        /// This is a flat list of input name and field path pairs, read two at a time, and both
        /// CustomerFields and CustomerOutputs are built from it, so a pair added here is copied
        /// from the inputs and also pushed back. The count must stay even: with 41 entries, Table
        /// makes 20 rows, and entry 40 would land in a row that does not exist.
        /// </summary>
        private static readonly String[] CustomerPairs = { "name", "Name", "company", "CompanyName", "phone", "Phone", "alternatephone", "AltPhone", "fax", "Fax",
            "email", "Email", "contact", "Contact", "altcontact", "AltContact", "notes", "Notes", "creditlimit", "CreditLimit", "accountnumber", "AccountNumber",
            "resalenumber", "ResaleNumber", "isactive", "IsActive", "customertype", "CustomerTypeRef/FullName", "terms", "TermsRef/FullName",
            "salesrep", "SalesRepRef/FullName", "taxcode", "SalesTaxCodeRef/FullName", "taxitemname", "ItemSalesTaxRef/FullName", "job_status", "JobStatus", "job_desc", "JobDesc" };

        /// <summary>
        /// Table gives one row per pair, with the input name in column 0 and the field path in
        /// column 1. For example, row 0 is name and Name, and row 13 is customertype and
        /// CustomerTypeRef/FullName.
        /// </summary>
        private static readonly String[,] CustomerFields = Table(CustomerPairs);

        /// <summary>
        /// This table has seven rows: shipto_name, then the six address parts from AddressFields.
        /// For example, shipto_city maps to ShipToAddress/City. Only GetShipToAddr reads it, so
        /// GetData leaves the ship-to address alone.
        /// </summary>
        private static readonly String[,] ShipToFields = Table(new[] { "shipto_name", "ShipToAddress/Name" }.Concat(AddressFields("shipto", "ShipToAddress")).ToArray());

        /// <summary>
        /// These are the outputs only: the shared pairs plus balance, the ship-to name and three
        /// address sets, 40 rows in all. Balance is pushed but never read from an input. The job
        /// dates and the credit card fields are read in but not pushed.
        /// </summary>
        private static readonly String[,] CustomerOutputs = Table(CustomerPairs.Concat(new[] { "balance", "Balance", "shipto_name", "ShipToAddress/Name" })
            .Concat(AddressFields("billing", "BillAddress")).Concat(AddressFields("shipping", "ShipAddress")).Concat(AddressFields("shipto", "ShipToAddress")).ToArray());

        /// <summary>
        /// This describes the inputs only. The job dates and the creditcard_* inputs are read by
        /// GetData outside CustomerFields, and the address inputs are read by the operations and
        /// GetShipToAddr.
        /// </summary>
        protected String InCustInfo()
        {
            return "<input name='company' desc='The company name.'/><input name='phone' desc='The phone number.'/><input name='alternatephone' desc='The alternate phone number.'/>"
                + "<input name='fax' desc='The fax number.'/><input name='email' desc='The email address.'/><input name='contact' desc='The contact.'/>"
                + "<input name='altcontact' desc='The alternate contact.'/><input name='notes' desc='Notes.'/><input name='creditlimit' desc='The credit limit.'/>"
                + "<input name='accountnumber' desc='The account number.'/><input name='resalenumber' desc='The resale number.'/><input name='isactive' desc='Whether the customer is active.' values='TRUE,FALSE'/>"
                + "<input name='customertype' desc='The customer type.'/><input name='terms' desc='The terms.'/><input name='salesrep' desc='The sales rep.'/>"
                + "<input name='taxcode' desc='The sales tax code.'/><input name='taxitemname' desc='The sales tax item.'/>"
                + "<input name='job_status' desc='The job status.'/><input name='job_startdate' desc='The job start date.'/><input name='job_projectedenddate' desc='The projected job end date.'/>"
                + "<input name='job_enddate' desc='The job end date.'/><input name='job_desc' desc='The job description.'/>"
                + "<input name='creditcard_number' desc='The credit card number.'/><input name='creditcard_expmonth' desc='The credit card expiration month.'/>"
                + "<input name='creditcard_expyear' desc='The credit card expiration year.'/><input name='creditcard_nameoncard' desc='The name on the credit card.'/>"
                + "<input name='creditcard_address' desc='The credit card address.'/><input name='creditcard_postalcode' desc='The credit card postal code.'/>"
                + "<input name='billing_*' desc='A part of the billing address: addr1, addr2, city, state, postalcode or country.'/>"
                + "<input name='shipping_*' desc='A part of the shipping address: addr1, addr2, city, state, postalcode or country.'/>"
                + "<input name='shipto_*' desc='A part of the ship-to address: name, addr1, addr2, city, state, postalcode or country.'/>";
        }

        /// <summary>
        /// GetData does not touch the billing and shipping addresses, because none of their fields
        /// are in CustomerFields.
        /// </summary>
        protected void GetData(RSBContext ctx, ECustomer cust)
        {
            // Values go through as given, and an input that is not supplied is passed to Set as
            // whatever GetInput returns for it.
            for (int i = 0; i < CustomerFields.GetLength(0); i++) cust.Set(CustomerFields[i, 1], ctx.GetInput(CustomerFields[i, 0]));
            // The job dates are kept out of CustomerPairs so they can pass through NormalizeDate,
            // which gives yyyy-MM-dd, or null when the input is empty.
            cust.Set("JobStartDate", NormalizeDate(ctx.GetInput("job_startdate")));
            cust.Set("JobProjectedEndDate", NormalizeDate(ctx.GetInput("job_projectedenddate")));
            cust.Set("JobEndDate", NormalizeDate(ctx.GetInput("job_enddate")));
            // The arrays card and cardInputs are paired by index. At i = 1, for example,
            // CreditCardInfo/ExpirationMonth is set from creditcard_expmonth.
            String[] card = { "CreditCardNumber", "ExpirationMonth", "ExpirationYear", "NameOnCard", "CreditCardAddress", "CreditCardPostalCode" };
            String[] cardInputs = { "number", "expmonth", "expyear", "nameoncard", "address", "postalcode" };
            // The loop runs to card.Length, so cardInputs must be at least as long, or indexing it
            // throws.
            for (int i = 0; i < card.Length; i++) cust.Set("CreditCardInfo/" + card[i], ctx.GetInput("creditcard_" + cardInputs[i]));
        }

        /// <summary>
        /// The seven ship-to inputs are copied raw onto their ShipToAddress fields. This happens
        /// only when an operation calls this method.
        /// </summary>
        protected void GetShipToAddr(RSBContext ctx, ECustomer cust)
        {
            for (int i = 0; i < ShipToFields.GetLength(0); i++) cust.Set(ShipToFields[i, 1], ctx.GetInput(ShipToFields[i, 0]));
        }

        /// <summary>
        /// With no Lines given, outputitem never selects a line kind, so exactly one item titled
        /// "Customer " plus the id is pushed. Because next is null, no rows@next output is added.
        /// </summary>
        protected void PushCustomer(RSBContext ctx, ECustomer cust) { PushRecord(ctx, cust, "Customer", null, CustomerOutputs); }
    }
}
