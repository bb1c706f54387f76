/*
 * Drives the transaction request classes end to end against a company file of their own for each
 * test instance, because xUnit creates a new instance for each fact and so a new GUID-named path.
 * Tests add records with SendAdd, then read them back either with SendGet on a second object or
 * with SendQuery, whose reply Found walks through SelectXmlPath and GetNodeValue. Two objects
 * opened on the same record let one test show edit sequences: after one modifies, the other's
 * older copy is refused. Other tests cover turning a parsed group into a modify request, cloning,
 * custom fields, and the errors raised before a request is sent.
 */
using System;
using System.IO;
using System.Linq;
using DataAccess;

// The QBXML request classes, sent to the QuickBooks stand-in for a company file of their own.
public class QbRequestTests
{
    readonly string companyFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");

    /// <summary>
    /// Builds a balanced entry, with one debit and one credit of the same amount, and sends it, so
    /// callers get an entry that the add has already given an id.
    /// </summary>
    JournalEntryTransaction AddJournalEntry()
    {
        JournalEntryTransaction entry = new JournalEntryTransaction(null, null);
        entry.SetCompanyFile(companyFile);
        entry.SetRefNumber("J1");
        entry.SetTransactionDate("2026-12-01");
        // Rent goes to the debit list and Checking to the credit list, which the first test checks
        // after the add.
        foreach (string account in new[] { "Rent", "Checking" })
        {
            JournalLine line = new JournalLine();
            line.SetAccountRef(account);
            line.SetAmount("100.00");
            (account == "Rent" ? entry.GetJournalDebitLines() : entry.GetJournalCreditLines()).Add(line);
        }
        entry.SendAdd();
        return entry;
    }

    /// <summary>
    /// Points the request at a path under the [1] step of the reply's QBXMLMsgsRs element and
    /// returns the value of that node.
    /// </summary>
    static string Found(QbRequestBase request, string path)
    {
        request.SelectXmlPath("/QBXML/QBXMLMsgsRs/[1]/" + path);
        return request.GetNodeValue();
    }

    [Fact]
    public void AJournalEntryIsAddedWithItsLinesAndFoundByAQuery()
    {
        JournalEntryTransaction entry = AddJournalEntry();
        string id = entry.GetId();
        Assert.NotEqual("", id);
        // Cast<object>().Single() both reads the line and asserts that exactly one debit line
        // remains after the add.
        JournalLine debit = (JournalLine)entry.GetJournalDebitLines().Cast<object>().Single();
        Assert.Equal("Rent 100.00", debit.GetAccountValue() + " " + debit.GetAmount());
        // A non-empty line id shows that the add copied a line id from the reply into the debit
        // line.
        Assert.NotEqual("", debit.GetLineId());
        Assert.Equal("Checking", ((JournalLine)entry.GetJournalCreditLines().Cast<object>().Single()).GetAccountValue());
        // SendQuery reuses the same object, and Found then reads the reply it loaded.
        entry.SendQuery();
        Assert.Equal(id, Found(entry, "JournalEntryRet/TxnID"));
        Assert.Equal("J1", Found(entry, "JournalEntryRet/RefNumber"));
    }

    [Fact]
    public void AnItemReceiptIsAddedWithItsItemLineAndFoundByAQuery()
    {
        ItemReceiptTransaction receipt = new ItemReceiptTransaction(null, null);
        receipt.SetCompanyFile(companyFile);
        // The vendor must be set, since the last test shows that an add without it is refused.
        receipt.vendorRef.SetFullName("Acme");
        ItemLine line = new ItemLine();
        line.SetLineName("ItemLine");
        ((QbSpecialField)((ItemLineFieldsBase)line).itemRef).SetFullName("Pens");
        line.quantity.SetQuantity("3");
        receipt.itemLines.lines.Add(line);
        receipt.SendAdd();
        // The id is read through AccessSetting with an "Id" argument; an empty string would mean
        // the add recorded none.
        string id = receipt.AccessSetting(new QbQueryArgument("Id"));
        Assert.NotEqual("", id);
        ItemLine received = (ItemLine)receipt.itemLines.lines.Cast<object>().Single();
        Assert.Equal("Pens 3", ((QbSpecialField)((ItemLineFieldsBase)received).itemRef).GetFullName() + " " + received.quantity.GetValue());
        // The line is closed on the object kept from the add and then modified, and a separate
        // object reads it back with SendGet, which shows the flag reached the file and not only
        // the local copy.
        received.SetIsManuallyClosed(1);
        receipt.SendModify();
        ItemReceiptTransaction read = new ItemReceiptTransaction(null, null);
        read.SetCompanyFile(companyFile);
        read.SendGet(id);
        Assert.Equal(1, ((ItemLine)read.itemLines.lines.Cast<object>().Single()).GetIsManuallyClosed());
        receipt.SendQuery();
        Assert.Equal(id, Found(receipt, "ItemReceiptRet/TxnID"));
        Assert.Equal("Acme", Found(receipt, "ItemReceiptRet/VendorRef/FullName"));
    }

    [Fact]
    public void AnItemGroupReadFromAReplyKeepsItsLinesInItsModify()
    {
        ItemGroupLineGroup group = new ItemGroupLineGroup(null, null);
        group.ParseXml("<InvoiceLineGroupRet><TxnLineID>7</TxnLineID><InvoiceLineRet><TxnLineID>8</TxnLineID><Quantity>2</Quantity></InvoiceLineRet></InvoiceLineGroupRet>");
        // Building again turns each Ret element into its Mod form, keeps both TxnLineIDs and the
        // quantity, and adds an empty ItemGroupRef that the parsed reply lacked.
        Assert.Equal("<InvoiceLineGroupMod><TxnLineID>7</TxnLineID><ItemGroupRef></ItemGroupRef><InvoiceLineMod><TxnLineID>8</TxnLineID><Quantity>2</Quantity></InvoiceLineMod></InvoiceLineGroupMod>", group.BuildXml());
    }

    [Fact]
    public void ClonedPurchaseDetailsChangeApartFromTheOriginal()
    {
        PurchaseDetails original = new PurchaseDetails();
        original.SetDescription("pens");
        PurchaseDetails copy = (PurchaseDetails)original.Clone();
        copy.SetDescription("ink");
        // After the copy is set to ink, the original must still read pens, so Clone gives the copy
        // a description of its own.
        Assert.Equal("pens ink", original.GetDescription() + " " + copy.GetDescription());
    }

    [Fact]
    public void ACustomFieldIsSetAndReadBack()
    {
        JournalEntryTransaction entry = AddJournalEntry();
        // No modify follows, yet a separate SendGet finds the value, so setting the field is
        // expected to reach the file.
        entry.SetCustomField("Project", "alpha");
        JournalEntryTransaction read = new JournalEntryTransaction(null, null);
        read.SetCompanyFile(companyFile);
        read.SendGet(entry.GetId());
        // The lookup uses lower case, so field names are expected to match without regard to case.
        Assert.Equal("alpha", read.GetCustomField("project"));
    }

    [Fact]
    public void AModifyWithAStaleEditSequenceIsRefused()
    {
        JournalEntryTransaction entry = AddJournalEntry();
        JournalEntryTransaction other = new JournalEntryTransaction(null, null);
        other.SetCompanyFile(companyFile);
        // The second object loads the same record, so both start from the same edit sequence.
        other.SendGet(entry.GetId());
        other.SetRefNumber("J2");
        // This modify succeeds, and the assertions below show it kept the new reference and both
        // lines.
        other.SendModify();
        Assert.Equal("J2", other.GetRefNumber());
        Assert.Equal(2, other.GetJournalDebitLines().Count + other.GetJournalCreditLines().Count);
        entry.SetRefNumber("J3");
        // The first object still holds the older sequence, so its modify is refused with code
        // 3200.
        QbException e = Assert.Throws<QbException>(() => entry.SendModify());
        Assert.Equal(3200, e.GetCode());
    }

    [Fact]
    public void RequestsThatCannotBeSentAreRefused()
    {
        ItemReceiptTransaction receipt = new ItemReceiptTransaction(null, null);
        receipt.SetCompanyFile(companyFile);
        Assert.Equal("Required field Vendor not specified.", Assert.Throws<QbException>(() => receipt.SendAdd()).Message);
        // An id of a single space is refused with code 110.
        Assert.Equal(110, Assert.Throws<QbException>(() => receipt.SendGet(" ")).GetCode());
        JournalEntryTransaction entry = AddJournalEntry();
        // A version of 5.0 makes the next modify fail with code 752.
        entry.SetVersion("5.0");
        Assert.Equal(752, Assert.Throws<QbException>(() => entry.SendModify()).GetCode());
        // Reading the file shows that the refused receipt add wrote no receipt record.
        Assert.DoesNotContain("ItemReceiptRet", File.ReadAllText(companyFile));
    }
}
