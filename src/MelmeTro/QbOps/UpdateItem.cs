/*
 * Updates one item. Exec opens a connection on a new EItem, requires an id, applies an optional
 * new name, copies other inputs with GetData, logs, calls Update, applies custom fields and calls
 * PushItem. Info lists the item inputs, the type and account inputs, and the item outputs.
 */
using System;
using nsoftware.InQB;
using MelmeTro;
using DataAccess;

namespace MelmeTro.QbOps
{
	public class UpdateItem : ItemBase, RSBOperation
	{

		#region RSBOperation Members

		public void Exec(RSBContext ctx)
		{
			EItem item = new EItem();
			// Every exception, the missing-id one included, is wrapped in DataAccessException, and
			// finally closes the connection.
			try
			{
				OpenQBConnection(ctx, item);
				if (!StringHelper.IsEmpty(ctx.GetInput("id")))
					item.SetId(ctx.GetInput("id"));
				else
					throw new DataAccessException("Please enter the ID of the Item you want to update.");


				// Unlike id, newname is tested only against null, so an empty string is still
				// passed to SetNewName.
				if (ctx.GetInput("newname") != null)
				{
					item.SetNewName(ctx.GetInput("newname"));
				}
				// SetNewName runs before GetData, and GetData is called whether or not a new name
				// was given.
				GetData(ctx, item);
				LogRequest(ctx, item);
				item.Update();
				UpdateCustomFields(ctx, item);
				PushItem(ctx, item);
			}
			catch (Exception e)
			{
				throw new DataAccessException(e);
			}
			finally
			{
				CloseQBConnection(ctx, item);
			}
		}


		public string Info()
		{
			InfoBuilder sb = new InfoBuilder();
			sb.Append("<rsb:info                      desc='Updates an Item in QuickBooks.'>");
			sb.Append(NS);
			sb.Append(QBBasic);
			sb.Append("<input name=id                 desc='The item ID. The item must exist in QuickBooks Item list.' required=true/>");
			sb.Append("<input name=newname            desc='The new item new name if you want to change this as well.'/>");
			sb.Append("<input name=account            desc='Account name this item is associated with.'/>");
			sb.Append("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be an entity.' default='entity' values='entity,lineitem,salestaxitem'/>");
			sb.Append(ItemBase.InItemInfo);
			sb.Append(InCustomField);

			sb.Append("<input name=type               desc='Item type to update.' />");
			sb.Append("<input name=cogsaccount        desc='Cost of Goods Sold account for this item.' />");
			sb.Append("<input name=assetaccount       desc='Inventory asset account for this item (if this is an inventory item).'/>");
			sb.Append(ItemBase.OutItemInfo);

			sb.Append("</rsb:info>");
			string ret = sb.ToString();
			return ret;
		}


		#endregion

		private static string UPDATEITEM = "updateitem";

		protected internal override int GetJobType()
		{
			int jobType = 1;
			return jobType;
		}

	}



}
