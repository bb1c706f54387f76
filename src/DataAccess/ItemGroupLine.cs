/*
 * Describes one line that points at an item and carries a quantity, written either as an
 * ItemGroupLine element or as an ItemInventoryAssemblyLine element. SetInventoryMode switches
 * between the two by renaming the element and the item reference. The xml constructor applies the
 * mode before it parses with LoadValue. Start and modify tags are both built from GetTag(), so an update
 * writes the same element name as an add.
 */
using System;

using System.Data.RSSBus.QuickBooks;

namespace DataAccess
{
  sealed class ItemGroupLine : ElementBase, ICloneable
  {
    private QbSpecialField itemRef;

    public ItemGroupLine()
      : base("ItemGroupLine", 1, 1, 2)
    {
    }

    public ItemGroupLine(string xml, bool inventoryAssembly)
      : this()
    {
      // The mode is set before LoadValue, so the parse already runs with the element names of the chosen
      // mode.
      SetInventoryMode(inventoryAssembly);
      LoadValue(xml);
    }

    public object Clone() {
      // The clone gets copies of itemRef and quantity, in its field list too, so a setter called on
      // either one leaves the other as it is.
      ItemGroupLine clone = (ItemGroupLine) MemberwiseClone();
      clone.itemRef = (QbSpecialField) this.itemRef.Copy();
      clone.quantity = (QuantityField) quantity.Copy();
      ((FieldListBase) clone).fields = new QbField[] { clone.itemRef, clone.quantity };
      return clone;
    }

    internal protected override void InitializeFields()
    {
      this.itemRef = new QbSpecialField(null, "", "Item", "ItemRef", 1, 0, 2);
      quantity = new QuantityField(null, "", "Quantity", "Quantity", 1, 1, 2);
      // fieldCount counts the filled slots: itemRef then quantity, two entries for an array of two.
      fieldCount = 0;
      QbField[] fields = new QbField[2];
      this.fields = fields;
      fields[fieldCount++] = this.itemRef;
      fields[fieldCount++] = quantity;
      // Ends in group-line mode, so a line made by the parameterless constructor uses the
      // ItemGroupLine and ItemRef names until SetInventoryMode(true) is called.
      SetInventoryMode(false);
    }

    public string GetQuantityValue()
    {
      return quantity.GetValue();
    }

    public string GetItemName()
    {
      return this.itemRef.GetFullName();
    }

    public string GetItemRefValue()
    {
      return this.itemRef.GetListId();
    }

    public void SetQuantity(string value)
    {
      quantity.SetQuantity(value);
    }

    public void SetItemRef(string value)
    {
      this.itemRef.SetFullName(value);
    }

    public void SetItemName(string value)
    {
      this.itemRef.SetListId(value);
    }

    public void SetInventoryMode(bool inventoryAssembly)
    {
      bool isGroupLine = !inventoryAssembly;
      if (isGroupLine) {
        base.SetElementName("ItemGroupLine");
        this.SetLineName("ItemGroupLine");
        this.itemRef.SetTag("ItemRef");
      } else {
        base.SetElementName("ItemInventoryAssemblyLine");
        this.SetLineName("ItemInventoryAssemblyLine");
        this.itemRef.SetTag("ItemInventoryRef");
      }
    }

    public override string GetStartTag() {
      string tag = "<" + this.GetTag() + ">";
      return tag;
    }

    public override string GetEndTag() {
      string tag = "</" + this.GetTag() + ">";
      return tag;
    }

    /// <summary>
    /// Modify tags reuse the plain tags, so a modify request writes the same element name that GetTag()
    /// gives for an add.
    /// </summary>
    public override string GetModStartTag() {
      string tag = this.GetStartTag();
      return tag;
    }

    public override string GetModEndTag() {
      string tag = this.GetEndTag();
      return tag;
    }
  }
}
