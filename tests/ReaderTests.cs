/*
 * Exercises wrappers over query results: SchemaDataReader over the reader of a DbSession,
 * CallbackDataReader over a QueryResult from a company-file connection, and EngineProxy, built
 * either from two paths or from an EngineHandle, calling the Query operation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataAccess;

// The readers that wrap other results, and the engine reached through EngineProxy.
public class ReaderTests
{
    /// <summary>
    /// A fresh database path for each test instance; the callback test derives its company file
    /// from it by changing the extension.
    /// </summary>
    readonly string db = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".db");

    [Fact]
    public void SchemaDataReaderDescribesAndConvertsTheRowsOfAnAdoReader()
    {
        DbSession session = new DbSession(null, "Data Source=" + db);
        session.Open();
        session.Prepare("CREATE TABLE items(id INTEGER, name TEXT, price REAL)");
        session.ExecuteNonQuery();
        session.Prepare("INSERT INTO items VALUES(7, 'pen', 2.5)");
        session.ExecuteNonQuery();
        session.Prepare("SELECT id, name, price FROM items");
        session.ExecuteQuery();
        SchemaDataReader reader = new SchemaDataReader(session, session.GetReader());
        // Column names come from each item's ColumnName attribute, in select order.
        Assert.Equal("id,name,price", string.Join(",", reader.GetItems().Select(i => i.GetAttr(ColumnAttributes.ColumnName))));
        Assert.True(reader.Read());
        // Values come back converted: the integer as long and the REAL column as float, so 2.5
        // must compare as 2.5f.
        Assert.Equal(new object[] { 7L, "pen", 2.5f }, Enumerable.Range(0, 3).Select(reader.GetValue).ToArray());
        Assert.False(reader.Read());
        reader.Close();
        // Closing the reader also closes the session it was given.
        Assert.True(session.IsClosed());
    }

    [Fact]
    public void CallbackDataReaderReportsEachRowReadAndTheClose()
    {
        string connection = "CompanyFile=" + Path.ChangeExtension(db, ".xml");
        RSBContext ctx = new RSBContext();
        ctx.SetInput("query", "INSERT INTO Customers (Name) VALUES ('Ann Lee')");
        // The insert goes through the select request first, so the company file holds one customer
        // before the direct query.
        SelectCommand.ExecuteSelect(new ConnectionHolder(), ctx, connection);
        DataSession session = QueryHelper.GetConnection(connection, ctx);
        session.Open();
        QueryResult inner = (QueryResult)QueryHelper.ExecuteQuery(session, "SELECT Name FROM Customers", new ItemList<ParameterValue>(), 1);
        List<object> read = new List<object>();
        bool closed = false;
        // The row callback records column 0 of each row read, and the close callback stores the
        // flag it receives, which must end up true.
        CallbackDataReader reader = new CallbackDataReader(inner, row => read.Add(row.GetValue(0)), done => closed = done);
        while (reader.Read()) { }
        reader.Close();
        Assert.Equal(new object[] { "Ann Lee" }, read);
        Assert.True(closed);
    }

    [Fact]
    public void EngineProxyCallsAnOperationOnItsInput()
    {
        // Both constructors run through the same steps and must reach the same database.
        foreach (EngineProxy proxy in new[] { new EngineProxy(".", "."), new EngineProxy(new EngineHandle(".", ".")) })
        {
            RSBItem input = proxy.CreateItem();
            input.SetAttr("database", db);
            input.SetAttr("query", "CREATE TABLE IF NOT EXISTS items(id INTEGER)");
            proxy.SetInput(input);
            proxy.Call("Query");
            input.SetAttr("query", "SELECT name FROM sqlite_master");
            // The same input item is reused, so changing its query attribute makes the second call
            // run the new statement.
            proxy.Call("Query");
            // The rows pushed by the last call are read through CreateContext, and the last of
            // them is expected to name the created table.
            Assert.Equal("items", proxy.CreateContext().Pushed.Last().GetAttr("name"));
        }
    }
}
