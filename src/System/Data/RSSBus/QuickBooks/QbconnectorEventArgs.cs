/*
 * The arguments of Qbconnector's events. Each callback fills the fields before it raises the
 * event, and reads the accept flags back after the handler ran.
 */
namespace System.Data.RSSBus.QuickBooks {
    /// <summary>Raised when the client presents its credentials; the handler sets Accept to accept them.</summary>
    public class QbconnectorAuthorizationEventArgs : EventArgs {
        /// <summary>The user name.</summary>
        public string User;
        /// <summary>The code.</summary>
        public int Code;
        /// <summary>The password.</summary>
        public string Password;
        /// <summary>The QuickBooks connection string.</summary>
        public string ConnectionString;
        /// <summary>Whether the credentials are accepted.</summary>
        public bool Accept;
    }

    /// <summary>Raised when a connection completes or fails.</summary>
    public class QbconnectorConnectedEventArgs : EventArgs {
        /// <summary>The connection id.</summary>
        public string ConnectionId;
        /// <summary>The status code.</summary>
        public int StatusCode;
        /// <summary>The description.</summary>
        public string Description;
    }

    /// <summary>Raised when a remote host asks to connect; the handler sets Accept to accept it.</summary>
    public class QbconnectorConnectionRequestEventArgs : EventArgs {
        /// <summary>The remote address.</summary>
        public string Address;
        /// <summary>The remote port.</summary>
        public int Port;
        /// <summary>Whether the connection is accepted.</summary>
        public bool Accept;
    }

    /// <summary>Raised when a connection is closed.</summary>
    public class QbconnectorDisconnectedEventArgs : EventArgs {
        /// <summary>The connection id.</summary>
        public string ConnectionId;
        /// <summary>The status code.</summary>
        public int StatusCode;
        /// <summary>The description.</summary>
        public string Description;
    }

    /// <summary>Raised on an error during data delivery.</summary>
    public class QbconnectorErrorEventArgs : EventArgs {
        /// <summary>The error code.</summary>
        public int ErrorCode;
        /// <summary>The description.</summary>
        public string Description;
    }

    /// <summary>Raised for each HTTP header the client sends.</summary>
    public class QbconnectorHeaderEventArgs : EventArgs {
        /// <summary>The connection id.</summary>
        public string ConnectionId;
        /// <summary>The field name.</summary>
        public string Field;
        /// <summary>The value.</summary>
        public string Value;
    }

    /// <summary>Raised when a client sends a request.</summary>
    public class QbconnectorRequestEventArgs : EventArgs {
        /// <summary>The connection id.</summary>
        public string ConnectionId;
        /// <summary>The request type.</summary>
        public int RequestType;
        /// <summary>The URL.</summary>
        public string Url;
    }

    /// <summary>Raised when the component sends a response.</summary>
    public class QbconnectorResponseEventArgs : EventArgs {
        /// <summary>The connection id.</summary>
        public string ConnectionId;
        /// <summary>The status code.</summary>
        public int StatusCode;
        /// <summary>The description.</summary>
        public string Description;
    }

    /// <summary>Raised when the client presents its certificate; the handler sets Accept to accept it.</summary>
    public class QbconnectorSSLClientAuthenticationEventArgs : EventArgs {
        /// <summary>The connection id.</summary>
        public string ConnectionId;
        /// <summary>The encoded certificate.</summary>
        public byte[] CertEncoded;
        /// <summary>The certificate subject.</summary>
        public string CertSubject;
        /// <summary>The certificate issuer.</summary>
        public string CertIssuer;
        /// <summary>The status.</summary>
        public string Status;
        /// <summary>Whether the certificate is accepted.</summary>
        public bool Accept;
    }

    /// <summary>Raised as the secure connection progresses.</summary>
    public class QbconnectorSSLStatusEventArgs : EventArgs {
        /// <summary>The connection id.</summary>
        public string ConnectionId;
        /// <summary>The message.</summary>
        public string Message;
    }

    /// <summary>Raised with the server status as clients connect and transactions are made.</summary>
    public class QbconnectorStatusEventArgs : EventArgs {
        /// <summary>The connection id.</summary>
        public string ConnectionId;
        /// <summary>The description.</summary>
        public string Description;
    }
}
