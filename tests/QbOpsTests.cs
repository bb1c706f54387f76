using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public class QbOpsTests
{
    readonly string company = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");

    /// <summary>
    /// Inputs are split on the first '=' only, so values may contain '='. A name given twice
    /// becomes an array input, because SetInput adds values rather than replacing them.
    /// </summary>
    List<RSBItem> Run(string name, params string[] inputs)
    {
        RSBContext ctx = new RSBContext();
        ctx.SetInput("companyfile", company);
        foreach (string input in inputs)
        {
            string[] nv = input.Split(new[] { '=' }, 2);
            ctx.SetInput(nv[0], nv[1]);
        }
        ((RSBOperation)EngineHandle.Create(name)).Exec(ctx);
        return ctx.Pushed;
    }

    [Fact]
    public void CheckIsAddedThenUpdated()
    {
        RSBItem added = Run("AddCheck", "accountname=Checking", "payeename=Ann Lee", "date=12/01/2026", "expenseaccount=Rent", "expenseamount=500",
            "expenseaccount=Utilities", "expenseamount=42.5", "customfield:Project=alpha").Single();
        // The MM/dd/yyyy input comes back in ISO form: 12/01/2026 gives 2026-12-01.
        Assert.Equal("2026-12-01", added.GetAttr("date"));
        Assert.Equal("542.50", added.GetAttr("amount"));
        Assert.Equal("alpha", added.GetAttr("customfield:Project"));
        Assert.Equal(2, added.GetAttrCount("expenseaccount"));

        string id = added.GetAttr("id");
        // With outputitem=lineitem, the update pushes the new item line instead of the
        // transaction.
        RSBItem line = Run("UpdateCheck", "id=" + id, "memo=paid", "itemname=Pens", "itemamount=10", "outputitem=lineitem").Single();
        Assert.Equal("Pens", line.GetAttr("itemname"));
        RSBItem updated = Run("UpdateCheck", "id=" + id).Single();
        Assert.Equal("paid", updated.GetAttr("memo"));
        // The item line replaces only item lines, so the two expense lines stay: 500 + 42.5 + 10 =
        // 552.50.
        Assert.Equal("552.50", updated.GetAttr("amount"));
        // Each modification writes a new edit sequence, so the update's value differs from the
        // add's.
        Assert.NotEqual(added.GetAttr("editsequence"), updated.GetAttr("editsequence"));
    }

    [Fact]
    public void WriteToFileWritesTheRequestAndAddsNothing()
    {
        string file = company + ".req";
        // With writetofile, the request goes to the file with an XML declaration and nothing is
        // pushed. The company file is never created because no request is answered.
        Assert.Empty(Run("AddCheck", "accountname=Checking", "refnumber=7", "writetofile=true", "filename=" + file));
        Assert.Contains("<CheckAddRq><CheckAdd><AccountRef><FullName>Checking</FullName></AccountRef><RefNumber>7</RefNumber>", File.ReadAllText(file));
        Assert.StartsWith("<?xml", File.ReadAllText(file));
        Assert.False(File.Exists(company));
    }

    [Fact]
    public void CCChargeIsAddedUnlessWrittenToFileThenUpdated()
    {
        string file = company + ".req";
        Assert.Empty(Run("AddCCCharge", "accountname=Visa", "writetofile=true", "filename=" + file));
        Assert.Contains("<CreditCardChargeAddRq>", File.ReadAllText(file));
        string id = Run("AddCCCharge", "accountname=Visa", "expenseaccount=Supplies", "expenseamount=20").Single().GetAttr("id");
        RSBItem updated = Run("UpdateCCCharge", "id=" + id, "expenseaccount=Supplies", "expenseamount=25").Single();
        // The given expense line replaces the earlier 20.00 line rather than adding to it, so the
        // amount is 25.00, while the account from the add is kept.
        Assert.Equal("25.00", updated.GetAttr("amount"));
        Assert.Equal("Visa", updated.GetAttr("accountname"));
    }

    [Fact]
    public void CheckUpdateErrors()
    {
        Assert.Throws<DataAccess.DataAccessException>(() => Run("UpdateCheck", "memo=x"));
        // An id is present but qbxmlversion=5.0 still fails with DataAccessException. A request
        // that reached the company for id 1 would have failed as not found instead.
        Assert.Throws<DataAccess.DataAccessException>(() => Run("UpdateCheck", "id=1", "qbxmlversion=5.0"));
        // An unknown id reaches the company and comes back as the InQB component's exception.
        Assert.Throws<nsoftware.InQB.EInQBException>(() => Run("UpdateCheck", "id=missing"));
    }

    [Fact]
    public void ItemIsAddedUnlessWrittenToFileThenUpdated()
    {
        string file = company + ".req";
        Assert.Empty(Run("AddItem", "name=Desk", "type=Inventory", "account=Sales", "cogsaccount=COGS", "writetofile=true", "filename=" + file));
        Assert.Contains("<ItemInventoryAddRq><ItemInventoryAdd><Name>Desk</Name><IncomeAccountRef><FullName>Sales</FullName>", File.ReadAllText(file));
        // Leaving out the name fails before anything is added.
        Assert.Throws<DataAccess.DataAccessException>(() => Run("AddItem", "type=Service", "writetofile=false"));

        RSBItem added = Run("AddItem", "name=Pens", "type=Service", "account=Sales", "description=Blue pens", "price=2.50", "writetofile=false").Single();
        RSBItem updated = Run("UpdateItem", "id=" + added.GetAttr("id"), "newname=Red pens", "price=3").Single();
        Assert.Equal("Red pens", updated.GetAttr("name"));
        Assert.Equal("Service", updated.GetAttr("type"));
        Assert.Equal("Blue pens", updated.GetAttr("description"));
        // The rename keeps the type and description from the add. Price is stored as given ("3"),
        // since only a transaction's summed amount is formatted to two places.
        Assert.Equal("3", updated.GetAttr("price"));
    }

    [Fact]
    public void CCChargeSearchFiltersAndPages()
    {
        foreach (string number in new[] { "101", "102", "203" })
            Run("AddCCCharge", "accountname=Visa", "refnumber=" + number, "itemname=Pens", "itemamount=" + number);
        Run("AddCCCharge", "accountname=Visa", "refnumber=104", "expenseaccount=Rent", "expenseamount=1");
        string[] search = { "qbxmlversion=6.0", "paidstatus=ALL", "outputitem=transaction" };

        // A STARTSWITH match on "10" picks 101, 102 and 104 in the order they were added, skipping
        // 203.
        var found = Run("SearchCCCharge", search.Concat(new[] { "referencenumber=10", "referencenumbermatchtype=STARTSWITH" }).ToArray());
        Assert.Equal(new[] { "101", "102", "104" }, found.Select(i => i.GetAttr("refnumber")));
        // Line amounts keep their given text ("203"), unlike the summed transaction amount.
        Assert.Equal(new[] { "203" }, Run("SearchCCCharge", "paidstatus=ALL", "outputitem=lineitem", "referencenumber=203", "referencenumbermatchtype=EXACT").Select(i => i.GetAttr("itemamount")));
        // Only the charge numbered 104 has an expense line, so expenseitem output yields one item.
        Assert.Equal(new[] { "Rent" }, Run("SearchCCCharge", "paidstatus=ALL", "outputitem=expenseitem").Select(i => i.GetAttr("expenseaccount")));

        var first = Run("SearchCCCharge", search.Concat(new[] { "pagesize=3", "connectionguid=g" }).ToArray());
        // The last item of a full first page carries rows@next, here 3, which the next call passes
        // back to continue.
        Assert.Equal("3", first.Last().GetAttr("rows@next"));
        var next = Run("SearchCCCharge", search.Concat(new[] { "pagesize=3", "connectionguid=g", "rows@next=3" }).ToArray());
        Assert.Equal(new[] { "104" }, next.Select(i => i.GetAttr("refnumber")));
        // Repeating the continuation that already returned the last page fails rather than
        // returning that page again.
        Assert.Throws<DataAccess.DataAccessException>(() => Run("SearchCCCharge", search.Concat(new[] { "pagesize=3", "connectionguid=g", "rows@next=3" }).ToArray()));
    }

    [Fact]
    public void CCCreditIsUpdatedAndBillPaymentsAreFound()
    {
        // The seeded records have fixed ids and edit sequences, and NextId 9 sets where new ids
        // start.
        File.WriteAllText(company, "<QBCompany NextId='9'>"
            + "<CreditCardCreditRet><TxnID>5-1</TxnID><EditSequence>1</EditSequence><AccountRef><FullName>Visa</FullName></AccountRef><RefNumber>R1</RefNumber></CreditCardCreditRet>"
            + "<BillPaymentCheckRet><TxnID>6-1</TxnID><PayeeEntityRef><FullName>Acme</FullName></PayeeEntityRef><BankAccountRef><FullName>Checking</FullName></BankAccountRef><Amount>30.00</Amount>"
            + "<AppliedToTxnRet><TxnID>2-1</TxnID><PaymentAmount>10.00</PaymentAmount></AppliedToTxnRet><AppliedToTxnRet><TxnID>3-1</TxnID><PaymentAmount>20.00</PaymentAmount></AppliedToTxnRet></BillPaymentCheckRet>"
            + "<BillPaymentCheckRet><TxnID>7-1</TxnID><PayeeEntityRef><FullName>Other</FullName></PayeeEntityRef></BillPaymentCheckRet></QBCompany>");

        // The credit had no lines, so the one added expense line alone gives 7.00.
        Assert.Equal("7.00", Run("UpdateCCCredit", "id=5-1", "expenseaccount=Refunds", "expenseamount=7").Single().GetAttr("amount"));
        // The accountname filter matches the AccountRef of the credit, and the transaction output
        // still carries the expense line's account.
        Assert.Equal("Refunds", Run("SearchCCCredit", "paidstatus=ALL", "outputitem=transaction", "accountname=Visa").Single().GetAttr("expenseaccount"));
        Assert.Equal("Refunds", Run("SearchCCCredit", "paidstatus=ALL", "outputitem=expenseitem", "accountname=Visa").Single().GetAttr("expenseaccount"));

        // Check payments are the BillPaymentCheckRet records. The BankAccountRef comes out as
        // paymentaccount, and each AppliedToTxnRet adds one appliedtoid value.
        RSBItem payment = Run("SearchBillPayment", "paymentmethod=Check", "outputitem=transaction", "payeename=Acme").Single();
        Assert.Equal("Checking", payment.GetAttr("paymentaccount"));
        Assert.Equal(2, payment.GetAttrCount("appliedtoid"));
        var applied = Run("SearchBillPayment", "paymentmethod=Check", "outputitem=applyto");
        // applyto output gives one item per applied transaction. The payment to the other payee
        // has none, so only 10.00 and 20.00 appear.
        Assert.Equal(new[] { "10.00", "20.00" }, applied.Select(i => i.GetAttr("appliedtoamount")));
        // No credit-card bill payments were seeded, so this search finds nothing.
        Assert.Empty(Run("SearchBillPayment", "paymentmethod=CreditCard", "outputitem=transaction"));
    }

    /// <summary>
    /// Starting ids at 20 keeps new ids clear of the seeded ones.
    /// </summary>
    void Seed(string records) { File.WriteAllText(company, "<QBCompany NextId='20'>" + records + "</QBCompany>"); }

    [Fact]
    public void SalesTransactionsAreUpdatedOverTheCustomersAddresses()
    {
        Seed("<CustomerRet><ListID>C-1</ListID><EditSequence>1</EditSequence><Name>Ann</Name><BillAddress><Addr1>1 Main St</Addr1><City>Springfield</City></BillAddress></CustomerRet>"
            + "<InvoiceRet><TxnID>I-1</TxnID><EditSequence>1</EditSequence><CustomerRef><FullName>Bob</FullName></CustomerRef></InvoiceRet>"
            + "<EstimateRet><TxnID>E-1</TxnID><EditSequence>1</EditSequence><ShipAddress><City>Oldtown</City></ShipAddress></EstimateRet>"
            + "<CreditMemoRet><TxnID>M-1</TxnID><EditSequence>1</EditSequence></CreditMemoRet>");

        // Naming the customer fills the invoice's billing address from that customer's record, and
        // the given billing_addr2 is laid over it. The one item line gives the 12.00 amount.
        RSBItem invoice = Run("UpdateInvoice", "id=I-1", "customername=Ann", "billing_addr2=Suite 4", "itemname=Pens", "itemamount=12").Single();
        Assert.Equal("Ann", invoice.GetAttr("customername"));
        Assert.Equal("1 Main St", invoice.GetAttr("billing_addr1"));
        Assert.Equal("Suite 4", invoice.GetAttr("billing_addr2"));
        Assert.Equal("12.00", invoice.GetAttr("amount"));

        RSBItem estimate = Run("UpdateEstimate", "id=E-1", "shipping_state=IL").Single();
        // The estimate's stored ship city survives because a nested address is merged, so only the
        // given state is added.
        Assert.Equal("Oldtown", estimate.GetAttr("shipping_city"));
        Assert.Equal("IL", estimate.GetAttr("shipping_state"));

        RSBItem line = Run("UpdateCreditMemo", "id=M-1", "customername=Ann", "itemname=Pens", "itemamount=5", "outputitem=lineitem").Single();
        Assert.Equal("Pens", line.GetAttr("itemname"));
        Assert.Throws<DataAccess.DataAccessException>(() => Run("UpdateInvoice", "customername=Ann"));
    }

    [Fact]
    public void DepositAndEmployeeAreUpdated()
    {
        Seed("<DepositRet><TxnID>D-1</TxnID><EditSequence>1</EditSequence></DepositRet><EmployeeRet><ListID>P-1</ListID><EditSequence>1</EditSequence><FirstName>Eve</FirstName></EmployeeRet>");
        RSBItem deposit = Run("UpdateDeposit", "id=D-1", "account=Checking", "itemname=Sales", "itemamount=50").Single();
        Assert.Equal("Checking", deposit.GetAttr("account"));
        Assert.Equal("50.00", deposit.GetAttr("amount"));
        // The deposit update rejects qbxmlversion=6.0 even though the id exists.
        Assert.Throws<DataAccess.DataAccessException>(() => Run("UpdateDeposit", "id=D-1", "qbxmlversion=6.0"));

        RSBItem employee = Run("UpdateEmployee", "id=P-1", "lastname=Stone", "hireddate=01/02/2025", "address_city=Metropolis").Single();
        // The stored first name survives the update. The hired date 01/02/2025 is read month
        // first, giving 2025-01-02.
        Assert.Equal("Eve", employee.GetAttr("firstname"));
        Assert.Equal("2025-01-02", employee.GetAttr("hireddate"));
        Assert.Equal("Metropolis", employee.GetAttr("address_city"));
    }

    [Fact]
    public void CustomerIsUpdatedWithOrWithoutEditSequence()
    {
        Seed("<CustomerRet><ListID>C-1</ListID><EditSequence>1</EditSequence><Name>Ann</Name><BillAddress><Addr1>1 Main St</Addr1></BillAddress></CustomerRet>");
        // Without an editsequence input, the update still succeeds against the seeded record. The
        // new billing city is merged into the stored address, and the custom field comes back
        // under its customfield: name.
        RSBItem updated = Run("UpdateCustomer", "id=C-1", "phone=555", "billing_city=Springfield", "shipto_name=Dock", "customfield:Tier=gold").Single();
        Assert.Equal("555", updated.GetAttr("phone"));
        Assert.Equal("1 Main St", updated.GetAttr("billing_addr1"));
        Assert.Equal("Springfield", updated.GetAttr("billing_city"));
        Assert.Equal("Dock", updated.GetAttr("shipto_name"));
        Assert.Equal("gold", updated.GetAttr("customfield:Tier"));

        string sequence = updated.GetAttr("editsequence");
        RSBItem raw = Run("UpdateCustomer", "id=C-1", "editsequence=" + sequence, "terms=Net 30", "isactive=TRUE", "company=A & B", "notes=<3").Single();
        Assert.Equal("Net 30", raw.GetAttr("terms"));
        // "&" and "<" survive the trip through the XML request unchanged.
        Assert.Equal("A & B <3", raw.GetAttr("company") + " " + raw.GetAttr("notes"));
        // isactive=TRUE comes back as lowercase "true".
        Assert.Equal("true", raw.GetAttr("isactive"));
        Assert.Equal("555", raw.GetAttr("phone"));
        // The previous update made this sequence out of date, so reusing it fails.
        Assert.Throws<DataAccess.DataAccessException>(() => Run("UpdateCustomer", "id=C-1", "editsequence=" + sequence, "fax=1"));
    }
}
