/*
 * The base of the invoice operations: an invoice's outputs, its item lines and pushing it back.
 */
using System;
using nsoftware.InQB;

namespace MelmeTro
{
    public abstract class InvoiceBase : CheckBase
    {
        public static String OutInvoiceInfo = OutSalesInfo + OutItemLineInfo;

        protected void GetItemData(RSBContext ctx, EInvoice invoice) { AddLines(ctx, invoice, "InvoiceLine", ItemFields); }

        protected void PushInvoice(RSBContext ctx, EInvoice invoice) { PushSales(ctx, invoice, "Invoice", "InvoiceLine"); }
    }
}
