/*
 * A line of a request as one field that holds fields of its own: an element (a journal line, an
 * item line, an item group line) written for an add or a modify and read back from the reply's
 * line element, and the list field that keeps a request's lines of one kind, reads them from the
 * reply and writes them in turn.
 */
namespace DataAccess
{
	internal abstract class NamedItemBase : QbField
	{
		/// <summary>The XML the item was read from.</summary>
		internal string sourceXml;

		protected NamedItemBase(string name, int addUsage, int modUsage, int access)
			: base(null, "", name, name, addUsage, modUsage, access)
		{
		}
	}

	internal abstract class FieldListBase : NamedItemBase
	{
		/// <summary>The fields, of which the first fieldCount are used.</summary>
		internal QbField[] fields = new QbField[0];
		internal int fieldCount;

		protected FieldListBase(string name, int addUsage, int modUsage, int access)
			: base(name, addUsage, modUsage, access)
		{
		}

		protected internal abstract void InitializeFields();
	}

	internal abstract class ElementBase : FieldListBase
	{
		/// <summary>The line's TxnLineID.</summary>
		internal StringField txnLineId;
		internal QuantityField quantity;
		internal QbField accountRef;
		internal QbField description;
		private string lineName;
		private string retName;
		private string groupName;

		protected ElementBase(string name, int addUsage, int modUsage, int access)
			: base(name, addUsage, modUsage, access)
		{
			this.InitializeFields();
		}

		/// <summary>The line's key, its TxnLineID; empty for a new line.</summary>
		public string GetLineId()
		{
			return this.txnLineId == null ? "" : this.txnLineId.GetValue();
		}

		/// <summary>Names the line, whose add element is name + "Add" and modify element name + "Mod".</summary>
		public void SetLineName(string name)
		{
			this.lineName = name;
		}

		/// <summary>Renames the line's element.</summary>
		public void SetElementName(string name)
		{
			this.SetTag(name);
		}

		/// <summary>Names the reply element the line is read from.</summary>
		public void SetRetName(string name)
		{
			this.retName = name;
		}

		/// <summary>Names the group the line belongs to.</summary>
		public void SetGroupName(string name)
		{
			this.groupName = name;
		}

		public virtual string GetLineElementName()
		{
			return this.lineName;
		}

		/// <summary>The modify element's name; null for a line not named yet.</summary>
		public virtual string GetElementName()
		{
			return this.lineName == null ? null : this.lineName + "Mod";
		}

		public virtual string GetStartTag()
		{
			return "<" + this.GetLineElementName() + "Add>";
		}

		public virtual string GetEndTag()
		{
			return "</" + this.GetLineElementName() + "Add>";
		}

		public virtual string GetModStartTag()
		{
			return "<" + this.GetElementName() + ">";
		}

		public virtual string GetModEndTag()
		{
			return "</" + this.GetElementName() + ">";
		}

		/// <summary>Reads the fields from the line element's XML.</summary>
		public override void LoadValue(string xml)
		{
			QbXmlDocument document = new QbXmlDocument();
			document.SetIgnoreWhitespace(true);
			document.Load(xml);
			document.MoveTo("/[1]");
			ObjectList children = document.GetChildren();
			for (int i = 0; i < children.Size(); i++)
			{
				QbNode child = (QbNode)children.Get(i);
				for (int j = 0; j < this.fieldCount; j++)
				{
					QbField field = this.fields[j];
					if (field != null && field.GetTag() == child.GetName())
					{
						field.LoadValue(child.GetChildCount() == 0 ? child.GetValue() : document.GetInnerXml(child));
						break;
					}
				}
			}
		}

		/// <summary>The line's modify element, with the fields a modify (H) writes.</summary>
		internal virtual string BuildXml()
		{
			return this.GetModStartTag() + this.BuildFields(this.operation) + this.GetModEndTag();
		}

		public override string GetFragment(int flags)
		{
			this.operation = flags;
			return flags == 1 ? this.BuildXml() : this.GetStartTag() + this.BuildFields(flags) + this.GetEndTag();
		}

		private string BuildFields(int flags)
		{
			string xml = "";
			for (int i = 0; i < this.fieldCount; i++)
			{
				QbField field = this.fields[i];
				if (field != null && field.GetUsage(flags) != 2 && field.HasFragment(flags))
				{
					xml += field.GetFragment(flags);
				}
			}
			return xml;
		}
	}

	/// <summary>The references and amounts an item line shares with the lines built on it.</summary>
	internal abstract class ItemLineFieldsBase : ElementBase
	{
		internal QbField itemRef;
		internal QbField customerRef;
		internal QbField classRef;
		internal QbField overrideItemAccountRef;

		protected ItemLineFieldsBase(string name, int addUsage, int modUsage, int access)
			: base(name, addUsage, modUsage, access)
		{
		}
	}

	/// <summary>The fields of an item line, or of an expense line read as one.</summary>
	internal abstract class ItemLineBase : ItemLineFieldsBase
	{
		internal QbField amount;
		internal QbField salesRepRef;
		internal QbField inventorySiteRef;
		internal QbField unitOfMeasure;
		internal QbField cost;
		internal QbField memo;
		internal QbField salesTaxCodeRef;
		internal QbField billableStatus;
		internal QbField serialNumber;
		internal QbField lotNumber;
		internal QbField overrideUOMSetRef;

		protected ItemLineBase(string name, int addUsage, int modUsage, int access)
			: base(name, addUsage, modUsage, access)
		{
		}

		protected internal override void InitializeFields()
		{
			this.txnLineId = new StringField(null, "", "LineId", "TxnLineID", 2, 0, 0);
			this.itemRef = new QbSpecialField(null, "", "Item", "ItemRef", 1, 1, 2);
			this.accountRef = new QbSpecialField(null, "", "Account", "AccountRef", 1, 1, 2);
			this.inventorySiteRef = new QbSpecialField(null, "", "InventorySite", "InventorySiteRef", 1, 1, 2);
			this.quantity = new QuantityField(null, "", "Quantity", "Quantity", 1, 1, 2);
			this.description = new StringField(null, "", "Description", "Desc", 1, 1, 2);
			this.unitOfMeasure = new StringField(null, "", "UnitOfMeasure", "UnitOfMeasure", 1, 1, 2);
			this.cost = new AmountField(null, "", "Cost", "Cost", 1, 1, 2);
			this.amount = new AmountField(null, "", "Amount", "Amount", 1, 1, 2);
			this.memo = new StringField(null, "", "Memo", "Memo", 1, 1, 2);
			this.customerRef = new QbSpecialField(null, "", "Customer", "CustomerRef", 1, 1, 2);
			this.classRef = new QbSpecialField(null, "", "Class", "ClassRef", 1, 1, 2);
			this.salesTaxCodeRef = new QbSpecialField(null, "", "SalesTaxCode", "SalesTaxCodeRef", 1, 1, 2);
			EnumField billableStatus = new EnumField(null, 0, "BillableStatus", "BillableStatus", 1, 1, 2, 3);
			billableStatus.AddValue("Billable", 1);
			billableStatus.AddValue("NotBillable", 2);
			billableStatus.AddValue("HasBeenBilled", 3);
			this.billableStatus = billableStatus;
			this.overrideItemAccountRef = new QbSpecialField(null, "", "OverrideItemAccount", "OverrideItemAccountRef", 1, 1, 2);
			this.serialNumber = new StringField(null, "", "SerialNumber", "SerialNumber", 1, 1, 2);
			this.salesRepRef = new QbSpecialField(null, "", "SalesRep", "SalesRepRef", 1, 1, 2);
			this.lotNumber = new StringField(null, "", "LotNumber", "LotNumber", 1, 1, 2);
			this.overrideUOMSetRef = new QbSpecialField(null, "", "OverrideUOMSet", "OverrideUOMSetRef", 1, 1, 2);
		}
	}

	/// <summary>
	/// A request's lines of one kind: read from the reply's elements named lineRetName (and groupRetName), written in
	/// turn for an add or a modify. lineName names the lines, groupName their group.
	/// </summary>
	internal abstract class LineListBase : QbField
	{
		internal ObjectList lines = new ObjectList();
		internal string lineName;
		internal string groupName;
		internal string lineRetName;
		internal string groupRetName;
		private int flags;

		protected LineListBase(object owner, string lineName, string groupName, string lineRetName, string groupRetName, int addUsage, int modUsage, int access)
			: base(owner, "", "", "", addUsage, modUsage, access)
		{
			this.lineName = lineName;
			this.groupName = groupName;
			this.lineRetName = lineRetName;
			this.groupRetName = groupRetName;
		}

		public void SetLineRetName(string lineRetName)
		{
			this.lineRetName = lineRetName;
		}

		public void SetLineName(string lineName)
		{
			this.lineName = lineName;
		}

		public ObjectList GetLines()
		{
			return this.lines;
		}

		/// <summary>Reads the lines among the children of the document's current element.</summary>
		public void ReadLines(QbXmlDocument document)
		{
			ObjectList children = document.GetChildren();
			for (int i = 0; i < children.Size(); i++)
			{
				QbNode child = (QbNode)children.Get(i);
				if (child.GetName() == this.lineRetName || child.GetName() == this.groupRetName)
				{
					this.AddLine(document.GetOuterXml(child));
				}
			}
		}

		public virtual void AddLine(string xml)
		{
			this.AddItemLine(xml);
		}

		/// <summary>Keeps a line read from the reply; a list that reads none keeps nothing.</summary>
		public virtual void AddItemLine(string xml)
		{
		}

		/// <summary>True when the list holds a line.</summary>
		internal virtual bool HasLines()
		{
			return this.lines.Size() > 0;
		}

		public override bool HasValue()
		{
			return this.HasLines();
		}

		/// <summary>The lines' elements, in order.</summary>
		internal virtual string MergeLines()
		{
			string xml = "";
			for (int i = 0; i < this.lines.Size(); i++)
			{
				xml += ((ElementBase)this.lines.Get(i)).GetFragment(this.flags);
			}
			return xml;
		}

		public override string GetFragment(int flags)
		{
			this.flags = flags;
			return this.MergeLines();
		}
	}
}
