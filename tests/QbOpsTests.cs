using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public class QbOpsTests
{
    readonly string company = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");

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
        Assert.Equal("2026-12-01", added.GetAttr("date"));
        Assert.Equal("542.50", added.GetAttr("amount"));
        Assert.Equal("alpha", added.GetAttr("customfield:Project"));
        Assert.Equal(2, added.GetAttrCount("expenseaccount"));

        string id = added.GetAttr("id");
        RSBItem line = Run("UpdateCheck", "id=" + id, "memo=paid", "itemname=Pens", "itemamount=10", "outputitem=lineitem").Single();
        Assert.Equal("Pens", line.GetAttr("itemname"));
        RSBItem updated = Run("UpdateCheck", "id=" + id).Single();
        Assert.Equal("paid", updated.GetAttr("memo"));
        Assert.Equal("552.50", updated.GetAttr("amount"));
        Assert.NotEqual(added.GetAttr("editsequence"), updated.GetAttr("editsequence"));
    }

    [Fact]
    public void WriteToFileWritesTheRequestAndAddsNothing()
    {
        string file = company + ".req";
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
        Assert.Equal("25.00", updated.GetAttr("amount"));
        Assert.Equal("Visa", updated.GetAttr("accountname"));
    }

    [Fact]
    public void CheckUpdateErrors()
    {
        Assert.Throws<DataAccess.DataAccessException>(() => Run("UpdateCheck", "memo=x"));
        Assert.Throws<DataAccess.DataAccessException>(() => Run("UpdateCheck", "id=1", "qbxmlversion=5.0"));
        Assert.Throws<nsoftware.InQB.EInQBException>(() => Run("UpdateCheck", "id=missing"));
    }
}
