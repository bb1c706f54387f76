/*
 * The base of the item operations: the item's inputs and outputs, copying the inputs onto an
 * EItem of the type asked for and pushing an item back. An inventory item keeps its account,
 * description and price in its income account and sales fields, the other types under
 * SalesOrPurchase.
 */
using System;
using DataAccess;
using nsoftware.InQB;

namespace MelmeTro
{
    public abstract class ItemBase : QBBase
    {
        public static String InItemInfo = "<input name='description' desc='The description of the item.'/><input name='price' desc='The price of the item.'/>";
        public static String OutItemInfo = "<output name='id' desc='The item ID.'/><output name='editsequence' desc='The edit sequence QuickBooks assigned.'/>"
            + "<output name='name' desc='The item name.'/><output name='type' desc='The item type.'/><output name='account' desc='The account of the item.'/>"
            + "<output name='description' desc='The description.'/><output name='price' desc='The price.'/><output name='cogsaccount' desc='The cost of goods sold account.'/>"
            + "<output name='assetaccount' desc='The inventory asset account.'/><output name='customfield:*' desc='The custom fields.'/>";

        /// <summary>
        /// The table is chosen by item type. Inventory gets five rows, including the COGS and asset
        /// accounts, and every other type gets three rows under SalesOrPurchase. Both GetData and
        /// PushItem call this, so their inputs and outputs always match the item's current type.
        /// </summary>
        private static String[,] Fields(EItem item)
        {
            if (item.GetItemType() == "Inventory")
                return new String[,] { { "account", "IncomeAccountRef/FullName" }, { "description", "SalesDesc" }, { "price", "SalesPrice" },
                    { "cogsaccount", "COGSAccountRef/FullName" }, { "assetaccount", "AssetAccountRef/FullName" } };
            return new String[,] { { "account", "SalesOrPurchase/AccountRef/FullName" }, { "description", "SalesOrPurchase/Desc" }, { "price", "SalesOrPurchase/Price" } };
        }

        protected void GetData(RSBContext ctx, EItem item)
        {
            // A type input such as Inventory becomes the operation ItemInventory. This happens
            // before Fields is called, because Fields reads the item's type.
            if (!StringHelper.IsEmpty(ctx.GetInput("type"))) item.SetOperation("Item" + ctx.GetInput("type"));
            String[,] fields = Fields(item);
            for (int i = 0; i < fields.GetLength(0); i++) item.Set(fields[i, 1], ctx.GetInput(fields[i, 0]));
        }

        protected void PushItem(RSBContext ctx, EItem item)
        {
            // PushItem sets its outputs itself rather than through PushRecord, so there is no
            // outputitem handling, no amount output and no rows@next.
            ctx.SetOutput("id", item.GetId());
            ctx.SetOutput("editsequence", item.Get("EditSequence"));
            ctx.SetOutput("name", item.Get("Name"));
            ctx.SetOutput("type", item.GetItemType());
            String[,] fields = Fields(item);
            // Only the rows for the item's type are pushed, so cogsaccount and assetaccount appear
            // only for Inventory items.
            for (int i = 0; i < fields.GetLength(0); i++) ctx.SetOutput(fields[i, 0], item.Get(fields[i, 1]));
            PushCustomFields(ctx, item);
            ctx.PushItem("Item " + item.GetId(), null);
        }
    }
}
