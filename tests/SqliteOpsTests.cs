/*
 * Calls engine operations by name through EngineHandle.Create against a database file for each
 * test instance: Run fills a context from name=value inputs, executes the operation and returns
 * its pushed rows, and Sql wraps the Query operation with the database and returnrows=auto. Tests
 * cover listing tables, views and columns, inserting, updating, deleting and selecting rows,
 * binding parameters, copying the feed of another operation, and the errors for a missing database
 * and unpaired parameters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public class SqliteOpsTests
{
    readonly string db = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".db");

    static List<RSBItem> Run(string name, params string[] inputs)
    {
        RSBContext ctx = new RSBContext();
        foreach (string input in inputs)
        {
            // Only the first '=' splits, so values such as the feed argument keep their own '='
            // signs.
            string[] nv = input.Split(new[] { '=' }, 2);
            ctx.SetInput(nv[0], nv[1]);
        }
        ((RSBOperation)EngineHandle.Create(name)).Exec(ctx);
        return ctx.Pushed;
    }

    List<RSBItem> Sql(string query, params string[] inputs)
    {
        // Extra inputs follow the fixed three, which lets callers add paramname and paramvalue
        // pairs.
        return Run("Query", new[] { "database=" + db, "query=" + query, "returnrows=auto" }.Concat(inputs).ToArray());
    }

    [Fact]
    public void TablesViewsAndColumnsAreListed()
    {
        Sql("CREATE TABLE items(id INTEGER PRIMARY KEY, name TEXT)");
        Sql("CREATE VIEW names AS SELECT name FROM items");
        Assert.Equal("items", Run("ListTables", "database=" + db).Single().GetAttr("name"));
        Assert.Equal("names", Run("ListViews", "database=" + db).Single().GetAttr("name"));
        List<RSBItem> columns = Run("ListColumns", "database=" + db, "table=items");
        // Column names come back under the lower-case attribute columnname, in declared order.
        Assert.Equal(new[] { "id", "name" }, columns.Select(c => c.GetAttr("columnname")));
    }

    [Fact]
    public void RowsAreInsertedSelectedUpdatedAndDeleted()
    {
        Sql("CREATE TABLE items(id INTEGER PRIMARY KEY, name TEXT, price REAL)");
        // rec: inputs give the columns to insert, the table supplies the id, and the count comes
        // back as rowsinserted.
        Assert.Equal("1", Run("InsertRow", "database=" + db, "table=items", "rec:name=pen", "rec:price=2.5").Single().GetAttr("rowsinserted"));
        Run("InsertRow", "database=" + db, "table=items", "rec:name=ink", "rec:price=0.5");
        // For UpdateRow, rec: inputs pick the row and new: inputs give the values, so the price of
        // row 1 becomes 3.
        Run("UpdateRow", "database=" + db, "table=items", "rec:id=1", "new:price=3");
        // rec:id=2 deletes the second row, so SelectRow with no filter returns only the first.
        Run("DeleteRow", "database=" + db, "table=items", "rec:id=2");
        RSBItem row = Run("SelectRow", "database=" + db, "table=items").Single();
        Assert.Equal("pen", row.GetAttr("name"));
        Assert.Equal("3", row.GetAttr("price"));
    }

    [Fact]
    public void QueryBindsItsParameters()
    {
        Sql("CREATE TABLE items(name TEXT, price REAL)");
        Sql("INSERT INTO items VALUES('pen', 2.5), ('ink', 0.5)");
        // paramname and paramvalue pair by position, binding p to 1 so that only the 2.5 row
        // passes.
        RSBItem row = Sql("SELECT name FROM items WHERE price > @p", "paramname=p", "paramvalue=1").Single();
        Assert.Equal("pen", row.GetAttr("name"));
        // Columns with an empty alias are named column1 and column2 by position.
        RSBItem blank = Sql("SELECT 1 AS \"\", 2 AS \"\"").Single();
        Assert.Equal("1 2", blank.GetAttr("column1") + " " + blank.GetAttr("column2"));
    }

    [Fact]
    public void InsertFeedInsertsEachFeedItem()
    {
        string source = db + ".src";
        Run("Query", "database=" + source, "query=CREATE TABLE items(name TEXT)");
        Run("Query", "database=" + source, "query=INSERT INTO items VALUES('pen'), ('ink')");
        Sql("CREATE TABLE copy(title TEXT)");
        // The feed input names another operation with URL-style arguments and an escaped source
        // path, and rec:title=name maps each feed item's name onto the title column, so the two
        // source rows give rowsinserted 2.
        RSBItem result = Run("InsertFeed", "database=" + db, "table=copy", "feed=SelectRow?database=" + Uri.EscapeDataString(source) + "&table=items", "rec:title=name").Single();
        Assert.Equal("2", result.GetAttr("rowsinserted"));
        // The copy is expected in the source's insert order.
        Assert.Equal(new[] { "pen", "ink" }, Sql("SELECT title FROM copy").Select(r => r.GetAttr("title")));
    }

    [Fact]
    public void MissingDatabaseAndUnpairedParametersAreRefused()
    {
        // Without a database input, the call is refused with a message naming database or dburl.
        Assert.Contains("database or dburl", Assert.ThrowsAny<Exception>(() => Run("ListTables")).Message);
        // Two names against one value are refused, because names and values must pair up.
        Assert.Contains("not match", Assert.ThrowsAny<Exception>(() => Sql("SELECT 1", "paramname=a", "paramname=b", "paramvalue=1")).Message);
    }
}
