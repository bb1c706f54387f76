/*
 * Checks the SQL parser through QueryPlan.Parse: each supported statement form is parsed and
 * written back with ToSql, the WHERE clause is inspected as an expression tree, TOP is written
 * according to the quote style, and malformed statements raise DataAccessException with a message
 * that starts with 'Syntax error: '.
 */
using System;
using DataAccess;

public class SqlStatementTests
{
    static QueryCommand Parse(string sql)
    {
        // Only the parsed command is kept; nothing else in the plan is inspected.
        return QueryPlan.Parse(sql).command;
    }

    [Theory]
    [InlineData("SELECT Name, Balance AS B FROM Customers WHERE Balance > ? ORDER BY Name DESC LIMIT 5",
        "SELECT [Name], [Balance] AS [B] FROM [Customers] WHERE Balance > @0 ORDER BY [Name] DESC LIMIT 5")]
    [InlineData("insert into Customers (Name, Phone) values ('O''Neil', ?)",
        "INSERT INTO [Customers] ([Name], [Phone]) VALUES ('O''Neil', @0)")]
    [InlineData("UPDATE Customers SET Phone = '555', [Last Name] = ? WHERE Name = 'Ann' -- note",
        "UPDATE [Customers] SET [Phone] = '555', [Last Name] = @0 WHERE Name = 'Ann'")]
    [InlineData("DELETE FROM Customers WHERE (ID = '1' OR ID = ?) LIMIT 1", "DELETE FROM [Customers] WHERE ( ID = '1' OR ID = @0 )")]
    [InlineData("CACHE c WITH TRUNCATE SELECT * FROM Customers", "CACHE [c] WITH TRUNCATE SELECT * FROM [Customers]")]
    [InlineData("GETDELETED FROM Customers WHERE DeletedDate > '2026-01-01'", "GETDELETED FROM [Customers] WHERE DeletedDate > '2026-01-01'")]
    [InlineData("METAQUERY 'tables'", "METAQUERY 'tables'")]
    public void StatementsParseAndWriteBack(string sql, string expected)
    {
        Assert.Equal(expected, Parse(sql).ToSql(QuoteStyle.Brackets));
    }

    [Fact]
    public void WhereBecomesATreeWithAndBindingTighterThanOr()
    {
        // AND binds tighter, so OR is the root, with the Name comparison on its left and an AND of
        // the other two on its right.
        var tree = (CompoundExpression)Parse("DELETE FROM Customers WHERE Name = 'A' OR Balance >= ? AND Phone IS NOT NULL").Condition;
        Assert.Equal("OR", tree.Operator);
        // Val holds the literal without its quotes, so the text prints as A.
        Assert.Equal("Name = A", Describe((Comparison)tree.Left));
        var and = (CompoundExpression)tree.Right;
        Assert.Equal("Balance >= @0", Describe((Comparison)and.Left));
        // IS NOT NULL parses into a comparison with operator IS NOT whose right side is the shared
        // ConstantValue.Null instance, which Assert.Same checks by reference.
        Assert.Same(ConstantValue.Null, ((Comparison)and.Right).Right);
        Assert.Equal("IS NOT", ((Comparison)and.Right).Operator);
    }

    /// <summary>
    /// Joins the two operand values around the operator with single spaces.
    /// </summary>
    static string Describe(Comparison c) => c.Left.Val + " " + c.Operator + " " + c.Right.Val;

    [Fact]
    public void TopIsWrittenWhereTheStyleSupportsIt()
    {
        var select = Parse("SELECT TOP 3 * FROM Items");
        Assert.Equal("SELECT TOP 3 * FROM \"Items\"", select.ToSql(QuoteStyle.DoubleQuoting));
        // With double quoting TOP stays after SELECT, but with brackets it becomes a trailing
        // LIMIT 3.
        Assert.Equal("SELECT * FROM [Items] LIMIT 3", select.ToSql(QuoteStyle.Brackets));
    }

    /// <summary>
    /// For example, an ORDER BY after GROUP BY is reported at the word ORDER, and an INSERT with
    /// two columns but one value is refused while parsing.
    /// </summary>
    [Theory]
    [InlineData("SELECT Name FROM", "Expected table name but statement ended prematurely.")]
    [InlineData("SELECT Name FROM Customers ORDER BY Name GROUP BY Name ORDER BY Name", "Expected column name or ',', found 'ORDER' instead.")]
    [InlineData("INSERT INTO Customers (Name, Phone) VALUES ('Ann')", "VALUES clause has fewer values than the column list.")]
    [InlineData("DELETE FROM Customers Name = 'Ann'", "Unexpected token: Name")]
    [InlineData("UPDATE Customers SET Name = 'Ann' WHERE", "Expected a condition but found: ")]
    [InlineData("METAQUERY 'tables' extra", "Unexpected token: extra")]
    public void SyntaxErrorsNameWhatIsWrong(string sql, string message)
    {
        // Parsing alone throws, so no data is touched.
        var e = Assert.Throws<DataAccessException>(() => Parse(sql));
        Assert.Equal("Syntax error: " + message, e.Message);
    }
}
