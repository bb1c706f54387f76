/*
 * The base of the bill payment operations: the outputs of a bill payment (paid by check or by
 * credit card) and pushing one back, as one transaction item or one item per bill it applies to
 * as the outputitem input asks.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using nsoftware.InQB;

namespace MelmeTro
{
    /// <summary>
    /// Turns one bill payment into output items. Its scalar fields are copied on every item, and
    /// its applied-to lines are spread as the outputitem input asks.
    /// </summary>
    public abstract class BillPaymentBase : QBBase
    {
        public static String OutBillPaymentInfo = "<output name='id' desc='The bill payment ID.'/><output name='editsequence' desc='The edit sequence QuickBooks assigned.'/>"
            + "<output name='payeename' desc='The payee.'/><output name='accountspayable' desc='The Accounts Payable account.'/>"
            + "<output name='paymentaccount' desc='The bank or credit card account paid from.'/><output name='referencenumber' desc='The reference number.'/>"
            + "<output name='date' desc='The transaction date.'/><output name='memo' desc='The memo.'/><output name='amount' desc='The amount paid.'/>"
            + "<output name='appliedtoid' desc='A bill the payment applies to.'/><output name='appliedtoamount' desc='The amount applied to that bill.'/>";

        /// <summary>
        /// Output names paired with the path each value is read from on the payment.
        /// </summary>
        private static readonly String[,] Fields = {
            { "payeename", "PayeeEntityRef/FullName" }, { "accountspayable", "APAccountRef/FullName" }, { "referencenumber", "RefNumber" },
            { "date", "TxnDate" }, { "memo", "Memo" }, { "amount", "Amount" } };
        private static readonly String[,] AppliedToFields = { { "appliedtoid", "TxnID" }, { "appliedtoamount", "PaymentAmount" } };

        /// <summary>Pushes a bill payment; a next-page token, when given, goes out as rows@next.</summary>
        protected void PushBillPayment(RSBContext ctx, EBillPayment payment, String title, String next)
        {
            // In "applyto" mode each applied-to line becomes its own item that repeats the
            // payment's fields. A payment with no applied-to lines then pushes no item.
            if ("applyto".Equals(ctx.GetInput("outputitem")))
            {
                foreach (XElement applied in payment.GetLines("AppliedToTxn")) Push(ctx, payment, title, next, new List<XElement> { applied });
                return;
            }
            // Otherwise one item is pushed, and it carries the attributes of every applied-to
            // line.
            Push(ctx, payment, title, next, payment.GetLines("AppliedToTxn"));
        }

        private void Push(RSBContext ctx, EBillPayment payment, String title, String next, List<XElement> applied)
        {
            ctx.SetOutput("id", payment.GetId());
            ctx.SetOutput("editsequence", payment.Get("EditSequence"));
            for (int i = 0; i < Fields.GetLength(0); i++) ctx.SetOutput(Fields[i, 0], payment.Get(Fields[i, 1]));
            // The bank account and credit card account names are joined into one output, because a
            // payment is made from one kind of account or the other.
            ctx.SetOutput("paymentaccount", payment.Get("BankAccountRef/FullName") + payment.Get("CreditCardAccountRef/FullName"));
            foreach (XElement line in applied)
                for (int i = 0; i < AppliedToFields.GetLength(0); i++)
                    ctx.GetOutputItem().AddAttr(AppliedToFields[i, 0], (string)line.Element(AppliedToFields[i, 1]) ?? "");
            // The next-page token is set before the push so that it goes out with this item; in
            // "applyto" mode every item carries it.
            if (next != null) ctx.SetOutput("rows@next", next);
            ctx.PushItem(title, null);
        }
    }
}
