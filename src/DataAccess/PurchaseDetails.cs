/*
 * Holds an item's purchase cost, description, date, preferred vendor and three account references,
 * each in its own field object that has this instance as its owner. The getters and setters only
 * forward to those objects. Vendor and account names are set through HJ and read through HL,
 * references are set through HR and read through Ht, and the Value getters read through Ux.
 * Description, date and cost are set through UM and read through HL. The class derives from no
 * field-list base, so it keeps no ordered field array.
 */
using System;

namespace DataAccess
{
  sealed class PurchaseDetails : ICloneable
  {
    /// <summary>
    /// All seven fields start null and are replaced in the constructor, so every getter and setter
    /// finds a field object in place.
    /// </summary>
    internal AmountField cost = (AmountField) null;
    internal StringField description = (StringField) null;
    internal DateField date = (DateField) null;
    internal QbSpecialField preferredVendor = (QbSpecialField) null;
    internal QbSpecialField expenseAccount = (QbSpecialField) null;
    internal QbSpecialField cogsAccount = (QbSpecialField) null;
    internal QbSpecialField assetAccount = (QbSpecialField) null;

    public PurchaseDetails()
    {
      // Every field gets N/A as its second name, and only expenseAccount passes 2 instead of 0 as
      // its middle number.
      this.date = new DateField((object) this, "", "PurchaseDate", "N/A", 0, 0, 2);
      this.cost = new AmountField((object) this, "", "PurchaseCost", "N/A", 0, 0, 2);
      this.description = new StringField((object) this, "", "PurchaseDescription", "N/A", 0, 0, 2);
      this.preferredVendor = new QbSpecialField(this, "", "PurchasePreferredVendor", "N/A", 0, 0, 2);
      this.expenseAccount = new QbSpecialField(this, "", "PurchaseExpenseAccount", "N/A", 0, 2, 2);
      this.cogsAccount = new QbSpecialField(this, "", "PurchaseCOGSAccount", "N/A", 0, 0, 2);
      this.assetAccount = new QbSpecialField(this, "", "PurchaseAssetAccount", "N/A", 0, 0, 2);
    }

    public string GetCost()
    {
      return this.cost.HL();
    }

    public string GetDate()
    {
      return this.date.HL();
    }

    public string GetDescription()
    {
      return this.description.HL();
    }

    public string GetAssetAccountName()
    {
      return this.assetAccount.HL();
    }

    public string GetAssetAccountRef()
    {
      return this.assetAccount.Ht();
    }

    public string GetCogsAccountName()
    {
      return this.cogsAccount.HL();
    }

    public string GetCogsAccountRef()
    {
      return this.cogsAccount.Ht();
    }

    public string GetExpenseAccountName()
    {
      return this.expenseAccount.HL();
    }

    public string GetExpenseAccountRef()
    {
      return this.expenseAccount.Ht();
    }

    public string GetVendorName()
    {
      return this.preferredVendor.HL();
    }

    public string GetVendorRef()
    {
      return this.preferredVendor.Ht();
    }

    public void SetAssetAccountName(string value)
    {
      this.assetAccount.HJ(value);
    }

    public void SetAssetAccountRef(string value)
    {
      this.assetAccount.HR(value);
    }

    public void SetCogsAccountName(string value)
    {
      this.cogsAccount.HJ(value);
    }

    public void SetCogsAccountRef(string value)
    {
      this.cogsAccount.HR(value);
    }

    public void SetExpenseAccountName(string value)
    {
      this.expenseAccount.HJ(value);
    }

    public void SetExpenseAccountRef(string value)
    {
      this.expenseAccount.HR(value);
    }

    public void SetVendorName(string value)
    {
      this.preferredVendor.HJ(value);
    }

    public void SetVendorRef(string value)
    {
      this.preferredVendor.HR(value);
    }

    public void SetDescription(string value)
    {
      this.description.UM(value);
    }

    public void SetDate(string value)
    {
      this.date.UM(value);
    }

    public void SetCost(string value)
    {
      this.cost.UM(value);
    }

    public string GetAssetAccountValue()
    {
      return this.assetAccount.Ux();
    }

    public string GetCogsAccountValue()
    {
      return this.cogsAccount.Ux();
    }

    public string GetExpenseAccountValue()
    {
      return this.expenseAccount.Ux();
    }

    public string GetVendorValue()
    {
      return this.preferredVendor.Ux();
    }

    public object Clone() {
      // The clone gets copies of the seven field objects, so a setter called on the clone leaves
      // the original as it is.
      PurchaseDetails clone = (PurchaseDetails) this.MemberwiseClone();
      clone.cost = (AmountField) this.cost.Copy();
      clone.description = (StringField) this.description.Copy();
      clone.date = (DateField) this.date.Copy();
      clone.preferredVendor = (QbSpecialField) this.preferredVendor.Copy();
      clone.expenseAccount = (QbSpecialField) this.expenseAccount.Copy();
      clone.cogsAccount = (QbSpecialField) this.cogsAccount.Copy();
      clone.assetAccount = (QbSpecialField) this.assetAccount.Copy();
      return clone;
    }
  }
}
