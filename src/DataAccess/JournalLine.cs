/*
 * Holds one journal line: line ID, debit-or-credit type, account, amount, memo, entity, class,
 * sales tax item and billable status, kept in a nine-entry field list. The start and end tags are
 * built from the line type, which is why JournalLines sets journalLineType to 1 or 2 before the
 * line is written. Modify requests use JournalLineMod whatever the type. The xml constructor
 * parses a fragment through UM, and the getters and setters forward to the field objects.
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
      UM(xml);
    }

    public object Clone() {
      // The clone gets copies of the nine field objects, in its field list in the same order, so
      // a setter called on either one leaves the other as it is.
      JournalLine clone = (JournalLine) MemberwiseClone();
      clone.cyd = (StringField) cyd.Copy();
      clone.journalLineType = (EnumField) this.journalLineType.Copy();
      clone.account = (QbSpecialField) this.account.Copy();
      clone.amount = (AmountField) this.amount.Copy();
      clone.memo = (StringField) this.memo.Copy();
      clone.entity = (QbSpecialField) this.entity.Copy();
      clone.classRef = (QbSpecialField) this.classRef.Copy();
      clone.taxItem = (QbSpecialField) this.taxItem.Copy();
      clone.billableStatus = (EnumField) this.billableStatus.Copy();
      ((FieldListBase) clone).L = new QbField[] { clone.cyd, clone.journalLineType, clone.account, clone.amount, clone.memo,
        clone.entity, clone.classRef, clone.taxItem, clone.billableStatus };
      return clone;
    }

    internal protected override void InitializeFields()
    {
      cyd = new StringField((QbMessageBase) null, "", "LineId", "TxnLineID", 2, 0, 0);
      // The type starts at 0, which is neither of the registered values (Debit 1, Credit 2);
      // JournalLines' MergeLines assigns one of them.
      this.journalLineType = new EnumField((QbMessageBase) null, 0, "JournalLineType", "JournalLineType", 2, 1, 1, 2);
      this.account = new QbSpecialField((QbMessageBase) null, "", "Account", "AccountRef", 0, 1, 2);
      this.amount = new AmountField((QbMessageBase) null, "", "Amount", "Amount", 0, 1, 2);
      this.memo = new StringField((QbMessageBase) null, "", "Memo", "Memo", 1, 1, 2);
      this.entity = new QbSpecialField((QbMessageBase) null, "", "Entity", "EntityRef", 1, 1, 2);
      this.classRef = new QbSpecialField((QbMessageBase) null, "", "Class", "ClassRef", 1, 1, 2);
      this.billableStatus = new EnumField((QbMessageBase) null, 0, "BillableStatus", "BillableStatus", 1, 1, 2, 3);
      this.taxItem = new QbSpecialField((QbMessageBase) null, "", "TaxItem", "ItemSalesTaxRef", 1, 1, 2);
      this.taxItem.Ht("6.0");
      this.billableStatus.Ht("3.0");
      // Registers the three billable labels with codes 1 to 3. SetBillableStatus and
      // GetBillableStatus work through this same field with integers.
      this.billableStatus.Sa("Billable", 1);
      this.billableStatus.Sa("NotBillable", 2);
      this.billableStatus.Sa("HasBeenBilled", 3);
      this.journalLineType.Sa("Debit", 1);
      this.journalLineType.Sa("Credit", 2);
      cyc = 0;
      QbField[] fields = new QbField[9];
      ((FieldListBase) this).L = fields;
      // cyd, the TxnLineID field, comes first and the line type second, both ahead of account and
      // amount.
      fields[cyc++] = (QbField) cyd;
      fields[cyc++] = (QbField) this.journalLineType;
      fields[cyc++] = (QbField) this.account;
      fields[cyc++] = (QbField) this.amount;
      fields[cyc++] = (QbField) this.memo;
      fields[cyc++] = (QbField) this.entity;
      fields[cyc++] = (QbField) this.classRef;
      fields[cyc++] = (QbField) this.taxItem;
      fields[cyc++] = (QbField) this.billableStatus;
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
      // The middle part comes from journalLineType.Ux(), so the type has to be set before any tag
      // is built.
      string name = "Journal" + this.journalLineType.Ux() + "Line";
      return name;
    }

    public string GetAccountValue()
    {
      // The Value getters for account, entity, class and tax item read through Ht, while the Name
      // getters read through HL.
      return this.account.Ht();
    }

    public string GetAccountName()
    {
      return this.account.HL();
    }

    public string GetAmount()
    {
      return this.amount.HL();
    }

    public string GetMemo()
    {
      return this.memo.HL();
    }

    public string GetEntityValue()
    {
      return this.entity.Ht();
    }

    public string GetEntityName()
    {
      return this.entity.HL();
    }

    public string GetClassValue()
    {
      return this.classRef.Ht();
    }

    public string GetClassName()
    {
      return this.classRef.HL();
    }

    public int GetBillableStatus()
    {
      return this.billableStatus.HL();
    }

    public string GetTaxItemName()
    {
      return this.taxItem.HL();
    }

    public string GetTaxItemValue()
    {
      return this.taxItem.Ht();
    }

    public void SetAccountRef(string value)
    {
      this.account.HR(value);
    }

    public void SetAccountName(string value)
    {
      this.account.HJ(value);
    }

    public void SetAmount(string value)
    {
      this.amount.HK(value);
    }

    public void SetMemo(string value)
    {
      this.memo.Hi(value);
    }

    public void SetEntityRef(string value)
    {
      this.entity.HR(value);
    }

    public void SetEntityName(string value)
    {
      this.entity.HJ(value);
    }

    public void SetClassRef(string value)
    {
      this.classRef.HR(value);
    }

    public void SetClassName(string value)
    {
      this.classRef.HJ(value);
    }

    public void SetBillableStatus(int value)
    {
      this.billableStatus.HJ(value);
    }

    public void SetTaxItemName(string value)
    {
      this.taxItem.HJ(value);
    }

    public void SetTaxItemRef(string value)
    {
      this.taxItem.HR(value);
    }
  }
}
