/*
 * The base of the deposit operations: a deposit's inputs and outputs, copying the account, date
 * and memo and one deposit line per itemname value, and pushing it back.
 */
using System;
using nsoftware.InQB;

namespace MelmeTro
{
    /// <summary>
    /// DepositBase extends CheckBase only to reuse its ItemFields table for deposit lines.
    /// </summary>
    public abstract class DepositBase : CheckBase
    {
        public static String OutDepositInfo = "<output name='id' desc='The deposit ID.'/><output name='editsequence' desc='The edit sequence QuickBooks assigned.'/>"
            + "<output name='account' desc='The account deposited to.'/><output name='date' desc='The transaction date.'/><output name='memo' desc='The memo.'/>"
            + "<output name='amount' desc='The total deposited.'/><output name='customfield:*' desc='The custom fields.'/>";

        /// <summary>
        /// These three rows are the header outputs. PushRecord adds id, editsequence, and amount
        /// whenever the record's Amount field is not empty.
        /// </summary>
        private static readonly String[,] DepositFields = Table("account", "DepositToAccountRef/FullName", "date", "TxnDate", "memo", "Memo");

        protected String GetInDepositInfo()
        {
            return "<input name='account' desc='The account deposited to.'/><input name='date' desc='The transaction date (ex: 2011-01-01).'/><input name='memo' desc='A memo.'/>";
        }

        protected void GetData(RSBContext ctx, EDeposit deposit)
        {
            deposit.Set("DepositToAccountRef/FullName", ctx.GetInput("account"));
            deposit.Set("TxnDate", NormalizeDate(ctx.GetInput("date")));
            deposit.Set("Memo", ctx.GetInput("memo"));
            // One DepositLine is added per itemname value, and the other item inputs are taken at
            // the same index.
            AddLines(ctx, deposit, "DepositLine", ItemFields);
        }

        protected void PushDeposit(RSBContext ctx, EDeposit deposit)
        {
            // When outputitem is lineitem, one item is pushed per deposit line instead of the
            // deposit itself.
            PushRecord(ctx, deposit, "Deposit", null, DepositFields, new Lines("lineitem", "DepositLine", ItemFields));
        }
    }
}
