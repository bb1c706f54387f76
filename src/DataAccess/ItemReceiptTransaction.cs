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
      // cvv is set only when source is a ReceiptSourceTxn; any other source, null included, leaves
      // cvv as the base set it.
      bool isReceiptSource = source is ReceiptSourceTxn;
      if (isReceiptSource) {
        cvv = (ReceiptSourceTxn) source;
      }
      this.InitializeFields();
    }

    internal protected override void InitializeFields()
    {
      // The base runs first because the array below also holds base fields such as czx, daf and
      // dae.
      base.InitializeFields();
      czz = new AmountField((QbMessageBase) this, "", "TotalAmount", "TotalAmount", 2, 2, 0);
      czy = new DateField((QbMessageBase) this, "", "TransactionDate", "TxnDate", 1, 1, 2);
      this.linkToTxnId = new StringField((QbMessageBase) this, "", "LinkToTxnID", "LinkToTxnID", 1, 2, 2);
      cyz = new LinkedTxnField((QbMessageBase) this, "LinkedTxn", "", "LinkedTxn", "", 2, 2, 0);
      FieldCount = 0;
      Fields = new QbField[18];
      Fields[FieldCount++] = (QbField) ((TransactionCoreBase) this).L;
      Fields[FieldCount++] = (QbField) ((TransactionCoreBase) this).t;
      Fields[FieldCount++] = (QbField) this.S;
      Fields[FieldCount++] = (QbField) this.U;
      Fields[FieldCount++] = (QbField) czx;
      Fields[FieldCount++] = (QbField) base.L;
      Fields[FieldCount++] = (QbField) base.t;
      Fields[FieldCount++] = (QbField) czy;
      Fields[FieldCount++] = (QbField) czz;
      Fields[FieldCount++] = (QbField) daf;
      Fields[FieldCount++] = (QbField) this.K;
      Fields[FieldCount++] = (QbField) this.H;
      Fields[FieldCount++] = (QbField) this.linkToTxnId;
      Fields[FieldCount++] = (QbField) cyz;
      Fields[FieldCount++] = (QbField) dae;
      Fields[FieldCount++] = (QbField) ((LinkedBase) this).L;
      // This index is taken after LinkedBase's L lands in slot 15, so firstFieldIndex is 15. dad
      // and dac then fill 16 and 17, which makes lastFieldIndex 17 and uses all 18 slots.
      this.firstFieldIndex = FieldCount - 1;
      Fields[FieldCount++] = (QbField) dad;
      Fields[FieldCount++] = (QbField) dac;
      this.lastFieldIndex = FieldCount - 1;
    }

    public void SetLinkToTxnId(string value)
    {
      this.linkToTxnId.HN(value);
    }

    public ObjectList GetLinkedTxn()
    {
      return cyz.Ue();
    }

    /// <summary>
    /// Left empty, so no version requirement is enforced for item receipts.
    /// </summary>
    internal protected override void ValidateVersion()
    {
    }
  }
}
