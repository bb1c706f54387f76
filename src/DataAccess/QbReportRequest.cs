/*
 * The requests of one QuickBooks transaction kind (GetTransactionName): a journal entry, or a
 * transaction with a vendor, lines and linked transactions such as an item receipt. The subclass
 * puts its fields in Fields; an add, modify, get (a query by TxnID) or query is then built from
 * them, and a reply loads them afresh, the lines through ApplyRequest.
 */
namespace DataAccess
{
	internal abstract class QbReportRequest : QbRequestBase
	{
		/// <summary>The exchange rate of a transaction in a foreign currency.</summary>
		internal QuantityField exchangeRate;

		protected QbReportRequest(object owner) : base(owner)
		{
		}

		internal abstract string GetTransactionName();

		/// <summary>The slots of the trailing group of fields, -1 where there is none.</summary>
		internal abstract int GetFirstFieldIndex();

		internal abstract int GetLastFieldIndex();

		protected internal abstract void InitializeFields();

		/// <summary>Checks that the QBXML version can modify this kind.</summary>
		protected internal abstract void ValidateVersion();

		/// <summary>Reads what the fields do not from the reply, such as the lines.</summary>
		protected internal virtual void ApplyRequest(QbXmlDocument document)
		{
		}

		/// <summary>The usage of a field that depends on the request.</summary>
		protected internal virtual int GetFieldUsage(int field, int usage)
		{
			return base.ThrowSpecialUsage(field, usage);
		}

		internal override string EntityName()
		{
			return this.GetTransactionName();
		}

		internal override string GetOpenTag()
		{
			return "<" + this.EntityName() + "QueryRq><TxnID>";
		}

		internal override string GetCloseTag()
		{
			return "</TxnID></" + this.EntityName() + "QueryRq>";
		}

		internal override string QueryOpenTag()
		{
			return "<" + this.EntityName() + "QueryRq>";
		}

		internal override string QueryCloseTag()
		{
			return "</" + this.EntityName() + "QueryRq>";
		}

		protected internal override void ClearFieldState()
		{
			this.InitializeFields();
		}

		protected internal override void OnResponseParsed(QbXmlDocument document)
		{
			this.ApplyRequest(document);
		}

		protected internal override int ThrowSpecialUsage(int field, int flags)
		{
			return this.GetFieldUsage(field, flags);
		}

		protected internal override void ThrowUpdateUnsupported()
		{
			this.ValidateVersion();
		}
	}

	/// <summary>The fields every transaction has: TxnID, TimeCreated, TimeModified, EditSequence and TxnNumber.</summary>
	internal abstract class TransactionCoreBase : QbReportRequest
	{
		internal StringField txnId;
		internal StringField timeCreated;
		internal StringField timeModified;
		internal StringField editSequence;
		internal IntegerField txnNumber;

		protected TransactionCoreBase(object owner) : base(owner)
		{
		}

		protected internal override void InitializeFields()
		{
			this.txnId = new StringField(this, "", "Id", "TxnID", 2, 0, 0);
			this.timeCreated = new StringField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
			this.timeModified = new StringField(this, "", "TimeModified", "TimeModified", 2, 2, 0);
			this.editSequence = new StringField(this, "", "EditSequence", "EditSequence", 2, 0, 0);
			this.txnNumber = new IntegerField(this, 0, "TransactionNumber", "TxnNumber", 2, 2, 0);
		}
	}

	/// <summary>A transaction with expense lines.</summary>
	internal abstract class LinkedBase : TransactionCoreBase
	{
		internal ItemLineList expenseLines;

		protected LinkedBase(object owner) : base(owner)
		{
		}

		protected internal override void InitializeFields()
		{
			base.InitializeFields();
			this.expenseLines = new ItemLineList(this, "ExpenseLine", "", "ExpenseLineRet", "", 1, 1, 2);
		}
	}

	/// <summary>
	/// A transaction with a vendor and payables account, a date, total, currency,
	/// reference number, memo, linked transactions, an external GUID and item and item
	/// group lines besides the expense lines.
	/// </summary>
	internal abstract class LinkedTransactionBase : LinkedBase
	{
		internal QbSpecialField vendorRef;
		internal QbSpecialField apAccountRef;
		internal DateField txnDate;
		internal AmountField totalAmount;
		internal QbSpecialField currencyRef;
		internal StringField refNumber;
		internal StringField memo;
		internal LinkedTxnField linkedTxn;
		internal StringField externalGuid;
		internal ItemLineList itemLines;
		internal ItemLineList itemGroupLines;

		protected LinkedTransactionBase(object owner) : base(owner)
		{
		}

		protected internal override void InitializeFields()
		{
			base.InitializeFields();
			this.vendorRef = new QbSpecialField(this, "", "Vendor", "VendorRef", 0, 1, 2);
			this.apAccountRef = new QbSpecialField(this, "", "APAccount", "APAccountRef", 1, 1, 2);
			this.txnDate = new DateField(this, "", "TransactionDate", "TxnDate", 1, 1, 2);
			this.totalAmount = new AmountField(this, "", "TotalAmount", "TotalAmount", 2, 2, 0);
			this.currencyRef = new QbSpecialField(this, "", "Currency", "CurrencyRef", 2, 2, 0);
			this.refNumber = new StringField(this, "", "RefNumber", "RefNumber", 1, 1, 2);
			this.memo = new StringField(this, "", "Memo", "Memo", 1, 1, 2);
			this.linkedTxn = new LinkedTxnField(this, "LinkedTxn", "", "LinkedTxn", "", 2, 2, 0);
			this.externalGuid = new StringField(this, "", "ExternalGUID", "ExternalGUID", 1, 2, 2);
			this.itemLines = new ItemLineList(this, "ItemLine", "", "ItemLineRet", "", 1, 1, 2);
			this.itemGroupLines = new ItemLineList(this, "ItemGroupLine", "", "ItemGroupLineRet", "", 1, 1, 2);
			this.currencyRef.SetMinimumVersion("8.0");
		}

		protected internal override void ApplyRequest(QbXmlDocument document)
		{
			this.expenseLines.ReadLines(document);
			this.itemLines.ReadLines(document);
			this.itemGroupLines.ReadLines(document);
		}
	}

	/// <summary>A journal entry's source, which a journal entry keeps as source.</summary>
	internal class JournalSourceTxn
	{
	}

	/// <summary>An item receipt's source, which an item receipt keeps as source.</summary>
	internal class ReceiptSourceTxn
	{
	}
}
