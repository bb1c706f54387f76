/*
 * Adds a new item through the QuickBooks connection that the inherited helpers open and close.
 * Exec requires a name input and copies the request data onto one EItem. After logging, it
 * branches on the writetofile input: one branch updates custom fields and calls PushItem, the
 * other hands the request to WriteToFile. Info returns the description of the operation's inputs
 * and outputs.
 */
using System;
using DataAccess;
using nsoftware.InQB;

namespace MelmeTro.QbOps
{
    public class AddItem : ItemBase, RSBOperation
    {
        private static string ADDITEM = "additem";

        /// <summary>
        /// The connection is opened before any input is checked, so the finally block closes it on
        /// every path, including a missing name.
        /// </summary>
        public void Exec(RSBContext ctx)
        {
            EItem item = new EItem();

            try
            {
                this.OpenQBConnection(ctx, item);

                //Set input
                if (StringHelper.IsEmpty(ctx.GetInput("name")))
                    throw new DataAccessException("Item name is missing.");

                item.JB(ctx.GetInput("name"));

                GetData(ctx, item);

                //Logging
                LogRequest(ctx, item);

                if (StringHelper.IsFalse(ctx.GetInput("writetofile")))
                {
                    item.NR();

                    // Custom fields are handled after NR and before PushItem, so they work with
                    // the item in its state after that call.
                    UpdateCustomFields(ctx, item);

                    PushItem(ctx, item);
                }
                else
                {
                    // On this branch nothing is sent; the FullRequest=True setting comes before
                    // NB, whose result goes to WriteToFile.
                    item.RF("FullRequest=True");
                    WriteToFile(ctx, item.NB());
                }
            }
            catch (Exception ex)
            {
                throw new DataAccessException(ex);
            }
            finally
            {
                this.CloseQBConnection(ctx, item);
            }
        }
        /// <summary>
        /// Builds the rsb:info descriptor by appending literal input tags and shared fragments from
        /// QBBase and ItemBase, with the item output description last before the closing tag.
        /// </summary>
        public string Info()
        {
            InfoBuilder sb = new InfoBuilder();
            sb.Append("<rsb:info                      "
                + "desc='Adds an Item in QuickBooks.'>");
            sb.Append(QBBase.NS);
            sb.Append(QBBase.QBBasic);
            sb.Append(QBBase.InWriteToFile);
            sb.Append("<input name=name               "
                + "desc='The name of the item.' required=true/>");
            sb.Append("<input name=account            "
                + "desc='Account name this item is associated with. "
                + "This must exist in QuickBooks (in Chart of Accounts).'/>");
            sb.Append("<input name='outputitem'         "
                + "desc='The type of item to output. Unless otherwise specified, each output item will be an entity.' default='entity' "
                + "values='entity,lineitem,salestaxitem'/>");
            sb.Append(ItemBase.InItemInfo);
            sb.Append("<input name=type               desc='Item type to add.' required='true' />");
            sb.Append("<input name=cogsaccount        desc='Cost of Goods Sold account for this item.' />");
            sb.Append("<input name=assetaccount       desc='Inventory asset account for this item (if this is an inventory item).' />");
            sb.Append(QBBase.InCustomField);
            sb.Append(ItemBase.OutItemInfo);
            sb.Append("</rsb:info>");
            return sb.Build();
        }

        protected internal override int GetJobType()
        {
            return 0;
        }
    }
}
