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
		internal bool given;
		/// <summary>The operation (0 add, 1 modify) a line element is being written for.</summary>
		internal int operation;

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

		public string GetName()
		{
			return this.name;
		}

		/// <summary>A copy of the field, whose value then changes apart from this one's.</summary>
		internal QbField Copy()
		{
			return (QbField)this.MemberwiseClone();
		}

		public string GetTag()
		{
			return this.tag;
		}

		/// <summary>Renames the field's element.</summary>
		public void SetTag(string tag)
		{
			this.tag = tag;
		}

		/// <summary>Takes the value as the reply gives it.</summary>
		public virtual void LoadValue(string value)
		{
			this.value = value;
		}

		/// <summary>The field's fragment.</summary>
		public string GetFragment()
		{
			return this.GetFragment(0);
		}

		public void SetGiven(bool given)
		{
			this.given = given;
		}

		public bool IsGiven()
		{
			return this.given;
		}

		/// <summary>True when the field has a value.</summary>
		public virtual bool HasValue()
		{
			return this.value.Length > 0;
		}

		/// <summary>How the operation uses the field: add and modify as given, an export writes what is set.</summary>
		public int GetUsage(int flags)
		{
			return flags == 0 ? this.addUsage : flags == 1 ? this.modUsage : flags == 7 || flags == 8 ? 1 : 2;
		}

		public virtual string GetValue()
		{
			return this.value.Length > 0 ? this.value : this.defaultValue;
		}

		/// <summary>True when the field has a fragment to write: it is set and its version is reached.</summary>
		public bool HasFragment(int flags)
		{
			QbMessageBase request = this.owner as QbMessageBase;
			return (this.HasValue() || this.given) && (this.minimumVersion == null || request == null || request.IsVersionAtLeast(this.minimumVersion));
		}

		public virtual string GetFragment(int flags)
		{
			return "<" + this.tag + ">" + SecurityElement.Escape(this.GetValue()) + "</" + this.tag + ">";
		}

		/// <summary>True for a field of the desktop program alone; none is.</summary>
		public bool IsDesktopOnly()
		{
			return false;
		}

		/// <summary>True for a field of QuickBooks Online alone; none is.</summary>
		public bool IsOnlineOnly()
		{
			return false;
		}

		public int GetAccess()
		{
			return this.access;
		}

		/// <summary>Sets the QBXML version the field needs.</summary>
		public void SetMinimumVersion(string version)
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

		public string GetString()
		{
			return this.GetValue();
		}

		public void SetString(string value)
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

		public void SetAmount(string value)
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

		public void SetQuantity(string value)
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

		public int GetFlag()
		{
			return RSBUtils.GetAsBool(this.GetValue()) ? 1 : 0;
		}

		public void SetFlag(int value)
		{
			this.value = value != 0 ? "true" : "false";
		}
	}

	/// <summary>One of the named values AddValue registers, given and read by its number and written by its name.</summary>
	internal class EnumField : QbField
	{
		private readonly ObjectList names = new ObjectList();
		private readonly ObjectList codes = new ObjectList();

		public EnumField(object owner, int defaultValue, string name, string tag, int addUsage, int modUsage, int access, int maxValue)
			: base(owner, "", name, tag, addUsage, modUsage, access)
		{
		}

		public void AddValue(string name, int code)
		{
			this.names.Add(name);
			this.codes.Add(code);
		}

		public int GetCode()
		{
			int index = this.names.IndexOf(this.value);
			return index == -1 ? 0 : (int)this.codes.Get(index);
		}

		public void SetCode(int code)
		{
			int index = this.codes.IndexOf(code);
			this.value = index == -1 ? "" : (string)this.names.Get(index);
		}
	}

	/// <summary>A reference to a list entry, by its ListID (SetListId, GetListId) and its FullName (SetFullName, GetFullName).</summary>
	internal class QbSpecialField : QbField
	{
		private string listId = "";
		private string fullName = "";

		public QbSpecialField(object owner, string defaultValue, string name, string tag, int addUsage, int modUsage, int access)
			: base(owner, defaultValue, name, tag, addUsage, modUsage, access)
		{
		}

		public void SetListId(string listId)
		{
			this.listId = listId;
		}

		public string GetListId()
		{
			return this.listId;
		}

		public void SetFullName(string fullName)
		{
			this.fullName = fullName;
		}

		public string GetFullName()
		{
			return this.fullName;
		}

		/// <summary>Reads the ListID and FullName of a reference's XML.</summary>
		public override void LoadValue(string xml)
		{
			XElement reference = XElement.Parse("<Ref>" + xml + "</Ref>");
			foreach (XElement part in reference.Descendants())
			{
				if (part.Name.LocalName == "ListID") this.listId = part.Value;
				if (part.Name.LocalName == "FullName") this.fullName = part.Value;
			}
		}

		public override bool HasValue()
		{
			return this.listId.Length > 0 || this.fullName.Length > 0;
		}

		public override string GetValue()
		{
			return this.fullName.Length > 0 ? this.fullName : this.listId;
		}

		public override string GetFragment(int flags)
		{
			return "<" + this.GetTag() + ">" + (this.listId.Length > 0 ? "<ListID>" + SecurityElement.Escape(this.listId) + "</ListID>" : "")
				+ (this.fullName.Length > 0 ? "<FullName>" + SecurityElement.Escape(this.fullName) + "</FullName>" : "") + "</" + this.GetTag() + ">";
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

		public override void LoadValue(string xml)
		{
			this.links.Add(xml);
		}

		public ObjectList GetLinks()
		{
			return this.links;
		}
	}
}
