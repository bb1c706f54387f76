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
		internal string t;

		protected NamedItemBase(string name, int addUsage, int modUsage, int access)
			: base(null, "", name, name, addUsage, modUsage, access)
		{
		}
	}

	internal abstract class FieldListBase : NamedItemBase
	{
		/// <summary>The fields, of which the first cyc are used.</summary>
		internal QbField[] L = new QbField[0];
		internal int cyc;

		protected FieldListBase(string name, int addUsage, int modUsage, int access)
			: base(name, addUsage, modUsage, access)
		{
		}

		protected internal abstract void InitializeFields();
	}

	internal abstract class ElementBase : FieldListBase
	{
		/// <summary>The line's TxnLineID.</summary>
		internal StringField cyd;
		internal QuantityField cye;
		internal new QbField L;
		internal new QbField t;
		private string lineName;
		private string retName;
		private string groupName;

		protected ElementBase(string name, int addUsage, int modUsage, int access)
			: base(name, addUsage, modUsage, access)
		{
			this.InitializeFields();
		}

		/// <summary>The line's key, its TxnLineID; empty for a new line.</summary>
		public string HL()
		{
			return this.cyd == null ? "" : this.cyd.Ux();
		}

		/// <summary>Names the line, whose add element is name + "Add" and modify element name + "Mod".</summary>
		public void Uc(string name)
		{
			this.lineName = name;
		}

		/// <summary>Renames the line's element.</summary>
		public void Uo(string name)
		{
			this.HJ(name);
		}

		/// <summary>Names the reply element the line is read from.</summary>
		public void Ue(string name)
		{
			this.retName = name;
		}

		/// <summary>Names the group the line belongs to.</summary>
		public void UP(string name)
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
		public override void UM(string xml)
		{
			QbXmlDocument document = new QbXmlDocument();
			document.HW(true);
			document.HG(xml);
			document.HD("/[1]");
			ObjectList children = document.HN();
			for (int i = 0; i < children.Size(); i++)
			{
				QbNode child = (QbNode)children.Get(i);
				for (int j = 0; j < this.cyc; j++)
				{
					QbField field = ((FieldListBase)this).L[j];
					if (field != null && field.UW() == child.Ka())
					{
						field.UM(child.Kc() == 0 ? child.Ke() : document.HJ(child));
						break;
					}
				}
			}
		}

		/// <summary>The line's modify element, with the fields a modify (H) writes.</summary>
		internal virtual string BuildXml()
		{
			return this.GetModStartTag() + this.BuildFields(this.H) + this.GetModEndTag();
		}

		public override string HH(int flags)
		{
			this.H = flags;
			return flags == 1 ? this.BuildXml() : this.GetStartTag() + this.BuildFields(flags) + this.GetEndTag();
		}

		private string BuildFields(int flags)
		{
			string xml = "";
			for (int i = 0; i < this.cyc; i++)
			{
				QbField field = ((FieldListBase)this).L[i];
				if (field != null && field.UB(flags) != 2 && field.UW(flags))
				{
					xml += field.HH(flags);
				}
			}
			return xml;
		}
	}

	/// <summary>The references and amounts an item line shares with the lines built on it.</summary>
	internal abstract class ItemLineFieldsBase : ElementBase
	{
		internal new QbField L;
		internal new QbField t;
		internal QbField S;
		internal QbField U;

		protected ItemLineFieldsBase(string name, int addUsage, int modUsage, int access)
			: base(name, addUsage, modUsage, access)
		{
		}
	}

	/// <summary>The fields of an item line, or of an expense line read as one.</summary>
	internal abstract class ItemLineBase : ItemLineFieldsBase
	{
		internal new QbField L;
		internal new QbField H;
		internal QbField cyh;
		internal QbField cym;
		internal QbField cyn;
		internal QbField cyj;
		internal QbField cyi;
		internal QbField cyo;
		internal QbField cyk;
		internal QbField cyp;
		internal QbField cyq;

		protected ItemLineBase(string name, int addUsage, int modUsage, int access)
			: base(name, addUsage, modUsage, access)
		{
		}

		protected internal override void InitializeFields()
		{
			this.cyd = new StringField(null, "", "LineId", "TxnLineID", 2, 0, 0);
			((ItemLineFieldsBase)this).L = new QbSpecialField(null, "", "Item", "ItemRef", 1, 1, 2);
			((ElementBase)this).L = new QbSpecialField(null, "", "Account", "AccountRef", 1, 1, 2);
			this.cyh = new QbSpecialField(null, "", "InventorySite", "InventorySiteRef", 1, 1, 2);
			this.cye = new QuantityField(null, "", "Quantity", "Quantity", 1, 1, 2);
			((ElementBase)this).t = new StringField(null, "", "Description", "Desc", 1, 1, 2);
			this.cym = new StringField(null, "", "UnitOfMeasure", "UnitOfMeasure", 1, 1, 2);
			this.cyn = new AmountField(null, "", "Cost", "Cost", 1, 1, 2);
			this.L = new AmountField(null, "", "Amount", "Amount", 1, 1, 2);
			this.cyj = new StringField(null, "", "Memo", "Memo", 1, 1, 2);
			((ItemLineFieldsBase)this).t = new QbSpecialField(null, "", "Customer", "CustomerRef", 1, 1, 2);
			((ItemLineFieldsBase)this).S = new QbSpecialField(null, "", "Class", "ClassRef", 1, 1, 2);
			this.cyi = new QbSpecialField(null, "", "SalesTaxCode", "SalesTaxCodeRef", 1, 1, 2);
			EnumField billableStatus = new EnumField(null, 0, "BillableStatus", "BillableStatus", 1, 1, 2, 3);
			billableStatus.Sa("Billable", 1);
			billableStatus.Sa("NotBillable", 2);
			billableStatus.Sa("HasBeenBilled", 3);
			this.cyo = billableStatus;
			((ItemLineFieldsBase)this).U = new QbSpecialField(null, "", "OverrideItemAccount", "OverrideItemAccountRef", 1, 1, 2);
			this.cyk = new StringField(null, "", "SerialNumber", "SerialNumber", 1, 1, 2);
			this.H = new QbSpecialField(null, "", "SalesRep", "SalesRepRef", 1, 1, 2);
			this.cyp = new StringField(null, "", "LotNumber", "LotNumber", 1, 1, 2);
			this.cyq = new QbSpecialField(null, "", "OverrideUOMSet", "OverrideUOMSetRef", 1, 1, 2);
		}
	}

	/// <summary>
	/// A request's lines of one kind: read from the reply's elements named t (and U), written in
	/// turn for an add or a modify. cyy names the lines, S their group.
	/// </summary>
	internal abstract class LineListBase : QbField
	{
		internal ObjectList L = new ObjectList();
		internal string cyy;
		internal string S;
		internal string t;
		internal string U;
		private int flags;

		protected LineListBase(object owner, string lineName, string groupName, string lineRetName, string groupRetName, int addUsage, int modUsage, int access)
			: base(owner, "", "", "", addUsage, modUsage, access)
		{
			this.cyy = lineName;
			this.S = groupName;
			this.t = lineRetName;
			this.U = groupRetName;
		}

		public void Ue(string lineRetName)
		{
			this.t = lineRetName;
		}

		public void UP(string lineName)
		{
			this.cyy = lineName;
		}

		public ObjectList Ue()
		{
			return this.L;
		}

		/// <summary>Reads the lines among the children of the document's current element.</summary>
		public void Uo(QbXmlDocument document)
		{
			ObjectList children = document.HN();
			for (int i = 0; i < children.Size(); i++)
			{
				QbNode child = (QbNode)children.Get(i);
				if (child.Ka() == this.t || child.Ka() == this.U)
				{
					this.AddLine(document.HN(child));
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
			return this.L.Size() > 0;
		}

		public override bool UB()
		{
			return this.HasLines();
		}

		/// <summary>The lines' elements, in order.</summary>
		internal virtual string MergeLines()
		{
			string xml = "";
			for (int i = 0; i < this.L.Size(); i++)
			{
				xml += ((ElementBase)this.L.Get(i)).HH(this.flags);
			}
			return xml;
		}

		public override string HH(int flags)
		{
			this.flags = flags;
			return this.MergeLines();
		}
	}
}
