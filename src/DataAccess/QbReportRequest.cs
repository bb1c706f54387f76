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
		internal QuantityField czd;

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

	/// <summary>The fields every transaction has: TxnID (L), TimeCreated (t), TimeModified, EditSequence and TxnNumber.</summary>
	internal abstract class TransactionCoreBase : QbReportRequest
	{
		internal new StringField L;
		internal StringField t;
		internal StringField S;
		internal StringField U;
		internal IntegerField czx;

		protected TransactionCoreBase(object owner) : base(owner)
		{
		}

		protected internal override void InitializeFields()
		{
			this.L = new StringField(this, "", "Id", "TxnID", 2, 0, 0);
			this.t = new StringField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
			this.S = new StringField(this, "", "TimeModified", "TimeModified", 2, 2, 0);
			this.U = new StringField(this, "", "EditSequence", "EditSequence", 2, 0, 0);
			this.czx = new IntegerField(this, 0, "TransactionNumber", "TxnNumber", 2, 2, 0);
		}
	}

	/// <summary>A transaction with expense lines (L).</summary>
	internal abstract class LinkedBase : TransactionCoreBase
	{
		internal new ItemLineList L;

		protected LinkedBase(object owner) : base(owner)
		{
		}

		protected internal override void InitializeFields()
		{
			base.InitializeFields();
			this.L = new ItemLineList(this, "ExpenseLine", "", "ExpenseLineRet", "", 1, 1, 2);
		}
	}

	/// <summary>
	/// A transaction with a vendor (L) and payables account (t), a date, total, currency,
	/// reference number (K), memo (H), linked transactions, an external GUID and item and item
	/// group lines besides the expense lines.
	/// </summary>
	internal abstract class LinkedTransactionBase : LinkedBase
	{
		internal new QbSpecialField L;
		internal new QbSpecialField t;
		internal DateField czy;
		internal AmountField czz;
		internal QbSpecialField daf;
		internal StringField K;
		internal StringField H;
		internal LinkedTxnField cyz;
		internal StringField dae;
		internal ItemLineList dad;
		internal ItemLineList dac;

		protected LinkedTransactionBase(object owner) : base(owner)
		{
		}

		protected internal override void InitializeFields()
		{
			base.InitializeFields();
			this.L = new QbSpecialField(this, "", "Vendor", "VendorRef", 0, 1, 2);
			this.t = new QbSpecialField(this, "", "APAccount", "APAccountRef", 1, 1, 2);
			this.czy = new DateField(this, "", "TransactionDate", "TxnDate", 1, 1, 2);
			this.czz = new AmountField(this, "", "TotalAmount", "TotalAmount", 2, 2, 0);
			this.daf = new QbSpecialField(this, "", "Currency", "CurrencyRef", 2, 2, 0);
			this.K = new StringField(this, "", "RefNumber", "RefNumber", 1, 1, 2);
			this.H = new StringField(this, "", "Memo", "Memo", 1, 1, 2);
			this.cyz = new LinkedTxnField(this, "LinkedTxn", "", "LinkedTxn", "", 2, 2, 0);
			this.dae = new StringField(this, "", "ExternalGUID", "ExternalGUID", 1, 2, 2);
			this.dad = new ItemLineList(this, "ItemLine", "", "ItemLineRet", "", 1, 1, 2);
			this.dac = new ItemLineList(this, "ItemGroupLine", "", "ItemGroupLineRet", "", 1, 1, 2);
			this.daf.Ht("8.0");
		}

		protected internal override void ApplyRequest(QbXmlDocument document)
		{
			((LinkedBase)this).L.Uo(document);
			this.dad.Uo(document);
			this.dac.Uo(document);
		}
	}

	/// <summary>A journal entry's source, which a journal entry keeps as cvv.</summary>
	internal class JournalSourceTxn
	{
	}

	/// <summary>An item receipt's source, which an item receipt keeps as cvv.</summary>
	internal class ReceiptSourceTxn
	{
	}
}
