/*
 * The arguments of Qbconnector's events. Each callback fills the fields before it raises the
 * event, and reads the accept flags back after the handler ran.
 */
namespace System.Data.RSSBus.QuickBooks {
    /// <summary>Raised when the client presents its credentials; the handler sets cqv to accept them.</summary>
    public class QbconnectorAuthorizationEventArgs : EventArgs {
        /// <summary>The user name.</summary>
        public string L;
        /// <summary>The code.</summary>
        public int cqu;
        /// <summary>The password.</summary>
        public string t;
        /// <summary>The QuickBooks connection string.</summary>
        public string S;
        /// <summary>The whether the credentials are accepted.</summary>
        public bool cqv;
    }

    /// <summary>Raised when a connection completes or fails.</summary>
    public class QbconnectorConnectedEventArgs : EventArgs {
        /// <summary>The connection id.</summary>
        public string L;
        /// <summary>The status code.</summary>
        public int cqw;
        /// <summary>The description.</summary>
        public string t;
    }

    /// <summary>Raised when a remote host asks to connect; the handler sets cqy to accept it.</summary>
    public class QbconnectorConnectionRequestEventArgs : EventArgs {
        /// <summary>The remote address.</summary>
        public string L;
        /// <summary>The remote port.</summary>
        public int cqx;
        /// <summary>The whether the connection is accepted.</summary>
        public bool cqy;
    }

    /// <summary>Raised when a connection is closed.</summary>
    public class QbconnectorDisconnectedEventArgs : EventArgs {
        /// <summary>The connection id.</summary>
        public string L;
        /// <summary>The status code.</summary>
        public int cqz;
        /// <summary>The description.</summary>
        public string t;
    }

    /// <summary>Raised when an error during data delivery.</summary>
    public class QbconnectorErrorEventArgs : EventArgs {
        /// <summary>The error code.</summary>
        public int L;
        /// <summary>The description.</summary>
        public string cra;
    }

    /// <summary>Raised when one HTTP header sent by the client.</summary>
    public class QbconnectorHeaderEventArgs : EventArgs {
        /// <summary>The connection id.</summary>
        public string L;
        /// <summary>The field name.</summary>
        public string t;
        /// <summary>The value.</summary>
        public string S;
    }

    /// <summary>Raised when a client sends a request.</summary>
    public class QbconnectorRequestEventArgs : EventArgs {
        /// <summary>The connection id.</summary>
        public string L;
        /// <summary>The request type.</summary>
        public int crb;
        /// <summary>The URL.</summary>
        public string t;
    }

    /// <summary>Raised when the component sends a response.</summary>
    public class QbconnectorResponseEventArgs : EventArgs {
        /// <summary>The connection id.</summary>
        public string L;
        /// <summary>The status code.</summary>
        public int crc;
        /// <summary>The description.</summary>
        public string t;
    }

    /// <summary>Raised when the client presents its certificate; the handler sets cre to accept it.</summary>
    public class QbconnectorSSLClientAuthenticationEventArgs : EventArgs {
        /// <summary>The connection id.</summary>
        public string L;
        /// <summary>The encoded certificate.</summary>
        public byte[] crd;
        /// <summary>The certificate subject.</summary>
        public string t;
        /// <summary>The certificate issuer.</summary>
        public string S;
        /// <summary>The status.</summary>
        public string U;
        /// <summary>The whether the certificate is accepted.</summary>
        public bool cre;
    }

    /// <summary>Raised when progress of the secure connection.</summary>
    public class QbconnectorSSLStatusEventArgs : EventArgs {
        /// <summary>The connection id.</summary>
        public string L;
        /// <summary>The message.</summary>
        public string t;
    }

    /// <summary>Raised when server status as clients connect and transactions are made.</summary>
    public class QbconnectorStatusEventArgs : EventArgs {
        /// <summary>The connection id.</summary>
        public string L;
        /// <summary>The description.</summary>
        public string t;
    }
}
