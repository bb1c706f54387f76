/*
 * One field of a QBXML request: its value, its name (for settings), its element (tag), how an
 * add and a modify use it (0 required, 1 optional, 2 left out, 3 decided by the request) and
 * whether it can be read and written (0 read only, 1 write only, 2 both). A field writes its
 * fragment for the request and takes its value back from the reply. The kinds differ in how a
 * value is given and read: text, numbers, amounts, dates, booleans, named values, and references
 * to a list entry by ListID and FullName.
 */
using System.Globalization;
using System.Security;
using System.Xml.Linq;

namespace DataAccess
{
	internal abstract class QbField
	{
		private readonly object owner;
		private readonly string name;
		private string tag;
		private readonly int addUsage;
		private readonly int modUsage;
		private readonly int access;
		private string minimumVersion;
		protected string defaultValue;
		protected string value = "";
		/// <summary>Set when the value was given, so that an empty value is written too.</summary>
		internal bool cxy;
		/// <summary>The operation (0 add, 1 modify) a line element is being written for.</summary>
		internal int H;

		protected QbField(object owner, string defaultValue, string name, string tag, int addUsage, int modUsage, int access)
		{
			this.owner = owner;
			this.defaultValue = defaultValue;
			this.name = name;
			this.tag = tag;
			this.addUsage = addUsage;
			this.modUsage = modUsage;
			this.access = access;
		}

		public string HN()
		{
			return this.name;
		}

		/// <summary>A copy of the field, whose value then changes apart from this one's.</summary>
		internal QbField Copy()
		{
			return (QbField)this.MemberwiseClone();
		}

		public string UW()
		{
			return this.tag;
		}

		/// <summary>Renames the field's element.</summary>
		public void HJ(string tag)
		{
			this.tag = tag;
		}

		/// <summary>Takes the value as the reply gives it.</summary>
		public virtual void UM(string value)
		{
			this.value = value;
		}

		/// <summary>The field's fragment.</summary>
		public string UM()
		{
			return this.HH(0);
		}

		public void UP(bool given)
		{
			this.cxy = given;
		}

		public bool UY()
		{
			return this.cxy;
		}

		/// <summary>True when the field has a value.</summary>
		public virtual bool UB()
		{
			return this.value.Length > 0;
		}

		/// <summary>How the operation uses the field: add and modify as given, an export writes what is set.</summary>
		public int UB(int flags)
		{
			return flags == 0 ? this.addUsage : flags == 1 ? this.modUsage : flags == 7 || flags == 8 ? 1 : 2;
		}

		public virtual string Ux()
		{
			return this.value.Length > 0 ? this.value : this.defaultValue;
		}

		/// <summary>True when the field has a fragment to write: it is set and its version is reached.</summary>
		public bool UW(int flags)
		{
			QbMessageBase request = this.owner as QbMessageBase;
			return (this.UB() || this.cxy) && (this.minimumVersion == null || request == null || request.UB(this.minimumVersion));
		}

		public virtual string HH(int flags)
		{
			return "<" + this.tag + ">" + SecurityElement.Escape(this.Ux()) + "</" + this.tag + ">";
		}

		/// <summary>True for a field of the desktop program alone; none is.</summary>
		public bool HU()
		{
			return false;
		}

		/// <summary>True for a field of QuickBooks Online alone; none is.</summary>
		public bool HK()
		{
			return false;
		}

		public int Ht()
		{
			return this.access;
		}

		/// <summary>Sets the QBXML version the field needs.</summary>
		public void Ht(string version)
		{
			this.minimumVersion = version;
		}
	}

	internal class StringField : QbField
	{
		public StringField(object owner, string defaultValue, string name, string tag, int addUsage, int modUsage, int access)
			: base(owner, defaultValue, name, tag, addUsage, modUsage, access)
		{
		}

		public StringField(object owner, string defaultValue, string name, string tag, int addUsage, int modUsage, int access, int maxLength)
			: base(owner, defaultValue, name, tag, addUsage, modUsage, access)
		{
		}

		public string HL()
		{
			return this.Ux();
		}

		public void Hi(string value)
		{
			this.value = value;
		}

		public void HN(string value)
		{
			this.value = value;
		}
	}

	internal class DateField : StringField
	{
		public DateField(object owner, string defaultValue, string name, string tag, int addUsage, int modUsage, int access)
			: base(owner, defaultValue, name, tag, addUsage, modUsage, access)
		{
		}
	}

	internal class AmountField : StringField
	{
		public AmountField(object owner, string defaultValue, string name, string tag, int addUsage, int modUsage, int access)
			: base(owner, defaultValue, name, tag, addUsage, modUsage, access)
		{
		}

		public void HK(string value)
		{
			this.value = value;
		}
	}

	internal class QuantityField : StringField
	{
		public QuantityField(object owner, string defaultValue, string name, string tag, int addUsage, int modUsage, int access)
			: base(owner, defaultValue, name, tag, addUsage, modUsage, access)
		{
		}

		public void HR(string value)
		{
			this.value = value;
		}
	}

	internal class IntegerField : QbField
	{
		public IntegerField(object owner, int defaultValue, string name, string tag, int addUsage, int modUsage, int access)
			: base(owner, defaultValue.ToString(CultureInfo.InvariantCulture), name, tag, addUsage, modUsage, access)
		{
		}
	}

	/// <summary>A boolean written as true or false.</summary>
	internal class BoolField : QbField
	{
		public BoolField(object owner, bool defaultValue, string name, string tag, int addUsage, int modUsage, int access)
			: base(owner, defaultValue ? "true" : "false", name, tag, addUsage, modUsage, access)
		{
		}
	}

	/// <summary>A boolean given and read as 1 or 0 and written as true or false.</summary>
	internal class BoolIntField : QbField
	{
		public BoolIntField(object owner, int defaultValue, string name, string tag, int addUsage, int modUsage, int access)
			: base(owner, defaultValue != 0 ? "true" : "false", name, tag, addUsage, modUsage, access)
		{
		}

		public int HL()
		{
			return RSBUtils.GetAsBool(this.Ux()) ? 1 : 0;
		}

		public void HJ(int value)
		{
			this.value = value != 0 ? "true" : "false";
		}
	}

	/// <summary>One of the named values Sa registers, given and read by its number and written by its name.</summary>
	internal class EnumField : QbField
	{
		private readonly ObjectList names = new ObjectList();
		private readonly ObjectList codes = new ObjectList();

		public EnumField(object owner, int defaultValue, string name, string tag, int addUsage, int modUsage, int access, int maxValue)
			: base(owner, "", name, tag, addUsage, modUsage, access)
		{
		}

		public void Sa(string name, int code)
		{
			this.names.Add(name);
			this.codes.Add(code);
		}

		public int HL()
		{
			int index = this.names.IndexOf(this.value);
			return index == -1 ? 0 : (int)this.codes.Get(index);
		}

		public void HJ(int code)
		{
			int index = this.codes.IndexOf(code);
			this.value = index == -1 ? "" : (string)this.names.Get(index);
		}

		public void HN(int code)
		{
			this.HJ(code);
		}
	}

	/// <summary>A reference to a list entry, by its ListID (HJ, HL) and its FullName (HR, Ht).</summary>
	internal class QbSpecialField : QbField
	{
		private string listId = "";
		private string fullName = "";

		public QbSpecialField(object owner, string defaultValue, string name, string tag, int addUsage, int modUsage, int access)
			: base(owner, defaultValue, name, tag, addUsage, modUsage, access)
		{
		}

		public new void HJ(string listId)
		{
			this.listId = listId;
		}

		public string HL()
		{
			return this.listId;
		}

		public void HR(string fullName)
		{
			this.fullName = fullName;
		}

		public new string Ht()
		{
			return this.fullName;
		}

		/// <summary>Reads the ListID and FullName of a reference's XML.</summary>
		public override void UM(string xml)
		{
			XElement reference = XElement.Parse("<Ref>" + xml + "</Ref>");
			foreach (XElement part in reference.Descendants())
			{
				if (part.Name.LocalName == "ListID") this.listId = part.Value;
				if (part.Name.LocalName == "FullName") this.fullName = part.Value;
			}
		}

		public override bool UB()
		{
			return this.listId.Length > 0 || this.fullName.Length > 0;
		}

		public override string Ux()
		{
			return this.fullName.Length > 0 ? this.fullName : this.listId;
		}

		public override string HH(int flags)
		{
			return "<" + this.UW() + ">" + (this.listId.Length > 0 ? "<ListID>" + SecurityElement.Escape(this.listId) + "</ListID>" : "")
				+ (this.fullName.Length > 0 ? "<FullName>" + SecurityElement.Escape(this.fullName) + "</FullName>" : "") + "</" + this.UW() + ">";
		}
	}

	/// <summary>The transactions linked to this one, each kept as the reply's XML; QuickBooks sets them.</summary>
	internal class LinkedTxnField : QbField
	{
		private readonly ObjectList links = new ObjectList();

		public LinkedTxnField(object owner, string name, string defaultValue, string tag, string retName, int addUsage, int modUsage, int access)
			: base(owner, defaultValue, name, tag, addUsage, modUsage, access)
		{
		}

		public override void UM(string xml)
		{
			this.links.Add(xml);
		}

		public ObjectList Ue()
		{
			return this.links;
		}
	}
}
