/*
 * Runs SQL through SelectCommand.ExecuteSelect as a select request would: Run puts the query and
 * any param: inputs on a new context, passes a connection string naming a company file and cache
 * database for this instance, and returns the pushed rows. AddCustomers seeds three customers, one
 * of them through positional parameters, and returns the key of the second, which the update and
 * delete tests then address. Tests cover filtering, sorting, aliases, joins, deletes with
 * GETDELETED, CACHE into the cache database read back with the Query operation, metadata tables,
 * error messages, connection testing, and row masking without a licence.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataAccess;

// Statements run as the select request runs them: a context with the query, its parameters and a
// connection string naming the company file.
public class SqlRunTests
{
    static readonly string directory = Path.GetTempPath();
    readonly string name = Guid.NewGuid().ToString("N");
    /// <summary>
    /// Both files share one GUID name, so each instance pairs its company file with its cache
    /// database; the Data Source value is quoted inside the connection string.
    /// </summary>
    string connection => "CompanyFile=" + Path.Combine(directory, name + ".xml") + ";CacheConnection='Data Source=" + Path.Combine(directory, name + ".db") + "'";

    List<RSBItem> Run(string query, params string[] parameters)
    {
        RSBContext ctx = new RSBContext();
        ctx.SetInput("query", query);
        foreach (string parameter in parameters)
        {
            // Only the first '=' splits, so values may contain '=', but every parameter must
            // contain one or nv[1] throws.
            string[] nv = parameter.Split(new[] { '=' }, 2);
            // Each name gets the param: prefix; queries reach it as @name, and positional ?
            // markers take the parameters in order, as the a and b pair shows.
            ctx.SetInput("param:" + nv[0], nv[1]);
        }
        SelectCommand.ExecuteSelect(new ConnectionHolder(), ctx, connection);
        return ctx.Pushed;
    }

    string AddCustomers()
    {
        Run("INSERT INTO Customers (Name, Phone, Balance) VALUES ('Ann Lee', '555-1', 12.5)");
        Run("INSERT INTO Customers (Name, Phone, Balance) VALUES ('Bob Ray', '555-2', 40)");
        Run("INSERT INTO Customers (Name, Balance) VALUES (?, ?)", "a=Cy Doe", "b=3");
        // Single asserts exactly one match, and its ListID is the key the file generated.
        return Run("SELECT ListID FROM Customers WHERE Name = 'Bob Ray'").Single().GetAttr("ListID");
    }

    /// <summary>
    /// Joins the Name attribute of each row with commas, so row order matters in every comparison.
    /// </summary>
    static string Names(List<RSBItem> rows) => string.Join(",", rows.Select(r => r.GetAttr("Name")));

    [Fact]
    public void SelectFiltersSortsAndRenamesTheRowsInserted()
    {
        AddCustomers();
        // With min=10, Balance > 10 holds for 40 and 12.5, and LIKE 'c%' admits the third customer
        // despite the capital letter, so descending balance gives 40, 12.5, 3.
        List<RSBItem> rows = Run("SELECT Name, Phone AS Tel FROM Customers WHERE Balance > @min OR Name LIKE 'c%' ORDER BY Balance DESC", "min=10");
        Assert.Equal("Bob Ray,Ann Lee,Cy Doe", Names(rows));
        // ListID = 'none' matches nothing, so only Balance < 20 applies and picks the rows with
        // 12.5 and 3.
        Assert.Equal("Ann Lee,Cy Doe", Names(Run("SELECT Name FROM Customers WHERE ListID = 'none' OR Balance < 20")));
        // rows[1] is the 12.5 row, and its Phone is read under the alias Tel.
        Assert.Equal("555-1", rows[1].GetAttr("Tel"));
        // With p=5, the bracketed OR matches balance 3 and the first customer, and Phone IS NULL
        // keeps only the customer inserted without a phone.
        Assert.Equal("Cy Doe", Names(Run("SELECT Name FROM Customers WHERE (Balance < ? OR Name = 'Ann Lee') AND Phone IS NULL", "p=5")));
        Assert.Equal("Ann Lee", Names(Run("SELECT * FROM Customers ORDER BY Name LIMIT 1")));
    }

    [Fact]
    public void UpdateChangesTheKeyedRowAndNeedsTheKey()
    {
        string id = AddCustomers();
        // The update returns no rows, and the next select finds the change even though Name = 'x'
        // matches no customer.
        Assert.Empty(Run("UPDATE Customers SET Phone = '555-9', Balance = 41 WHERE ListID = @id AND Name = 'x'", "id=" + id));
        RSBItem bob = Run("SELECT Phone, Balance FROM Customers WHERE ListID = '" + id + "'").Single();
        Assert.Equal("555-9", bob.GetAttr("Phone"));
        Assert.Equal("41", bob.GetAttr("Balance"));
        // Without ListID in the WHERE clause, an update is refused with this message.
        var e = Assert.Throws<RSBException>(() => Run("UPDATE Customers SET Phone = '1' WHERE Name = 'Ann Lee'"));
        Assert.Equal("The Primary Key must be specified to make changes.", e.Message);
    }

    [Fact]
    public void QualifiedAndAliasedColumnsReadTheirTable()
    {
        AddCustomers();
        // The table alias qualifies columns in the select list and in WHERE, while AS gives the
        // attribute its name.
        Assert.Equal("Bob Ray", Run("SELECT c.Name AS Name FROM Customers c WHERE c.Phone = '555-2'").Single().GetAttr("Name"));
        // Without AS, the attribute keeps the qualifier, whether it is the table name or an alias.
        Assert.Equal("Cy Doe", Run("SELECT Customers.Name FROM Customers ORDER BY Customers.Name DESC").First().GetAttr("Customers.Name"));
        Assert.Equal("Ann Lee", Run("SELECT c.Name FROM Customers c").First().GetAttr("c.Name"));
    }

    [Fact]
    public void JoinsPairTheRowsTheirConditionHoldsFor()
    {
        AddCustomers();
        Run("INSERT INTO Vendors (Name, Phone) VALUES ('Acme', '555-1')");
        Func<string, string> pairs = join => string.Join(",", Run("SELECT c.Name, v.Name AS Vendor FROM Customers c " + join + " Vendors v ON c.Phone = v.Phone ORDER BY c.Name")
            .Select(r => r.GetAttr("c.Name") + "+" + r.GetAttr("Vendor")));
        Assert.Equal("Ann Lee+Acme", pairs("INNER JOIN"));
        // LEFT JOIN keeps every customer, and the two with no vendor of the same phone get an
        // empty Vendor, so nothing follows their '+'.
        Assert.Equal("Ann Lee+Acme,Bob Ray+,Cy Doe+", pairs("LEFT JOIN"));
        // An unknown column in the ON condition is reported with its qualifier, and the message
        // begins with a colon.
        Assert.Equal(":Column \"v.Fax\" doesn't exist.", Assert.Throws<RSBException>(() => Run("SELECT c.Name FROM Customers c JOIN Vendors v ON c.Phone = v.Fax")).Message);
    }

    [Fact]
    public void DeleteRemovesTheRowsItNamesAndGetDeletedListsThem()
    {
        string id = AddCustomers();
        Run("DELETE FROM Customers WHERE ListID = '" + id + "'");
        // Unlike UPDATE, DELETE accepts a WHERE without the key; after both deletes only the first
        // customer remains.
        Run("DELETE FROM Customers WHERE Name = 'Cy Doe'");
        Assert.Equal("Ann Lee", Names(Run("SELECT Name FROM Customers")));
        // GETDELETED returns deletions later than the bound, and each row carries exactly ListID,
        // TimeCreated and TimeDeleted, in that order.
        List<RSBItem> deleted = Run("GETDELETED FROM Customers WHERE TimeDeleted > '2000-01-01' AND ListID = '" + id + "'");
        Assert.Equal("ListID,TimeCreated,TimeDeleted", string.Join(",", deleted.Single().ListAttrs()));
        // Vendors had no deletions, so the result is empty rather than an error.
        Assert.Empty(Run("GETDELETED FROM Vendors WHERE TimeDeleted > '2000-01-01'"));
    }

    [Fact]
    public void CacheCopiesTheSelectedRowsIntoTheCacheDatabase()
    {
        AddCustomers();
        Run("CACHE people SELECT Name AS Who, Balance FROM Customers WHERE Balance > 10");
        // WITH TRUNCATE empties the cache table before the second copy, so it holds only the row
        // with 40 instead of adding to the earlier two.
        Run("CACHE people WITH TRUNCATE SELECT Name AS Who, Balance FROM Customers WHERE Balance > 20");
        RSBContext ctx = new RSBContext();
        ctx.SetInput("database", Path.Combine(directory, name + ".db"));
        ctx.SetInput("query", "SELECT Who, Balance FROM people");
        ctx.SetInput("returnrows", "auto");
        ((RSBOperation)EngineHandle.Create("Query")).Exec(ctx);
        Assert.Equal("Bob Ray 40", string.Join(",", ctx.Pushed.Select(r => r.GetAttr("Who") + " " + r.GetAttr("Balance"))));
    }

    [Fact]
    public void MetadataTablesDescribeTheTablesAndColumns()
    {
        // The sys_tables table lists both tables with no rows inserted first, and METAQUERY
        // 'tables' lists them in the same order.
        Assert.Equal("Customers,Vendors", string.Join(",", Run("SELECT TableName FROM sys_tables").Select(r => r.GetAttr("TableName"))));
        Assert.Equal("Customers,Vendors", string.Join(",", Run("METAQUERY 'tables'").Select(r => r.GetAttr("TableName"))));
        // IsKey is compared with the string 'True'; exactly one Customers column is the key, the
        // same ListID that updates need.
        RSBItem key = Run("SELECT * FROM sys_tablecolumns WHERE TableName = 'Customers' AND IsKey = 'True'").Single();
        Assert.Equal("ListID", key.GetAttr("ColumnName"));
    }

    [Fact]
    public void ErrorsNameTheirCause()
    {
        // For an unfinished WHERE, nothing follows 'found: ' in the message.
        Assert.Equal("Syntax error: Expected a condition but found: ", Assert.Throws<RSBException>(() => Run("SELECT Name FROM Customers WHERE")).Message);
        Assert.Equal("Table \"Orders\" doesn't exist.", Assert.Throws<RSBException>(() => Run("SELECT * FROM Orders")).Message);
        // The unknown-column message starts with a colon, unlike the one for an unknown table.
        Assert.Equal(":Column \"Nme\" doesn't exist.", Assert.Throws<RSBException>(() => Run("SELECT Nme FROM Customers")).Message);
    }

    [Fact]
    public void TestConnectionReportsWhetherTheConnectionOpens()
    {
        RSBContext ctx = new RSBContext();
        ConnectionTester.TestConnection(new ConnectionHolder(), ctx, connection);
        Assert.Equal("true", ctx.GetOutputItem().GetAttr("result"));
        // The same context is reused, and each call overwrites its result attribute; an opening
        // quote with no closing quote stops the connection from opening.
        ConnectionTester.TestConnection(new ConnectionHolder(), ctx, "CompanyFile='unclosed");
        Assert.Equal("false", ctx.GetOutputItem().GetAttr("result"));
        ctx.SetInput("failwitherror", "true");
        // With failwitherror set to true, the same failure throws instead of reporting false.
        Assert.Throws<RSBException>(() => ConnectionTester.TestConnection(new ConnectionHolder(), ctx, "CompanyFile='unclosed"));
    }

    [Fact]
    public void WithoutALicenceRowsPastTheTrialLimitHideTheirText()
    {
        // Eleven vendors are inserted, with balances 0 through 10.
        for (int i = 0; i < 11; i++) Run("INSERT INTO Vendors (Name, Balance) VALUES ('V" + i + "', " + i + ")");
        RSBItem last = Run("SELECT Name, Balance FROM Vendors ORDER BY Balance").Last();
        // The eleventh row by balance has its Name masked while its numeric Balance still reads
        // 10.
        Assert.Equal("N/A-Trial Version", last.GetAttr("Name"));
        Assert.Equal("10", last.GetAttr("Balance"));
    }
}
