/*
 * Represents an item line built on ItemLineBase's fields and a manually-closed flag, arranged in
 * a 20-entry list. The xml constructor parses through LoadValue and also keeps the raw fragment in
 * NamedItemBase's sourceXml. BuildXml sets the QbField operation member to 1 before every build. GetElementName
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
      this.LoadValue(xml);
      this.sourceXml = xml;
    }

    public override string GetElementName() {
      string baseName = base.GetElementName();
      // A null base name becomes ItemLineMod; an empty string is returned as it is.
      string name = baseName != null ? baseName : "ItemLineMod";
      return name;
    }

    internal override string BuildXml()
    {
      this.operation = 1;
      string xml = base.BuildXml();
      return xml;
    }

    internal protected override void InitializeFields()
    {
      // The base runs first so that its field objects exist, and the array built after it replaces
      // whatever list the base assigned.
      base.InitializeFields();
      this.isManuallyClosed = new BoolIntField(null, 0, "IsManuallyClosed", "IsManuallyClosed", 2, 1, 2);
      fieldCount = 0;
      QbField[] fields = new QbField[20];
      this.fields = fields;
      fields[fieldCount++] = txnLineId;
      fields[fieldCount++] = this.itemRef;
      fields[fieldCount++] = this.accountRef;
      fields[fieldCount++] = inventorySiteRef;
      fields[fieldCount++] = quantity;
      fields[fieldCount++] = this.description;
      fields[fieldCount++] = unitOfMeasure;
      fields[fieldCount++] = cost;
      fields[fieldCount++] = base.amount;
      fields[fieldCount++] = memo;
      fields[fieldCount++] = this.customerRef;
      fields[fieldCount++] = this.classRef;
      fields[fieldCount++] = salesTaxCodeRef;
      fields[fieldCount++] = billableStatus;
      fields[fieldCount++] = this.overrideItemAccountRef;
      fields[fieldCount++] = serialNumber;
      fields[fieldCount++] = this.salesRepRef;
      fields[fieldCount++] = lotNumber;
      fields[fieldCount++] = overrideUOMSetRef;
      fields[fieldCount++] = this.isManuallyClosed;
    }

    public int GetIsManuallyClosed()
    {
      return this.isManuallyClosed.GetFlag();
    }

    public void SetIsManuallyClosed(int value)
    {
      this.isManuallyClosed.SetFlag(value);
    }
  }
}
