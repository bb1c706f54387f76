/*
 * The base of the check operations: the check's inputs and outputs, copying the inputs onto an
 * ECheck (header fields, then one expense line per expenseaccount value and one item line per
 * itemname value) and pushing a check back as one transaction item, or one item per item line or
 * expense line as the outputitem input asks. Credit card charges have the same fields; the other
 * transactions and the lists push their records the same way and take item lines from the same inputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using nsoftware.InQB;

namespace MelmeTro
{
    public abstract class CheckBase : QBBase
    {
        public static String OutCheckInfo = "<output name='id' desc='The check ID.'/><output name='editsequence' desc='The edit sequence QuickBooks assigned.'/>"
            + "<output name='accountname' desc='The bank account the check is drawn on.'/><output name='payeename' desc='The payee.'/>"
            + "<output name='refnumber' desc='The check number.'/><output name='date' desc='The transaction date.'/>"
            + "<output name='memo' desc='The memo.'/><output name='amount' desc='The total of the check.'/><output name='customfield:*' desc='The custom fields.'/>";
        public static String OutExpenseLineInfo = "<output name='expenseaccount' desc='An expense line account.'/><output name='expenseamount' desc='An expense line amount.'/><output name='expensememo' desc='An expense line memo.'/>";
        public static String OutItemLineInfo = "<output name='itemname' desc='An item line item.'/><output name='itemdescription' desc='An item line description.'/>"
            + "<output name='itemquantity' desc='An item line quantity.'/><output name='itemamount' desc='An item line amount.'/>";

        private static readonly String[,] HeaderFields = {
            { "accountname", "AccountRef/FullName" }, { "payeename", "PayeeEntityRef/FullName" }, { "refnumber", "RefNumber" },
            { "date", "TxnDate" }, { "memo", "Memo" } };
        private static readonly String[,] ExpenseFields = { { "expenseaccount", "AccountRef/FullName" }, { "expenseamount", "Amount" }, { "expensememo", "Memo" } };
        protected static readonly String[,] ItemFields = { { "itemname", "ItemRef/FullName" }, { "itemdescription", "Desc" }, { "itemquantity", "Quantity" }, { "itemamount", "Amount" } };

        protected String GetInCheckInfo()
        {
            return "<input name='accountname' desc='The bank account the check is drawn on.'/><input name='payeename' desc='The payee.'/>"
                + "<input name='refnumber' desc='The check number.'/><input name='date' desc='The transaction date (ex: 2011-01-01).'/><input name='memo' desc='A memo.'/>";
        }

        protected String GetInExpenseLineInfo()
        {
            return "<input name='expenseaccount' desc='The account of an expense line; repeat the expense inputs for more lines.'/>"
                + "<input name='expenseamount' desc='The amount of an expense line.'/><input name='expensememo' desc='The memo of an expense line.'/>";
        }

        protected String GetInItemLineInfo()
        {
            return "<input name='itemname' desc='The item of an item line; repeat the item inputs for more lines.'/><input name='itemdescription' desc='The description of an item line.'/>"
                + "<input name='itemquantity' desc='The quantity of an item line.'/><input name='itemamount' desc='The amount of an item line.'/>";
        }

        protected void GetData(RSBContext ctx, ECheck check) { GetTxnData(ctx, check); }

        /// <summary>Copies the header and line inputs onto a check or a charge, which share them.</summary>
        protected void GetTxnData(RSBContext ctx, EQBObject check)
        {
            for (int i = 0; i < HeaderFields.GetLength(0); i++)
                check.Set(HeaderFields[i, 1], i == 3 ? NormalizeDate(ctx.GetInput("date")) : ctx.GetInput(HeaderFields[i, 0]));
            AddLines(ctx, check, "ExpenseLine", ExpenseFields);
            AddLines(ctx, check, "ItemLine", ItemFields);
        }

        /// <summary>The inputs and outputs of a sales transaction (invoice, estimate, credit memo) beside its customer.</summary>
        protected static String GetInSalesInfo()
        {
            return "<input name='refnumber' desc='The reference number.'/><input name='date' desc='The transaction date (ex: 2011-01-01).'/><input name='memo' desc='A memo.'/>"
                + "<input name='billing_*' desc='A part of the billing address: addr1, addr2, city, state, postalcode or country.'/>"
                + "<input name='shipping_*' desc='A part of the shipping address: addr1, addr2, city, state, postalcode or country.'/>";
        }

        public static String OutSalesInfo = "<output name='id' desc='The transaction ID.'/><output name='editsequence' desc='The edit sequence QuickBooks assigned.'/>"
            + "<output name='customername' desc='The customer.'/><output name='refnumber' desc='The reference number.'/><output name='date' desc='The transaction date.'/>"
            + "<output name='memo' desc='The memo.'/><output name='amount' desc='The total.'/><output name='billing_*' desc='The billing address.'/>"
            + "<output name='shipping_*' desc='The shipping address.'/><output name='linkedtxnid' desc='A linked transaction.'/><output name='customfield:*' desc='The custom fields.'/>";

        private static readonly String[,] SalesFields = Table(new[] { "customername", "CustomerRef/FullName", "refnumber", "RefNumber", "date", "TxnDate", "memo", "Memo" }
            .Concat(AddressFields("billing", "BillAddress")).Concat(AddressFields("shipping", "ShipAddress")).ToArray());

        /// <summary>Copies a transaction's reference number, date and memo inputs.</summary>
        protected void GetOtherData(RSBContext ctx, EQBObject txn)
        {
            txn.Set("RefNumber", ctx.GetInput("refnumber"));
            txn.Set("TxnDate", NormalizeDate(ctx.GetInput("date")));
            txn.Set("Memo", ctx.GetInput("memo"));
        }

        /// <summary>Pushes a sales transaction with its lines of a kind (e.g. "InvoiceLine") and its linked transactions.</summary>
        protected void PushSales(RSBContext ctx, EQBObject txn, String title, String lineKind)
        {
            PushRecord(ctx, txn, title, null, SalesFields, new Lines("lineitem", lineKind, ItemFields),
                new Lines("linkedtxn", "LinkedTxn", Table("linkedtxnid", "TxnID", "linkedtxntype", "TxnType", "linkedtxnamount", "Amount")));
        }

        protected void PushCheck(RSBContext ctx, ECheck check) { PushTxn(ctx, check, "Check", null); }

        /// <summary>Pushes a check or a charge; a next-page token, when given, goes out as rows@next.</summary>
        protected void PushTxn(RSBContext ctx, EQBObject check, String title, String next)
        {
            PushRecord(ctx, check, title, next, HeaderFields, new Lines("expenseitem", "ExpenseLine", ExpenseFields), new Lines("lineitem", "ItemLine", ItemFields));
        }
    }
}
