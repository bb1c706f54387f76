/*
 * Describes one line that points at an item and carries a quantity, written either as an
 * ItemGroupLine element or as an ItemInventoryAssemblyLine element. SetInventoryMode switches
 * between the two by renaming the element and the item reference. The xml constructor applies the
 * mode before it parses with UM. Start and modify tags are both built from UW(), so an update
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
      // The mode is set before UM, so the parse already runs with the element names of the chosen
      // mode.
      SetInventoryMode(inventoryAssembly);
      UM(xml);
    }

    public object Clone() {
      // The clone gets copies of itemRef and cye, in its field list too, so a setter called on
      // either one leaves the other as it is.
      ItemGroupLine clone = (ItemGroupLine) MemberwiseClone();
      clone.itemRef = (QbSpecialField) this.itemRef.Copy();
      clone.cye = (QuantityField) cye.Copy();
      ((FieldListBase) clone).L = new QbField[] { clone.itemRef, clone.cye };
      return clone;
    }

    internal protected override void InitializeFields()
    {
      this.itemRef = new QbSpecialField((QbMessageBase) null, "", "Item", "ItemRef", 1, 0, 2);
      cye = new QuantityField((object) null, "", "Quantity", "Quantity", 1, 1, 2);
      // cyc counts the filled slots: itemRef then cye, two entries for an array of two.
      cyc = 0;
      QbField[] fields = new QbField[2];
      ((FieldListBase) this).L = fields;
      fields[cyc++] = (QbField) this.itemRef;
      fields[cyc++] = (QbField) cye;
      // Ends in group-line mode, so a line made by the parameterless constructor uses the
      // ItemGroupLine and ItemRef names until SetInventoryMode(true) is called.
      SetInventoryMode(false);
    }

    public string GetQuantityValue()
    {
      return cye.Ux();
    }

    public string GetItemName()
    {
      return this.itemRef.Ht();
    }

    public string GetItemRefValue()
    {
      return this.itemRef.HL();
    }

    public void SetQuantity(string value)
    {
      cye.HR(value);
    }

    public void SetItemRef(string value)
    {
      this.itemRef.HR(value);
    }

    public void SetItemName(string value)
    {
      this.itemRef.HJ(value);
    }

    public void SetInventoryMode(bool inventoryAssembly)
    {
      bool isGroupLine = !inventoryAssembly;
      if (isGroupLine) {
        base.Uo("ItemGroupLine");
        this.Uc("ItemGroupLine");
        ((QbField) this.itemRef).HJ("ItemRef");
      } else {
        base.Uo("ItemInventoryAssemblyLine");
        this.Uc("ItemInventoryAssemblyLine");
        ((QbField) this.itemRef).HJ("ItemInventoryRef");
      }
    }

    public override string GetStartTag() {
      string tag = "<" + this.UW() + ">";
      return tag;
    }

    public override string GetEndTag() {
      string tag = "</" + this.UW() + ">";
      return tag;
    }

    /// <summary>
    /// Modify tags reuse the plain tags, so a modify request writes the same element name that UW()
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
