/*
 * The base of the credit card credit operations. A credit has a charge's fields, so its inputs,
 * outputs, copying and pushing are the check's.
 */
using System;
using nsoftware.InQB;

namespace MelmeTro
{
    public abstract class CCCreditBase : CheckBase
    {
        public static String OutCCCreditInfo = OutCheckInfo + OutExpenseLineInfo + OutItemLineInfo;

        protected String GetInCCCreditInfo() { return GetInCheckInfo() + GetInExpenseLineInfo() + GetInItemLineInfo() + InCustomField; }

        protected void GetData(RSBContext ctx, ECCCredit credit) { GetTxnData(ctx, credit); }

        protected void PushCCCredit(RSBContext ctx, ECCCredit credit) { PushTxn(ctx, credit, "CCCredit", null); }

        protected void PushCCCredit(RSBContext ctx, ECCCredit credit, String next) { PushTxn(ctx, credit, "CCCredit", next); }
    }
}
