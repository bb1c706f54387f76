/*
 * Holds an item's purchase cost, description, date, preferred vendor and three account references,
 * each in its own field object that has this instance as its owner. The getters and setters only
 * forward to those objects. Vendor and account names are set through SetListId and read through GetListId,
 * references are set through SetFullName and read through GetFullName, and the Value getters read through GetValue.
 * Description, date and cost are set through LoadValue and read through GetString. The class derives from no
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
      this.date = new DateField(this, "", "PurchaseDate", "N/A", 0, 0, 2);
      this.cost = new AmountField(this, "", "PurchaseCost", "N/A", 0, 0, 2);
      this.description = new StringField(this, "", "PurchaseDescription", "N/A", 0, 0, 2);
      this.preferredVendor = new QbSpecialField(this, "", "PurchasePreferredVendor", "N/A", 0, 0, 2);
      this.expenseAccount = new QbSpecialField(this, "", "PurchaseExpenseAccount", "N/A", 0, 2, 2);
      this.cogsAccount = new QbSpecialField(this, "", "PurchaseCOGSAccount", "N/A", 0, 0, 2);
      this.assetAccount = new QbSpecialField(this, "", "PurchaseAssetAccount", "N/A", 0, 0, 2);
    }

    public string GetCost()
    {
      return this.cost.GetString();
    }

    public string GetDate()
    {
      return this.date.GetString();
    }

    public string GetDescription()
    {
      return this.description.GetString();
    }

    public string GetAssetAccountName()
    {
      return this.assetAccount.GetListId();
    }

    public string GetAssetAccountRef()
    {
      return this.assetAccount.GetFullName();
    }

    public string GetCogsAccountName()
    {
      return this.cogsAccount.GetListId();
    }

    public string GetCogsAccountRef()
    {
      return this.cogsAccount.GetFullName();
    }

    public string GetExpenseAccountName()
    {
      return this.expenseAccount.GetListId();
    }

    public string GetExpenseAccountRef()
    {
      return this.expenseAccount.GetFullName();
    }

    public string GetVendorName()
    {
      return this.preferredVendor.GetListId();
    }

    public string GetVendorRef()
    {
      return this.preferredVendor.GetFullName();
    }

    public void SetAssetAccountName(string value)
    {
      this.assetAccount.SetListId(value);
    }

    public void SetAssetAccountRef(string value)
    {
      this.assetAccount.SetFullName(value);
    }

    public void SetCogsAccountName(string value)
    {
      this.cogsAccount.SetListId(value);
    }

    public void SetCogsAccountRef(string value)
    {
      this.cogsAccount.SetFullName(value);
    }

    public void SetExpenseAccountName(string value)
    {
      this.expenseAccount.SetListId(value);
    }

    public void SetExpenseAccountRef(string value)
    {
      this.expenseAccount.SetFullName(value);
    }

    public void SetVendorName(string value)
    {
      this.preferredVendor.SetListId(value);
    }

    public void SetVendorRef(string value)
    {
      this.preferredVendor.SetFullName(value);
    }

    public void SetDescription(string value)
    {
      this.description.LoadValue(value);
    }

    public void SetDate(string value)
    {
      this.date.LoadValue(value);
    }

    public void SetCost(string value)
    {
      this.cost.LoadValue(value);
    }

    public string GetAssetAccountValue()
    {
      return this.assetAccount.GetValue();
    }

    public string GetCogsAccountValue()
    {
      return this.cogsAccount.GetValue();
    }

    public string GetExpenseAccountValue()
    {
      return this.expenseAccount.GetValue();
    }

    public string GetVendorValue()
    {
      return this.preferredVendor.GetValue();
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
