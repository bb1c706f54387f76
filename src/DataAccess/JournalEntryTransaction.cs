/*
 * Defines the journal entry transaction: identifiers, timestamps, date, reference number,
 * adjustment and currency flags, and a JournalLines collection. InitializeFields creates the field
 * objects and puts them in fixed slots of a 13-entry Fields array, with the lines last.
 * ApplyRequest hands a parsed document to the lines. ValidateVersion requires UB("6.0"), and
 * GetFieldUsage computes a usage only for field 5, from UB("2.0"). The getters and setters forward
 * to the individual field objects.
 */
namespace DataAccess
{
  sealed class JournalEntryTransaction : QbReportRequest
  {
    internal StringField txnId;
    internal IntegerField transactionNumber;
    internal StringField timeCreated;
    internal StringField timeModified;
    internal StringField editSequence;
    internal DateField transactionDate;
    internal StringField refNumber;
    internal JournalLines journalLines;
    internal BoolIntField isAdjustment;
    internal BoolField isAmountsEnteredInHomeCurrency;
    internal BoolField isHomeCurrencyAdjustment;
    internal QbSpecialField currency;

    internal override string GetTransactionName() {
      string name = "JournalEntry";
      return name;
    }

    internal override int GetLastFieldIndex() {
      // Both index getters return -1, so no trailing slot range is recorded for this transaction.
      int index = -1;
      return index;
    }

    internal override int GetFirstFieldIndex() {
      int index = -1;
      return index;
    }

    internal protected override void InitializeFields()
    {
      Fields = (QbField[]) new QbField[13];
      // The count is set to the full 13 at the start because the slots below are filled by
      // explicit index, not by incrementing FieldCount.
      FieldCount = 13;
      this.txnId = new StringField((QbMessageBase) this, "", "Id", "TxnID", 2, 0, 0);
      this.editSequence = new StringField((QbMessageBase) this, "", "EditSequence", "EditSequence", 2, 0, 0);
      this.transactionNumber = new IntegerField((QbMessageBase) this, 0, "TransactionNumber", "TxnNumber", 2, 2, 0);
      this.refNumber = new StringField((QbMessageBase) this, "", "RefNumber", "RefNumber", 1, 1, 2, 20);
      this.transactionDate = new DateField((QbMessageBase) this, "", "TransactionDate", "TxnDate", 3, 2, 2);
      this.timeCreated = new StringField((QbMessageBase) this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
      this.timeModified = new StringField((QbMessageBase) this, "", "TimeModified", "TimeModified", 2, 2, 0);
      // The lines get 0, 1 and 2 as their query, add and modify usages, in the order of
      // JournalLines' constructor parameters.
      this.journalLines = new JournalLines((object) this, 0, 1, 2);
      this.isAdjustment = new BoolIntField((QbMessageBase) this, 0, "Adjustment", "IsAdjustment", 1, 1, 2);
      this.isHomeCurrencyAdjustment = new BoolField((QbMessageBase) this, false, "IsHomeCurrencyAdjustment", "IsHomeCurrencyAdjustment", 1, 2, 2);
      this.isAmountsEnteredInHomeCurrency = new BoolField((QbMessageBase) this, false, "IsAmountsEnteredInHomeCurrency", "IsAmountsEnteredInHomeCurrency", 1, 1, 2);
      czd = new QuantityField((QbMessageBase) this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);
      this.currency = new QbSpecialField((QbMessageBase) this, "", "Currency", "CurrencyRef", 1, 1, 2);
      this.isHomeCurrencyAdjustment.Ht("8.0");
      this.isAmountsEnteredInHomeCurrency.Ht("8.0");
      czd.Ht("8.0");
      this.currency.Ht("8.0");
      this.isAdjustment.Ht("3.0");
      // Slots are assigned out of textual order. The resulting order is ID, created, modified,
      // edit sequence, number, date, reference number, adjustment, home-currency adjustment,
      // amounts-in-home-currency, currency, czd and lines, and all 13 slots are filled.
      Fields[0] = (QbField) this.txnId;
      Fields[1] = (QbField) this.timeCreated;
      Fields[2] = (QbField) this.timeModified;
      Fields[3] = (QbField) this.editSequence;
      Fields[4] = (QbField) this.transactionNumber;
      Fields[6] = (QbField) this.refNumber;
      Fields[5] = (QbField) this.transactionDate;
      Fields[7] = (QbField) this.isAdjustment;
      Fields[12] = (QbField) this.journalLines;
      Fields[10] = (QbField) this.currency;
      Fields[11] = (QbField) czd;
      Fields[9] = (QbField) this.isAmountsEnteredInHomeCurrency;
      Fields[8] = (QbField) this.isHomeCurrencyAdjustment;
    }

    public JournalEntryTransaction(object source, object owner)
      : base(owner)
    {
      // cvv is set only for a JournalSourceTxn source; any other source leaves it as the base set
      // it.
      bool isJournalSource = source is JournalSourceTxn;
      if (isJournalSource) {
        cvv = (JournalSourceTxn) source;
      }
      this.InitializeFields();
    }

    public string GetId()
    {
      return this.txnId.HL();
    }

    public string GetRefNumber()
    {
      return this.refNumber.HL();
    }

    public string GetTransactionDate()
    {
      return this.transactionDate.HL();
    }

    public int GetIsAdjustment()
    {
      return this.isAdjustment.HL();
    }

    public ObjectList GetJournalDebitLines()
    {
      return this.journalLines.GetDebitLines();
    }

    public ObjectList GetJournalCreditLines()
    {
      return this.journalLines.GetCreditLines();
    }

    public void SetIsAdjustment(int value)
    {
      this.isAdjustment.HJ(value);
    }

    public void SetTransactionDate(string value)
    {
      this.transactionDate.Hi(value);
    }

    public void SetRefNumber(string value)
    {
      this.refNumber.Hi(value);
    }

    internal protected override void ApplyRequest(QbXmlDocument document)
    {
      // Only the lines read the document here; the other fields are not filled by this method.
      this.journalLines.Uo(document);
    }

    internal protected override int GetFieldUsage(int field, int usage)
    {
      // Field 5 is the slot that holds transactionDate. Its usage is 1 when UB("2.0") holds and 0
      // otherwise. Any other field number throws QbException 904.
      switch (field) {
        case 5:
          bool supported = ((QbMessageBase) this).UB("2.0");
          return supported ? 1 : 0;
        default:
          throw new QbException(904, "Internal error: Unknown usage for field " + (object) field);
      }
    }

    internal protected override void ValidateVersion()
    {
      // Throws QbException 752 whenever UB("6.0") is false, whatever the request.
      bool supported = ((QbMessageBase) this).UB("6.0");
      if (!supported) {
        throw new QbException(752, "QBXMLVersion must be 6.0 or higher to modify Journal Entry transactions.");
      }
    }
  }
}
