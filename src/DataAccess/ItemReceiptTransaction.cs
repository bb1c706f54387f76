/*
 * Defines an item receipt transaction on top of LinkedTransactionBase, adding a total amount, a
 * transaction date, a LinkToTxnID value and a list of linked transactions. InitializeFields fills
 * an ordered array of 18 fields that mixes base-class fields with its own. It also records the
 * slots where the trailing group starts and ends, which GetFirstFieldIndex and GetLastFieldIndex
 * report. No version check is made for this transaction.
 */
using System.Data.RSSBus.QuickBooks;

namespace DataAccess
{
  sealed class ItemReceiptTransaction : LinkedTransactionBase
  {
    private StringField linkToTxnId = (StringField) null;
    private int lastFieldIndex = -1;
    private int firstFieldIndex = -1;

    internal override string GetTransactionName() {
      string name = "ItemReceipt";
      return name;
    }

    internal override int GetLastFieldIndex() {
      int index = this.lastFieldIndex;
      return index;
    }

    internal override int GetFirstFieldIndex() {
      int index = this.firstFieldIndex;
      return index;
    }

    public ItemReceiptTransaction(object source, object owner)
      : base(owner)
    {
      // base.source is set only when source is a ReceiptSourceTxn; any other source, null included, leaves
      // base.source as the base set it.
      bool isReceiptSource = source is ReceiptSourceTxn;
      if (isReceiptSource) {
        base.source = (ReceiptSourceTxn) source;
      }
      this.InitializeFields();
    }

    internal protected override void InitializeFields()
    {
      // The base runs first because the array below also holds base fields such as txnNumber, currencyRef and
      // externalGuid.
      base.InitializeFields();
      totalAmount = new AmountField(this, "", "TotalAmount", "TotalAmount", 2, 2, 0);
      txnDate = new DateField(this, "", "TransactionDate", "TxnDate", 1, 1, 2);
      this.linkToTxnId = new StringField(this, "", "LinkToTxnID", "LinkToTxnID", 1, 2, 2);
      linkedTxn = new LinkedTxnField(this, "LinkedTxn", "", "LinkedTxn", "", 2, 2, 0);
      FieldCount = 0;
      Fields = new QbField[18];
      Fields[FieldCount++] = this.txnId;
      Fields[FieldCount++] = this.timeCreated;
      Fields[FieldCount++] = this.timeModified;
      Fields[FieldCount++] = this.editSequence;
      Fields[FieldCount++] = txnNumber;
      Fields[FieldCount++] = base.vendorRef;
      Fields[FieldCount++] = base.apAccountRef;
      Fields[FieldCount++] = txnDate;
      Fields[FieldCount++] = totalAmount;
      Fields[FieldCount++] = currencyRef;
      Fields[FieldCount++] = this.refNumber;
      Fields[FieldCount++] = this.memo;
      Fields[FieldCount++] = this.linkToTxnId;
      Fields[FieldCount++] = linkedTxn;
      Fields[FieldCount++] = externalGuid;
      Fields[FieldCount++] = this.expenseLines;
      // This index is taken after LinkedBase's expenseLines lands in slot 15, so firstFieldIndex is 15. itemLines
      // and itemGroupLines then fill 16 and 17, which makes lastFieldIndex 17 and uses all 18 slots.
      this.firstFieldIndex = FieldCount - 1;
      Fields[FieldCount++] = itemLines;
      Fields[FieldCount++] = itemGroupLines;
      this.lastFieldIndex = FieldCount - 1;
    }

    public void SetLinkToTxnId(string value)
    {
      this.linkToTxnId.SetString(value);
    }

    public ObjectList GetLinkedTxn()
    {
      return linkedTxn.GetLinks();
    }

    /// <summary>
    /// Left empty, so no version requirement is enforced for item receipts.
    /// </summary>
    internal protected override void ValidateVersion()
    {
    }
  }
}
