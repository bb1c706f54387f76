/*
 * The base of the credit card charge operations. A charge has a check's fields (the account is
 * the credit card account), so its inputs, outputs, copying and pushing are the check's.
 */
using System;
using nsoftware.InQB;

namespace MelmeTro
{
    public abstract class CCChargeBase : CheckBase
    {
        public static String OutCCChargeInfo = OutCheckInfo + OutExpenseLineInfo + OutItemLineInfo;

        protected String GetInCCChargeInfo() { return GetInCheckInfo() + GetInExpenseLineInfo() + GetInItemLineInfo() + InCustomField; }

        protected void GetData(RSBContext ctx, ECCCharge charge) { GetTxnData(ctx, charge); }

        protected void PushCCCharge(RSBContext ctx, ECCCharge charge) { PushTxn(ctx, charge, "CCCharge", null); }

        protected void PushCCCharge(RSBContext ctx, ECCCharge charge, String next) { PushTxn(ctx, charge, "CCCharge", next); }
    }
}
