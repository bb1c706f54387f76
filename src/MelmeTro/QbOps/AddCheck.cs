/*
 * Records a check transaction through an ECheck object. Exec opens the connection, fills the check
 * from the context inputs and logs the request. It then either adds the check and follows up with
 * custom fields and output, or only writes the request XML to a file. A finally block closes the
 * connection on every path. Info builds the description of accepted inputs and outputs.
 */
using DataAccess;
using nsoftware.InQB;

namespace MelmeTro.QbOps
{
    public class AddCheck : CheckBase, RSBOperation
    {
        public void Exec(RSBContext ctx)
        {
            ECheck check = new ECheck();
            try
            {
                OpenQBConnection(ctx, check);
                GetData(ctx, check);
                LogRequest(ctx, check);

                if (StringHelper.IsFalse(ctx.GetInput("writetofile")))
                {
                    // Custom fields and output run only after Add returns; if Add throws, they are
                    // skipped.
                    check.Add();

                    UpdateCustomFields(ctx, check);
                    PushCheck(ctx, check);
                }
                else
                {
                    check.Config("FullRequest=True");
                    WriteToFile(ctx, check.GetRequestXml());
                }
            }
            finally
            {
                // Runs even when any earlier step throws, so the opened connection is released.
                CloseQBConnection(ctx, check);
            }
        }

        public string Info()
        {
            InfoBuilder info = new InfoBuilder();
            info.Append("<rsb:info                   desc='Adds a Check in QuickBooks.'>");
            info.Append(NS);
            info.Append(QBBasic);
            info.Append(InWriteToFile);
            info.Append("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,expenseitem'/>");
            info.Append(GetInCheckInfo());
            info.Append(InCustomField);
            info.Append(GetInExpenseLineInfo());
            info.Append(GetInItemLineInfo());

            info.Append(OutCheckInfo);
            info.Append(OutExpenseLineInfo);
            info.Append(OutItemLineInfo);
            info.Append("</rsb:info>");
            return info.Build();
        }

        internal override protected int GetJobType()
        {
            // Always yields 0.
            int type = 0;

            return type;
        }
    }
}
