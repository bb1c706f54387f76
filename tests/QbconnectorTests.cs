/*
 * Checks that constructing the component, with or without a key argument, throws a licence
 * exception.
 */
using System.ComponentModel;
using System.Data.RSSBus.QuickBooks;

public class QbconnectorTests
{
    [Fact]
    public void CreatingTheComponentReachesTheLicenceCheckAndIsRefused()
    {
        Assert.Throws<LicenseException>(() => new Qbconnector());
        Assert.Throws<LicenseException>(() => new Qbconnector("any key"));
    }
}
