/*
 * The base of the check operations: the check's inputs and outputs, copying the inputs onto an
 * ECheck (header fields, then one expense line per expenseaccount value and one item line per
 * itemname value) and pushing a check back as one transaction item, or one item per item line or
 * expense line as the outputitem input asks. Credit card charges have the same fields.
 */
using System;
using System.Collections.Generic;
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
        private static readonly String[,] ItemFields = { { "itemname", "ItemRef/FullName" }, { "itemdescription", "Desc" }, { "itemquantity", "Quantity" }, { "itemamount", "Amount" } };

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

        /// <summary>Adds one line per value of the first input in the table, taking the others at the same index.</summary>
        protected void AddLines(RSBContext ctx, EQBObject obj, String kind, String[,] fields)
        {
            RSBItem input = ctx.GetInputItem();
            for (int line = 0; line < input.GetAttrCount(fields[0, 0]); line++)
            {
                List<KeyValuePair<String, String>> values = new List<KeyValuePair<String, String>>();
                for (int i = 0; i < fields.GetLength(0); i++)
                    values.Add(new KeyValuePair<String, String>(fields[i, 1], input.GetAttr(fields[i, 0], line)));
                obj.AddLine(kind, values);
            }
        }

        protected void PushCheck(RSBContext ctx, ECheck check) { PushTxn(ctx, check, "Check", null); }

        /// <summary>Pushes a check or a charge; a next-page token, when given, goes out as rows@next.</summary>
        protected void PushTxn(RSBContext ctx, EQBObject check, String title, String next)
        {
            String outputItem = ctx.GetInput("outputitem");
            if ("lineitem".Equals(outputItem) || "expenseitem".Equals(outputItem))
            {
                bool items = "lineitem".Equals(outputItem);
                foreach (XElement line in check.GetLines(items ? "ItemLine" : "ExpenseLine"))
                {
                    ctx.SetOutput("id", check.GetId());
                    SetLineOutputs(ctx.GetOutputItem(), line, items ? ItemFields : ExpenseFields, false);
                    if (next != null) ctx.SetOutput("rows@next", next);
                    ctx.PushItem(title + " " + check.GetId(), null);
                }
                return;
            }
            ctx.SetOutput("id", check.GetId());
            ctx.SetOutput("editsequence", check.Get("EditSequence"));
            for (int i = 0; i < HeaderFields.GetLength(0); i++)
                ctx.SetOutput(HeaderFields[i, 0], check.Get(HeaderFields[i, 1]));
            ctx.SetOutput("amount", check.Get("Amount"));
            PushCustomFields(ctx, check);
            foreach (XElement line in check.GetLines("ExpenseLine")) SetLineOutputs(ctx.GetOutputItem(), line, ExpenseFields, true);
            foreach (XElement line in check.GetLines("ItemLine")) SetLineOutputs(ctx.GetOutputItem(), line, ItemFields, true);
            if (next != null) ctx.SetOutput("rows@next", next);
            ctx.PushItem(title + " " + check.GetId(), null);
        }

        /// <summary>Sets a line's fields as outputs; on a transaction item each line adds one more value.</summary>
        protected void SetLineOutputs(RSBItem output, XElement line, String[,] fields, bool add)
        {
            for (int i = 0; i < fields.GetLength(0); i++)
            {
                XElement value = line;
                foreach (String name in fields[i, 1].Split('/')) value = value == null ? null : value.Element(name);
                if (add) output.AddAttr(fields[i, 0], value == null ? "" : value.Value);
                else output.SetAttr(fields[i, 0], value == null ? "" : value.Value);
            }
        }
    }
}
