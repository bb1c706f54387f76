/*
 * Represents an item line built on ItemLineBase's fields and a manually-closed flag, arranged in
 * a 20-entry list. The xml constructor parses through UM and also keeps the raw fragment in
 * NamedItemBase's t. BuildXml sets the QbField H member to 1 before every build. GetElementName
 * falls back to ItemLineMod when the base gives no name.
 */
namespace DataAccess
{
  sealed class ItemLine : ItemLineBase
  {
    private BoolIntField isManuallyClosed = (BoolIntField) null;

    public ItemLine()
      : base("Items Undefined", 1, 1, 2)
    {
    }

    public ItemLine(string xml)
      : base("Items Undefined", 1, 1, 2)
    {
      this.UM(xml);
      ((NamedItemBase) this).t = xml;
    }

    public override string GetElementName() {
      string baseName = base.GetElementName();
      // A null base name becomes ItemLineMod; an empty string is returned as it is.
      string name = baseName != null ? baseName : "ItemLineMod";
      return name;
    }

    internal override string BuildXml()
    {
      ((QbField) this).H = 1;
      string xml = base.BuildXml();
      return xml;
    }

    internal protected override void InitializeFields()
    {
      // The base runs first so that its field objects exist, and the array built after it replaces
      // whatever list the base assigned.
      base.InitializeFields();
      this.isManuallyClosed = new BoolIntField((QbMessageBase) null, 0, "IsManuallyClosed", "IsManuallyClosed", 2, 1, 2);
      cyc = 0;
      QbField[] fields = new QbField[20];
      ((FieldListBase) this).L = fields;
      fields[cyc++] = (QbField) cyd;
      fields[cyc++] = (QbField) ((ItemLineFieldsBase) this).L;
      fields[cyc++] = (QbField) ((ElementBase) this).L;
      fields[cyc++] = (QbField) cyh;
      fields[cyc++] = (QbField) cye;
      fields[cyc++] = (QbField) ((ElementBase) this).t;
      fields[cyc++] = (QbField) cym;
      fields[cyc++] = (QbField) cyn;
      fields[cyc++] = (QbField) base.L;
      fields[cyc++] = (QbField) cyj;
      fields[cyc++] = (QbField) ((ItemLineFieldsBase) this).t;
      fields[cyc++] = (QbField) ((ItemLineFieldsBase) this).S;
      fields[cyc++] = (QbField) cyi;
      fields[cyc++] = (QbField) cyo;
      fields[cyc++] = (QbField) ((ItemLineFieldsBase) this).U;
      fields[cyc++] = (QbField) cyk;
      fields[cyc++] = (QbField) this.H;
      fields[cyc++] = (QbField) cyp;
      fields[cyc++] = (QbField) cyq;
      fields[cyc++] = (QbField) this.isManuallyClosed;
    }

    public int GetIsManuallyClosed()
    {
      return this.isManuallyClosed.HL();
    }

    public void SetIsManuallyClosed(int value)
    {
      this.isManuallyClosed.HJ(value);
    }
  }
}
