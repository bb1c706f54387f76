/*
 * Round-trips connection strings through the builder: keys match without regard to case or spaces,
 * Auto Cache comes back as a boolean, Timeout defaults to 30, and an unknown key throws
 * ArgumentException.
 */
using System;
using System.Data.RSSBus.QuickBooks;

public class QuickBooksConnectionStringBuilderTests
{
    [Fact]
    public void ConnectionStringIsParsedIntoSettingsAndRebuiltFromThem()
    {
        QuickBooksConnectionStringBuilder builder = new QuickBooksConnectionStringBuilder("url=http://localhost:2080;User=admin;Auto Cache=true");
        Assert.Equal("http://localhost:2080", builder.URL);
        Assert.Equal("admin", builder["user"]);
        Assert.Equal(true, builder["autocache"]);
        Assert.Equal("30", builder.Timeout);
        builder.Timeout = "60";
        builder["Company File"] = "c.qbw";
        QuickBooksConnectionStringBuilder copy = new QuickBooksConnectionStringBuilder(builder.ConnectionString);
        Assert.Equal("60", copy.Timeout);
        Assert.Equal("c.qbw", copy.CompanyFile);
        Assert.True(copy.Remove("URL"));
        Assert.Equal("", copy.URL);
        // Assigning ConnectionString replaces every earlier setting, so only Timeout=45 is written
        // back.
        copy.ConnectionString = "Timeout=45";
        Assert.Equal("Timeout=45", copy.ConnectionString);
        // A builder created without a string still writes Offline=False.
        Assert.Equal("Offline=False", new QuickBooksConnectionStringBuilder().ConnectionString);
        Assert.Throws<ArgumentException>(() => new QuickBooksConnectionStringBuilder("Foo=1"));
    }
}
