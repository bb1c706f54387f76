/*
 * The kind of certificate store Qbconnector.SSLCertStore names; its number is handed to the
 * connector with the other SSL settings when listening starts.
 */
namespace System.Data.RSSBus.QuickBooks {
    public enum CertStoreTypes {
    }
}
