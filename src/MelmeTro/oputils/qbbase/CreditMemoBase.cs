/*
 * The base of the credit memo operations: a credit memo's inputs and outputs, copying its
 * customer (by customername, else customerid), addresses and item lines, and pushing it back.
 */
using System;
using DataAccess;
using nsoftware.InQB;

namespace MelmeTro
{
    public abstract class CreditMemoBase : CheckBase
    {
        public static String OutCreditMemoInfo = OutSalesInfo + OutItemLineInfo;

        protected String GetInCreditMemoInfo() { return GetInSalesInfo() + GetInItemLineInfo(); }

        protected void GetOtherData(RSBContext ctx, ECreditMemo memo)
        {
            if (!StringHelper.IsEmpty(ctx.GetInput("customername"))) memo.SetCustomerName(ctx.GetInput("customername"));
            else if (!StringHelper.IsEmpty(ctx.GetInput("customerid"))) memo.SetCustomerId(ctx.GetInput("customerid"));
            memo.SetBillAddress(InputAddress(ctx, "billing", memo.GetBillAddress()));
            memo.SetShipAddress(InputAddress(ctx, "shipping", memo.GetShipAddress()));
            GetOtherData(ctx, (EQBObject)memo);
        }

        protected void GetItemData(RSBContext ctx, ECreditMemo memo) { AddLines(ctx, memo, "CreditMemoLine", ItemFields); }

        protected void PushCreditMemo(RSBContext ctx, ECreditMemo memo) { PushSales(ctx, memo, "CreditMemo", "CreditMemoLine"); }
    }
}
