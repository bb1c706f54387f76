/*
 * A user that Qbconnector lets in: the name and password a remote client gives, and the
 * QuickBooks connection string that user's requests run under.
 */
namespace System.Data.RSSBus.QuickBooks {
    public class AuthorizedUser {
        public string User { get; set; }
        public string Password { get; set; }
        public string QBConnectionString { get; set; }
    }
}
