/*
 * Holds one journal line: line ID, debit-or-credit type, account, amount, memo, entity, class,
 * sales tax item and billable status, kept in a nine-entry field list. The start and end tags are
 * built from the line type, which is why JournalLines sets journalLineType to 1 or 2 before the
 * line is written. Modify requests use JournalLineMod whatever the type. The xml constructor
 * parses a fragment through LoadValue, and the getters and setters forward to the field objects.
 */
using System;

namespace DataAccess
{
  sealed class JournalLine : ElementBase, ICloneable
  {
    internal StringField memo;
    internal EnumField billableStatus;
    internal EnumField journalLineType;
    internal QbSpecialField account;
    internal QbSpecialField entity;
    internal QbSpecialField classRef;
    internal AmountField amount;
    internal QbSpecialField taxItem;

    /// <summary>
    /// The base gets Earnings as its name, but the tag overrides below build their names from the
    /// line type and constants, not from that name.
    /// </summary>
    public JournalLine()
      : base("Earnings", 1, 1, 2)
    {
    }

    public JournalLine(string xml)
      : this()
    {
      LoadValue(xml);
    }

    public object Clone() {
      // The clone gets copies of the nine field objects, in its field list in the same order, so
      // a setter called on either one leaves the other as it is.
      JournalLine clone = (JournalLine) MemberwiseClone();
      clone.txnLineId = (StringField) txnLineId.Copy();
      clone.journalLineType = (EnumField) this.journalLineType.Copy();
      clone.account = (QbSpecialField) this.account.Copy();
      clone.amount = (AmountField) this.amount.Copy();
      clone.memo = (StringField) this.memo.Copy();
      clone.entity = (QbSpecialField) this.entity.Copy();
      clone.classRef = (QbSpecialField) this.classRef.Copy();
      clone.taxItem = (QbSpecialField) this.taxItem.Copy();
      clone.billableStatus = (EnumField) this.billableStatus.Copy();
      ((FieldListBase) clone).fields = new QbField[] { clone.txnLineId, clone.journalLineType, clone.account, clone.amount, clone.memo,
        clone.entity, clone.classRef, clone.taxItem, clone.billableStatus };
      return clone;
    }

    internal protected override void InitializeFields()
    {
      txnLineId = new StringField(null, "", "LineId", "TxnLineID", 2, 0, 0);
      // The type starts at 0, which is neither of the registered values (Debit 1, Credit 2);
      // JournalLines' MergeLines assigns one of them.
      this.journalLineType = new EnumField(null, 0, "JournalLineType", "JournalLineType", 2, 1, 1, 2);
      this.account = new QbSpecialField(null, "", "Account", "AccountRef", 0, 1, 2);
      this.amount = new AmountField(null, "", "Amount", "Amount", 0, 1, 2);
      this.memo = new StringField(null, "", "Memo", "Memo", 1, 1, 2);
      this.entity = new QbSpecialField(null, "", "Entity", "EntityRef", 1, 1, 2);
      this.classRef = new QbSpecialField(null, "", "Class", "ClassRef", 1, 1, 2);
      this.billableStatus = new EnumField(null, 0, "BillableStatus", "BillableStatus", 1, 1, 2, 3);
      this.taxItem = new QbSpecialField(null, "", "TaxItem", "ItemSalesTaxRef", 1, 1, 2);
      this.taxItem.SetMinimumVersion("6.0");
      this.billableStatus.SetMinimumVersion("3.0");
      // Registers the three billable labels with codes 1 to 3. SetBillableStatus and
      // GetBillableStatus work through this same field with integers.
      this.billableStatus.AddValue("Billable", 1);
      this.billableStatus.AddValue("NotBillable", 2);
      this.billableStatus.AddValue("HasBeenBilled", 3);
      this.journalLineType.AddValue("Debit", 1);
      this.journalLineType.AddValue("Credit", 2);
      fieldCount = 0;
      QbField[] fields = new QbField[9];
      this.fields = fields;
      // txnLineId, the TxnLineID field, comes first and the line type second, both ahead of account and
      // amount.
      fields[fieldCount++] = txnLineId;
      fields[fieldCount++] = this.journalLineType;
      fields[fieldCount++] = this.account;
      fields[fieldCount++] = this.amount;
      fields[fieldCount++] = this.memo;
      fields[fieldCount++] = this.entity;
      fields[fieldCount++] = this.classRef;
      fields[fieldCount++] = this.taxItem;
      fields[fieldCount++] = this.billableStatus;
    }

    public override string GetStartTag() {
      string tag = "<" + this.GetLineElementName() + ">";
      return tag;
    }

    public override string GetEndTag() {
      string tag = "</" + this.GetLineElementName() + ">";
      return tag;
    }

    public override string GetModStartTag() {
      // The modify tag does not depend on journalLineType, unlike GetStartTag and GetEndTag.
      string tag = "<JournalLineMod>";
      return tag;
    }

    public override string GetModEndTag() {
      string tag = "</JournalLineMod>";
      return tag;
    }

    public override string GetLineElementName() {
      // The middle part comes from journalLineType.GetValue(), so the type has to be set before any tag
      // is built.
      string name = "Journal" + this.journalLineType.GetValue() + "Line";
      return name;
    }

    public string GetAccountValue()
    {
      // The Value getters for account, entity, class and tax item read through GetFullName, while the Name
      // getters read through GetListId.
      return this.account.GetFullName();
    }

    public string GetAccountName()
    {
      return this.account.GetListId();
    }

    public string GetAmount()
    {
      return this.amount.GetString();
    }

    public string GetMemo()
    {
      return this.memo.GetString();
    }

    public string GetEntityValue()
    {
      return this.entity.GetFullName();
    }

    public string GetEntityName()
    {
      return this.entity.GetListId();
    }

    public string GetClassValue()
    {
      return this.classRef.GetFullName();
    }

    public string GetClassName()
    {
      return this.classRef.GetListId();
    }

    public int GetBillableStatus()
    {
      return this.billableStatus.GetCode();
    }

    public string GetTaxItemName()
    {
      return this.taxItem.GetListId();
    }

    public string GetTaxItemValue()
    {
      return this.taxItem.GetFullName();
    }

    public void SetAccountRef(string value)
    {
      this.account.SetFullName(value);
    }

    public void SetAccountName(string value)
    {
      this.account.SetListId(value);
    }

    public void SetAmount(string value)
    {
      this.amount.SetAmount(value);
    }

    public void SetMemo(string value)
    {
      this.memo.SetString(value);
    }

    public void SetEntityRef(string value)
    {
      this.entity.SetFullName(value);
    }

    public void SetEntityName(string value)
    {
      this.entity.SetListId(value);
    }

    public void SetClassRef(string value)
    {
      this.classRef.SetFullName(value);
    }

    public void SetClassName(string value)
    {
      this.classRef.SetListId(value);
    }

    public void SetBillableStatus(int value)
    {
      this.billableStatus.SetCode(value);
    }

    public void SetTaxItemName(string value)
    {
      this.taxItem.SetListId(value);
    }

    public void SetTaxItemRef(string value)
    {
      this.taxItem.SetFullName(value);
    }
  }
}
