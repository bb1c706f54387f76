/*
 * Defines the journal entry transaction: identifiers, timestamps, date, reference number,
 * adjustment and currency flags, and a JournalLines collection. InitializeFields creates the field
 * objects and puts them in fixed slots of a 13-entry Fields array, with the lines last.
 * ApplyRequest hands a parsed document to the lines. ValidateVersion requires IsVersionAtLeast("6.0"), and
 * GetFieldUsage computes a usage only for field 5, from IsVersionAtLeast("2.0"). The getters and setters forward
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
      this.txnId = new StringField(this, "", "Id", "TxnID", 2, 0, 0);
      this.editSequence = new StringField(this, "", "EditSequence", "EditSequence", 2, 0, 0);
      this.transactionNumber = new IntegerField(this, 0, "TransactionNumber", "TxnNumber", 2, 2, 0);
      this.refNumber = new StringField(this, "", "RefNumber", "RefNumber", 1, 1, 2, 20);
      this.transactionDate = new DateField(this, "", "TransactionDate", "TxnDate", 3, 2, 2);
      this.timeCreated = new StringField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
      this.timeModified = new StringField(this, "", "TimeModified", "TimeModified", 2, 2, 0);
      // The lines get 0, 1 and 2 as their query, add and modify usages, in the order of
      // JournalLines' constructor parameters.
      this.journalLines = new JournalLines(this, 0, 1, 2);
      this.isAdjustment = new BoolIntField(this, 0, "Adjustment", "IsAdjustment", 1, 1, 2);
      this.isHomeCurrencyAdjustment = new BoolField(this, false, "IsHomeCurrencyAdjustment", "IsHomeCurrencyAdjustment", 1, 2, 2);
      this.isAmountsEnteredInHomeCurrency = new BoolField(this, false, "IsAmountsEnteredInHomeCurrency", "IsAmountsEnteredInHomeCurrency", 1, 1, 2);
      exchangeRate = new QuantityField(this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);
      this.currency = new QbSpecialField(this, "", "Currency", "CurrencyRef", 1, 1, 2);
      this.isHomeCurrencyAdjustment.SetMinimumVersion("8.0");
      this.isAmountsEnteredInHomeCurrency.SetMinimumVersion("8.0");
      exchangeRate.SetMinimumVersion("8.0");
      this.currency.SetMinimumVersion("8.0");
      this.isAdjustment.SetMinimumVersion("3.0");
      // Slots are assigned out of textual order. The resulting order is ID, created, modified,
      // edit sequence, number, date, reference number, adjustment, home-currency adjustment,
      // amounts-in-home-currency, currency, exchangeRate and lines, and all 13 slots are filled.
      Fields[0] = this.txnId;
      Fields[1] = this.timeCreated;
      Fields[2] = this.timeModified;
      Fields[3] = this.editSequence;
      Fields[4] = this.transactionNumber;
      Fields[6] = this.refNumber;
      Fields[5] = this.transactionDate;
      Fields[7] = this.isAdjustment;
      Fields[12] = this.journalLines;
      Fields[10] = this.currency;
      Fields[11] = exchangeRate;
      Fields[9] = this.isAmountsEnteredInHomeCurrency;
      Fields[8] = this.isHomeCurrencyAdjustment;
    }

    public JournalEntryTransaction(object source, object owner)
      : base(owner)
    {
      // source is set only for a JournalSourceTxn source; any other source leaves it as the base set
      // it.
      bool isJournalSource = source is JournalSourceTxn;
      if (isJournalSource) {
        base.source = (JournalSourceTxn) source;
      }
      this.InitializeFields();
    }

    public string GetId()
    {
      return this.txnId.GetString();
    }

    public string GetRefNumber()
    {
      return this.refNumber.GetString();
    }

    public string GetTransactionDate()
    {
      return this.transactionDate.GetString();
    }

    public int GetIsAdjustment()
    {
      return this.isAdjustment.GetFlag();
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
      this.isAdjustment.SetFlag(value);
    }

    public void SetTransactionDate(string value)
    {
      this.transactionDate.SetString(value);
    }

    public void SetRefNumber(string value)
    {
      this.refNumber.SetString(value);
    }

    internal protected override void ApplyRequest(QbXmlDocument document)
    {
      // Only the lines read the document here; the other fields are not filled by this method.
      this.journalLines.ReadLines(document);
    }

    internal protected override int GetFieldUsage(int field, int usage)
    {
      // Field 5 is the slot that holds transactionDate. Its usage is 1 when IsVersionAtLeast("2.0") holds and 0
      // otherwise. Any other field number throws QbException 904.
      switch (field) {
        case 5:
          bool supported = this.IsVersionAtLeast("2.0");
          return supported ? 1 : 0;
        default:
          throw new QbException(904, "Internal error: Unknown usage for field " + (object) field);
      }
    }

    internal protected override void ValidateVersion()
    {
      // Throws QbException 752 whenever IsVersionAtLeast("6.0") is false, whatever the request.
      bool supported = this.IsVersionAtLeast("6.0");
      if (!supported) {
        throw new QbException(752, "QBXMLVersion must be 6.0 or higher to modify Journal Entry transactions.");
      }
    }
  }
}
