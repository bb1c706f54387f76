/*
 * The base of the estimate operations: an estimate's inputs and outputs, its item lines and
 * pushing it back.
 */
using System;
using nsoftware.InQB;

namespace MelmeTro
{
    public abstract class EstimateBase : CheckBase
    {
        public static String OutEstimateInfo = OutSalesInfo + OutItemLineInfo;

        protected String GetInEstimateInfo() { return GetInSalesInfo() + GetInItemLineInfo(); }

        protected void GetItemData(RSBContext ctx, EEstimate estimate) { AddLines(ctx, estimate, "EstimateLine", ItemFields); }

        protected void PushEstimate(RSBContext ctx, EEstimate estimate) { PushSales(ctx, estimate, "Estimate", "EstimateLine"); }
    }
}
