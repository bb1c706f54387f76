/*
 * Wraps a connector object in a Windows Forms component that a designer can host. The constructor
 * builds the connector, applies its defaults and settles the runtime license, and the properties
 * and methods forward to the connector, turning its ConnectorException into QuickBooksException.
 * The connector calls back through the explicitly implemented event interface. Each callback
 * copies its arguments into an event-args object, raises the matching public event directly or
 * through the InvokeThrough control, and turns handler failures into OnError reports. Callbacks
 * that take a one-element bool array write the handler's decision back into it. SSL certificate
 * settings live in plain fields and reach the connector only when Listening is switched on with
 * EnableSSL set, so they must be assigned first.
 */
using System;
#pragma warning disable 1591
using System.ComponentModel;
using System.Drawing.Design;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;
using nsoftware.InQB;

namespace System.Data.RSSBus.QuickBooks {
    /// <summary>
    /// DefaultEvent makes OnStatus the event a designer wires up by default, and LicenseProvider
    /// names the provider that LicenseManager.Validate consults for this type in the constructor.
    /// </summary>
    [DefaultEvent("OnStatus")]
    [LicenseProvider(typeof(DataAccess.RuntimeLicenseProvider))]
    public class Qbconnector : Component, nsoftware.InQB.IEQBConnectorEvents {

#region Data

        /// <summary>
        /// Created in the constructor with this component as its event sink. Every property getter
        /// reads through it, so it has to exist before any property is touched.
        /// </summary>
        internal nsoftware.InQB.EQBConnector Connector;

        /// <summary>
        /// Holds a key given to the constructor or the RuntimeLicense setter, or cached by its
        /// getter. AddUser, Config, DoEvents, Reset and Shutdown pass this field as it stands to
        /// the deferred license check, not the property, so the getter's lookup does not run for
        /// them.
        /// </summary>
        private string runtimeLicense;

        /// <summary>
        /// Set only when the constructor validates through LicenseManager.Validate directly;
        /// ReleaseResources disposes it and clears it so a second release skips it.
        /// </summary>
        private License license;

        /// <summary>
        /// Becomes true once a key has been handed to LicenseStore.D, either in the constructor
        /// when a key is supplied or in the first public method call. If that call throws, the flag
        /// stays false and the next method call tries again.
        /// </summary>
        private bool licenseChecked = false;

        /// <summary>
        /// Backing field for InvokeThrough; null means events are raised on whatever thread the
        /// connector calls back on.
        /// </summary>
        private Control invokeThrough;

        /// <summary>
        /// Static key passed to LockContext and UnlockContext, so only code holding it can unlock
        /// the license context swapped in by any instance's constructor.
        /// </summary>
        private static readonly object LicenseLock = new object();

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("Runtime license key (derived automatically from the development license).")]
        [Category("QBConnector")]
        [DefaultValue("")]
        [Browsable(false)]
        public string RuntimeLicense {
            get {
                // A key already set by the user or a previous call is returned without any lookup.
                if (runtimeLicense != null && runtimeLicense.Length > 0) return runtimeLicense; //or just return what the user set

                try {
                    int EVAL_METHOD = 0;
                    // The result of the lookup is cached in the field, so later reads return it
                    // through the first branch. EVAL_METHOD is passed by reference but not read
                    // afterwards.
                    runtimeLicense = DataAccess.LicenseStore.Si(14, typeof(Qbconnector), ref EVAL_METHOD);
                } catch (Exception) {
                }
                // Any exception from the lookup is swallowed, and a null field is reported as an
                // empty string, so callers never get null.
                return runtimeLicense == null ? "" : runtimeLicense;
            }
            set {
                // Null and empty values are ignored, so assigning "" leaves an existing key in
                // place.
                if (value != null && value.Length > 0)
                    runtimeLicense = value;
                // "-" clears the key: it first passes the length check and is stored, then this
                // test sets the field back to null, so the next read looks the key up again.
                if (value == "-")
                    runtimeLicense = null;
            }
        }

        private static object GetHostContext() {
            object c = null;
            return c;
        }

        private static object TryGetHostContext() {
            try {
                return GetHostContext();
            } catch {
                return null;
            }
        }

#endregion

#region Construction

        public Qbconnector () : this (null, null) {}
        public Qbconnector (string rtk) : this (null, rtk) {}
        public Qbconnector (IContainer container) : this(container, null) {}

        public Qbconnector (IContainer container, string rtk) {
            if (container != null) container.Add(this);
            // The three values 2080, false and 30 match the DefaultValue attributes of LocalPort,
            // SSLAuthenticateClients and Timeout, whose setters make these same calls. A
            // ConnectorException while creating or configuring the connector is swallowed, so
            // construction goes on.
            try { Connector = new nsoftware.InQB.EQBConnector(this); Connector.JQ(2080); Connector.JD(false); Connector.Jc(30); } catch (DataAccess.ConnectorException) {}

            // An explicit key is stored, checked at once, and marks the license as checked, so the
            // public methods skip their deferred check.
            if (rtk != null) {
                runtimeLicense = rtk;
                int EVAL_METHOD = 0;
                DataAccess.LicenseStore.D(14, typeof(Qbconnector), rtk, ref EVAL_METHOD);
                licenseChecked = true;
            } else {
                // The runtime-context path runs only when a host context is found and
                // LicenseManager reports runtime usage; otherwise the license is validated
                // directly below.
                if (TryGetHostContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
                    // Locking on the LicenseManager type keeps the swap and restore of
                    // CurrentContext from interleaving with other code that takes the same lock.
                    lock (typeof(LicenseManager)) {
                        System.ComponentModel.LicenseContext previousContext = LicenseManager.CurrentContext;
                        try {
                            try {
                                LicenseManager.CurrentContext = new DataAccess.RuntimeLicenseContext();
                                LicenseManager.LockContext(LicenseLock);
                                // Failures here are swallowed and the returned license is not
                                // kept, so on this path ReleaseResources has no license to
                                // dispose.
                                LicenseManager.Validate(typeof(Qbconnector), this);
                            } catch (Exception) {
                            }
                        } finally {
                            // The context must be unlocked before CurrentContext is reassigned,
                            // because LicenseManager refuses to change a locked context.
                            LicenseManager.UnlockContext(LicenseLock);
                            LicenseManager.CurrentContext = previousContext;
                        }
                    }
                } else {
                    // LicenseManager.Validate throws LicenseException when no license can be
                    // granted, so construction fails on this path. Otherwise the license is kept
                    // for disposal.
                    license = LicenseManager.Validate(typeof(Qbconnector), this);
                }
            }
        }

        /// <summary>
        /// Releases the license first, if one is held, and then disposes the connector.
        /// </summary>
        private void ReleaseResources() {
            if (license != null) {
                license.Dispose();
                license = null;
            }
            Connector.Dispose();
        }

        protected override void Dispose(bool disposing) {
            // The finally block ensures base.Dispose runs even if releasing the license or the
            // connector throws.
            try { ReleaseResources(); } finally { base.Dispose(disposing); }
        }

#endregion

        [ParenthesizePropertyName(true)]
        [Editor(typeof(AboutQbconnectorTypeEditor), typeof(UITypeEditor))]
        [DefaultValue("QuickBooks Integrator V5 - www.nsoftware.com")]
        [Description("Information about the component. Click to visit the product web page.")]
        public string About {
            get {
                // The getter returns a fixed string and the setter discards its value, so the
                // property only displays text.
                return "RSSBus ADO.NET Provider for QuickBooks V3 [Build 4846]";
            }
            set {}
        }

    #region Events

        public delegate void OnAuthorizationHandler(object sender, QbconnectorAuthorizationEventArgs e);
        public delegate void OnConnectedHandler(object sender, QbconnectorConnectedEventArgs e);
        public delegate void OnConnectionRequestHandler(object sender, QbconnectorConnectionRequestEventArgs e);
        public delegate void OnDisconnectedHandler(object sender, QbconnectorDisconnectedEventArgs e);
        public delegate void OnErrorHandler(object sender, QbconnectorErrorEventArgs e);
        public delegate void OnHeaderHandler(object sender, QbconnectorHeaderEventArgs e);
        public delegate void OnRequestHandler(object sender, QbconnectorRequestEventArgs e);
        public delegate void OnResponseHandler(object sender, QbconnectorResponseEventArgs e);
        public delegate void OnSSLClientAuthenticationHandler(object sender, QbconnectorSSLClientAuthenticationEventArgs e);
        public delegate void OnSSLStatusHandler(object sender, QbconnectorSSLStatusEventArgs e);
        public delegate void OnStatusHandler(object sender, QbconnectorStatusEventArgs e);
        [Description("Fired when the client presents its credentials to the server.")]
        public event OnAuthorizationHandler OnAuthorization;
        [Description("Fired immediately after a connection completes (or fails).")]
        public event OnConnectedHandler OnConnected;
        [Description("Fired when a request for connection comes from a remote host.")]
        public event OnConnectionRequestHandler OnConnectionRequest;
        [Description("Fired when a connection is closed.")]
        public event OnDisconnectedHandler OnDisconnected;
        [Description("Information about errors during data delivery.")]
        public event OnErrorHandler OnError;
        [Description("HTTP headers sent by the client.")]
        public event OnHeaderHandler OnHeader;
        [Description("Fired when a client sends a request to the component.")]
        public event OnRequestHandler OnRequest;
        [Description("Fired when the component sends a response to the client.")]
        public event OnResponseHandler OnResponse;
        [Description("Fired when the client presents its credentials to the server.")]
        public event OnSSLClientAuthenticationHandler OnSSLClientAuthentication;
        [Description("Shows the progress of the secure connection.")]
        public event OnSSLStatusHandler OnSSLStatus;
        [Description("Shows the status of the server as clients connect and transactions are made.")]
        public event OnStatusHandler OnStatus;

        /// <summary>
        /// Setting a Control here makes every callback below marshal its event onto that control's
        /// thread when called from another thread.
        /// </summary>
        [DefaultValue((string)null)]
        [Browsable(true)]
        [Description("If set to a valid Control, all event calls are synchronized through it.")]
        public Control InvokeThrough {
            get { return invokeThrough; }
            set { invokeThrough = value; }
        }

        /// <summary>
        /// Authorization callback: the caller's verdict arrives in valid[0]. The handler may change
        /// it through the event args, and the result is copied back into the same array element
        /// after the handler runs.
        /// </summary>
        void nsoftware.InQB.IEQBConnectorEvents.t(string userName, int code, string password, string qbConnectionString, bool[] valid) {
            if (OnAuthorization != null) {
                QbconnectorAuthorizationEventArgs e = new QbconnectorAuthorizationEventArgs();
                e.User = userName;
                e.Code = code;
                e.Password = password;
                e.ConnectionString = qbConnectionString;
                e.Accept = valid[0];

                try {
                    // Marshalling is used only when a control is set and reports InvokeRequired.
                    // Otherwise, including on the control's own thread, the handler runs directly,
                    // which keeps a call from the UI thread from queueing behind itself.
                    if ((this.InvokeThrough != null) && (this.InvokeThrough.InvokeRequired)) {
                        // Locking on the component means only one marshalled event per instance
                        // waits on the UI thread at a time.
                        lock (this) {
                            // BeginInvoke queues the handler on the control's thread. The loop
                            // then calls DataAccess.UiWaiter.Wait with 10 until the call reports
                            // completion, and EndInvoke finishes it.
                            IAsyncResult result = InvokeThrough.BeginInvoke(OnAuthorization, new object[] { this, e });
                            while (!result.IsCompleted)
                                DataAccess.UiWaiter.Wait(this, 10);
                            InvokeThrough.EndInvoke(result);
                        }
                    } else {
                        OnAuthorization(this, e);
                    }
                }
                catch (Exception e_) {
                    // Any exception from the handler or the marshalling is wrapped with code -1
                    // and a prefixed message. It is then raised through OnError if that event has
                    // subscribers, and dropped otherwise.
                    DataAccess.ConnectorException ex = new DataAccess.ConnectorException(-1, "External application error: " + e_.Message);
                    if (OnError != null) {
                        QbconnectorErrorEventArgs err = new QbconnectorErrorEventArgs();
                        err.ErrorCode = ex.GetCode();
                        err.Description = ex.GetDescription();
                        OnError(this, err);
                    }
                }
                // Runs even after a handler exception. For example, if valid[0] arrives true and
                // the handler sets the flag to false before throwing, the caller still sees false.
                valid[0] = e.Accept;
            }
        }

        /// <summary>
        /// Connected callback: raises OnConnected with the connection id, status code and
        /// description, using the same marshalling and error routing as the authorization callback.
        /// </summary>
        void nsoftware.InQB.IEQBConnectorEvents.G(string connectionId, int statusCode, string description) {
            if (OnConnected != null) {
                QbconnectorConnectedEventArgs e = new QbconnectorConnectedEventArgs();
                e.ConnectionId = connectionId;
                e.StatusCode = statusCode;
                e.Description = description;

                try {
                    if ((this.InvokeThrough != null) && (this.InvokeThrough.InvokeRequired)) {
                        lock (this) {
                            IAsyncResult result = InvokeThrough.BeginInvoke(OnConnected, new object[] { this, e });
                            while (!result.IsCompleted)
                                DataAccess.UiWaiter.Wait(this, 10);
                            InvokeThrough.EndInvoke(result);
                        }
                    } else {
                        OnConnected(this, e);
                    }
                }
                catch (Exception e_) {
                    DataAccess.ConnectorException ex = new DataAccess.ConnectorException(-1, "External application error: " + e_.Message);
                    if (OnError != null) {
                        QbconnectorErrorEventArgs err = new QbconnectorErrorEventArgs();
                        err.ErrorCode = ex.GetCode();
                        err.Description = ex.GetDescription();
                        OnError(this, err);
                    }
                }
            }
        }

        /// <summary>
        /// Connection-request callback: the remote address and port are shown to the handler, and
        /// accept[0] carries the accept decision both in and out.
        /// </summary>
        void nsoftware.InQB.IEQBConnectorEvents.a(string address, int port, bool[] accept) {
            if (OnConnectionRequest != null) {
                QbconnectorConnectionRequestEventArgs e = new QbconnectorConnectionRequestEventArgs();
                e.Address = address;
                e.Port = port;
                e.Accept = accept[0];

                try {
                    if ((this.InvokeThrough != null) && (this.InvokeThrough.InvokeRequired)) {
                        lock (this) {
                            IAsyncResult result = InvokeThrough.BeginInvoke(OnConnectionRequest, new object[] { this, e });
                            while (!result.IsCompleted)
                                DataAccess.UiWaiter.Wait(this, 10);
                            InvokeThrough.EndInvoke(result);
                        }
                    } else {
                        OnConnectionRequest(this, e);
                    }
                }
                catch (Exception e_) {
                    DataAccess.ConnectorException ex = new DataAccess.ConnectorException(-1, "External application error: " + e_.Message);
                    if (OnError != null) {
                        QbconnectorErrorEventArgs err = new QbconnectorErrorEventArgs();
                        err.ErrorCode = ex.GetCode();
                        err.Description = ex.GetDescription();
                        OnError(this, err);
                    }
                }
                // The handler's choice replaces the incoming value. For example, true in with the
                // handler setting the flag to false gives false back to the caller. With no
                // OnConnectionRequest subscribers the array is left untouched.
                accept[0] = e.Accept;
            }
        }

        /// <summary>
        /// Disconnected callback: raises OnDisconnected with the connection id, status code and
        /// description.
        /// </summary>
        void nsoftware.InQB.IEQBConnectorEvents.Q(string connectionId, int statusCode, string description) {
            if (OnDisconnected != null) {
                QbconnectorDisconnectedEventArgs e = new QbconnectorDisconnectedEventArgs();
                e.ConnectionId = connectionId;
                e.StatusCode = statusCode;
                e.Description = description;

                try {
                    if ((this.InvokeThrough != null) && (this.InvokeThrough.InvokeRequired)) {
                        lock (this) {
                            IAsyncResult result = InvokeThrough.BeginInvoke(OnDisconnected, new object[] { this, e });
                            while (!result.IsCompleted) DataAccess.UiWaiter.Wait(this, 10);
                            InvokeThrough.EndInvoke(result);
                        }
                    } else {
                        OnDisconnected(this, e);
                    }
                }
                catch (Exception e_) {
                    DataAccess.ConnectorException ex = new DataAccess.ConnectorException(-1, "External application error: " + e_.Message);
                    if (OnError != null) {
                        QbconnectorErrorEventArgs err = new QbconnectorErrorEventArgs();
                        err.ErrorCode = ex.GetCode();
                        err.Description = ex.GetDescription();
                        OnError(this, err);
                    }
                }
            }
        }

        /// <summary>
        /// Error callback: raises OnError with the connector's code and description.
        /// </summary>
        void nsoftware.InQB.IEQBConnectorEvents.tP(int errorCode, string description) {
            if (OnError != null) {
                QbconnectorErrorEventArgs e = new QbconnectorErrorEventArgs();
                e.ErrorCode = errorCode;
                e.Description = description;

                try {
                    if ((this.InvokeThrough != null) && (this.InvokeThrough.InvokeRequired)) {
                        lock (this) {
                            IAsyncResult result = InvokeThrough.BeginInvoke(OnError, new object[] { this, e });
                            while (!result.IsCompleted) DataAccess.UiWaiter.Wait(this, 10);
                            InvokeThrough.EndInvoke(result);
                        }
                    } else {
                        OnError(this, e);
                    }
                } catch (Exception) {
                }
            }
        }

        /// <summary>
        /// Header callback: raises OnHeader once per header with the connection id, field name and
        /// value.
        /// </summary>
        void nsoftware.InQB.IEQBConnectorEvents.D(string connectionId, string field, string value) {
            if (OnHeader != null) {
                QbconnectorHeaderEventArgs e = new QbconnectorHeaderEventArgs();
                e.ConnectionId = connectionId;
                e.Field = field;
                e.Value = value;

                try {
                    if ((this.InvokeThrough != null) && (this.InvokeThrough.InvokeRequired)) {
                        lock (this) {
                            IAsyncResult result = InvokeThrough.BeginInvoke(OnHeader, new object[] { this, e });
                            while (!result.IsCompleted) DataAccess.UiWaiter.Wait(this, 10);
                            InvokeThrough.EndInvoke(result);
                        }
                    } else {
                        OnHeader(this, e);
                    }
                }
                catch (Exception e_) {
                    DataAccess.ConnectorException ex = new DataAccess.ConnectorException(-1, "External application error: " + e_.Message);
                    if (OnError != null) {
                        QbconnectorErrorEventArgs err = new QbconnectorErrorEventArgs();
                        err.ErrorCode = ex.GetCode();
                        err.Description = ex.GetDescription();
                        OnError(this, err);
                    }
                }
            }
        }

        /// <summary>
        /// Request callback: raises OnRequest with the connection id, numeric request type and URL.
        /// </summary>
        void nsoftware.InQB.IEQBConnectorEvents.c(string connectionId, int requestType, string url) {
            if (OnRequest != null) {
                QbconnectorRequestEventArgs e = new QbconnectorRequestEventArgs();
                e.ConnectionId = connectionId;
                e.RequestType = requestType;
                e.Url = url;

                try {
                    if ((this.InvokeThrough != null) && (this.InvokeThrough.InvokeRequired)) {
                        lock (this) {
                            IAsyncResult result = InvokeThrough.BeginInvoke(OnRequest, new object[] { this, e });
                            while (!result.IsCompleted) DataAccess.UiWaiter.Wait(this, 10);
                            InvokeThrough.EndInvoke(result);
                        }
                    } else {
                        OnRequest(this, e);
                    }
                }
                catch (Exception e_) {
                    DataAccess.ConnectorException ex = new DataAccess.ConnectorException(-1, "External application error: " + e_.Message);
                    if (OnError != null) {
                        QbconnectorErrorEventArgs err = new QbconnectorErrorEventArgs();
                        err.ErrorCode = ex.GetCode();
                        err.Description = ex.GetDescription();
                        OnError(this, err);
                    }
                }
            }
        }

        /// <summary>
        /// Response callback: raises OnResponse with the connection id, status code and
        /// description.
        /// </summary>
        void nsoftware.InQB.IEQBConnectorEvents.o(string connectionId, int statusCode, string description) {
            if (OnResponse != null) {
                QbconnectorResponseEventArgs e = new QbconnectorResponseEventArgs();
                e.ConnectionId = connectionId;
                e.StatusCode = statusCode;
                e.Description = description;

                try {
                    if ((this.InvokeThrough != null) && (this.InvokeThrough.InvokeRequired)) {
                        lock (this) {
                            IAsyncResult result = InvokeThrough.BeginInvoke(OnResponse, new object[] { this, e });
                            while (!result.IsCompleted) DataAccess.UiWaiter.Wait(this, 10);
                            InvokeThrough.EndInvoke(result);
                        }
                    } else {
                        OnResponse(this, e);
                    }
                }
                catch (Exception e_) {
                    DataAccess.ConnectorException ex = new DataAccess.ConnectorException(-1, "External application error: " + e_.Message);
                    if (OnError != null) {
                        QbconnectorErrorEventArgs err = new QbconnectorErrorEventArgs();
                        err.ErrorCode = ex.GetCode();
                        err.Description = ex.GetDescription();
                        OnError(this, err);
                    }
                }
            }
        }

        /// <summary>
        /// Client-certificate callback: the encoded certificate, subject, issuer and status are
        /// shown to the handler, and accept[0] carries the acceptance decision in and out.
        /// </summary>
        void nsoftware.InQB.IEQBConnectorEvents.S(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
            if (OnSSLClientAuthentication != null) {
                QbconnectorSSLClientAuthenticationEventArgs e = new QbconnectorSSLClientAuthenticationEventArgs();
                e.ConnectionId = connectionId;
                e.CertEncoded = certEncoded;
                e.CertSubject = certSubject;
                e.CertIssuer = certIssuer;
                e.Status = status;
                e.Accept = accept[0];

                try {
                    if ((this.InvokeThrough != null) && (this.InvokeThrough.InvokeRequired)) {
                        lock (this) {
                            IAsyncResult result = InvokeThrough.BeginInvoke(OnSSLClientAuthentication, new object[] { this, e });
                            while (!result.IsCompleted) DataAccess.UiWaiter.Wait(this, 10);
                            InvokeThrough.EndInvoke(result);
                        }
                    } else {
                        OnSSLClientAuthentication(this, e);
                    }
                }
                catch (Exception e_) {
                    DataAccess.ConnectorException ex = new DataAccess.ConnectorException(-1, "External application error: " + e_.Message);
                    if (OnError != null) {
                        QbconnectorErrorEventArgs err = new QbconnectorErrorEventArgs();
                        err.ErrorCode = ex.GetCode();
                        err.Description = ex.GetDescription();
                        OnError(this, err);
                    }
                }
                // As with the other array callbacks, the handler's flag is written back even if
                // the handler threw.
                accept[0] = e.Accept;
            }
        }

        /// <summary>
        /// SSL status callback: raises OnSSLStatus with the connection id and message.
        /// </summary>
        void nsoftware.InQB.IEQBConnectorEvents.tV(string connectionId, string message) {
            if (OnSSLStatus != null) {
                QbconnectorSSLStatusEventArgs e = new QbconnectorSSLStatusEventArgs();
                e.ConnectionId = connectionId;
                e.Message = message;

                try {
                    if ((this.InvokeThrough != null) && (this.InvokeThrough.InvokeRequired)) {
                        lock (this) {
                            IAsyncResult result = InvokeThrough.BeginInvoke(OnSSLStatus, new object[] { this, e });
                            while (!result.IsCompleted) DataAccess.UiWaiter.Wait(this, 10);
                            InvokeThrough.EndInvoke(result);
                        }
                    } else {
                        OnSSLStatus(this, e);
                    }
                }
                catch (Exception e_) {
                    DataAccess.ConnectorException ex = new DataAccess.ConnectorException(-1, "External application error: " + e_.Message);
                    if (OnError != null) {
                        QbconnectorErrorEventArgs err = new QbconnectorErrorEventArgs();
                        err.ErrorCode = ex.GetCode();
                        err.Description = ex.GetDescription();
                        OnError(this, err);
                    }
                }
            }
        }

        /// <summary>
        /// Status callback: raises OnStatus, the designer's default event, with the connection id
        /// and description.
        /// </summary>
        void nsoftware.InQB.IEQBConnectorEvents.tZ(string connectionId, string description) {
            if (OnStatus != null) {
                QbconnectorStatusEventArgs e = new QbconnectorStatusEventArgs();
                e.ConnectionId = connectionId;
                e.Description = description;

                try {
                    if ((this.InvokeThrough != null) && (this.InvokeThrough.InvokeRequired)) {
                        lock (this) {
                            IAsyncResult result = InvokeThrough.BeginInvoke(OnStatus, new object[] { this, e });
                            while (!result.IsCompleted) DataAccess.UiWaiter.Wait(this, 10);
                            InvokeThrough.EndInvoke(result);
                        }
                    } else {
                        OnStatus(this, e);
                    }
                }
                catch (Exception e_) {
                    DataAccess.ConnectorException ex = new DataAccess.ConnectorException(-1, "External application error: " + e_.Message);
                    if (OnError != null) {
                        QbconnectorErrorEventArgs err = new QbconnectorErrorEventArgs();
                        err.ErrorCode = ex.GetCode();
                        err.Description = ex.GetDescription();
                        OnError(this, err);
                    }
                }
            }
        }

    #region Custom Methods
        /// <summary>
        /// Scans the connector's user list by index and compares names without regard to case. Only
        /// the first match is removed. For example, with "admin" and "SALES" stored,
        /// RemoveUser("sales") removes index 1 and returns.
        /// </summary>
        public void RemoveUser(String user){
           for(int i=0; i<Connector.iS();i++){
                if(String.Compare(user,Connector.JW(i),true) == 0){
                    Connector.JM(i);
                    return;
                }
           }
           // Reached when no name matches, including when the list is empty, and reported with
           // code -1.
           throw new QuickBooksException(-1,"User does not exist");
       }

       /// <summary>
       /// Matches on the User name alone, so the password and connection string in the object play
       /// no part.
       /// </summary>
       public void RemoveUser(AuthorizedUser user){
           RemoveUser(user.User);
       }

       /// <summary>
       /// Unpacks the object into the three-string overload, which runs the deferred license check.
       /// </summary>
       public void AddUser(AuthorizedUser user) {
           AddUser(user.User,user.Password,user.QBConnectionString);
       }
    #endregion

#endregion

#region Properties

        /// <summary>
        /// The four SSL fields below are not sent to the connector when they are assigned. The
        /// Listening setter passes them on when it switches listening on with EnableSSL true.
        /// </summary>
        private string sslCertStore;

        private CertStoreTypes sslCertStoreType;

        private string sslCertSubject;

        private string sslCertStorePassword;

        public string SSLCertStore {
            get { return sslCertStore; }
            set { sslCertStore = value; }
        }

        public CertStoreTypes SSLCertStoreType {
            get { return sslCertStoreType; }
            set { sslCertStoreType = value; }
        }

        public string SSLCertSubject {
            get { return sslCertSubject; }
            set { sslCertSubject = value; }
        }

        public string SSLCertStorePassword {
            get { return sslCertStorePassword; }
            set { sslCertStorePassword = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("QBConnector")]
        [Description("Opens or closes a persistent connection to QuickBooks.")]
        [ReadOnly(true)]
        [DefaultValue(false)]
        public bool ConnectedToQB {
            // Read-only; the value comes straight from the connector on each read.
            get { return Connector.iU(); }
        }

        [Category("QBConnector")]
        [DefaultValue(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Indicates whether server starts in SSL-mode.")]
        [Browsable(false)]
        public bool EnableSSL {
            get {
                return Connector.iH();
            }
            set {
               try {
                    // Connector failures are rethrown as QuickBooksException with the same code,
                    // description and inner exception. The other wrapped setters and public
                    // methods follow the same pattern.
                    Connector.JF(value);
                }
                catch(DataAccess.ConnectorException e) {
                    throw new QuickBooksException(e.GetCode(),e.GetDescription(),e.InnerException);
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("QBConnector")]
        [DefaultValue(false)]
        [Browsable(false)]
        [Description("If True, the component accepts incoming connections on LocalPort.")]
        public bool Listening {
            get {
                return Connector.iK();
            }
            set {
                try {
                    // When listening is being turned on with EnableSSL set, the certificate
                    // settings are passed first, with the store type enum cast to its int value.
                    // When listening is turned off, or SSL is off, this step is skipped.
                    if(value && EnableSSL)
                        Connector.D((int)SSLCertStoreType,SSLCertStore,
                SSLCertStorePassword,SSLCertSubject);
                    // A ConnectorException from either the certificate call or this call surfaces
                    // as QuickBooksException, so a failed certificate setup stops listening from
                    // starting.
                    Connector.JG(value);
                }
                catch(DataAccess.ConnectorException e) {
                    throw new QuickBooksException(e.GetCode(),e.GetDescription(),e.InnerException);
                }
            }
        }

        [DefaultValue("")]
        [Category("QBConnector")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
        public string LocalHost {
            get {
                return Connector.ii();
            }
            set {
                try {
                    // Passes the host or interface name to the connector unchanged; the getter
                    // reads it back from the connector.
                    Connector.Ja(value);
                } catch(DataAccess.ConnectorException e) {
                    throw new QuickBooksException(e.GetCode(),e.GetDescription(),e.InnerException);
                }
            }
        }

        [Description("The TCP port in the local host where the component listens.")]
        [Category("QBConnector")]
        [DefaultValue(2080)]
        [Browsable(true)]
        public int LocalPort {
            get {
                return Connector.iN();
            }
            set {
               try {
                 // The default of 2080 comes from the constructor's initial call; changes go
                 // straight to the connector.
                 Connector.JQ(value);
               }
               catch(DataAccess.ConnectorException e) {
                throw new QuickBooksException(e.GetCode(),e.GetDescription(),e.InnerException);
               }
            }
        }

        [Category("QBConnector")]
        [DefaultValue(false)]
        [Browsable(true)]
        [Description("If true, the server asks the client(s) for a certificate.")]
        public bool SSLAuthenticateClients {
            get {
                return Connector.iJ();
            }
            set {
                try {
                    // The default of false is applied in the constructor.
                    Connector.JD(value);
                } catch(DataAccess.ConnectorException e) {
                    throw new QuickBooksException(e.GetCode(),e.GetDescription(),e.InnerException);
                }
            }
        }

        [Browsable(true)]
        [DefaultValue(30)]
        [Description("An initial timeout value to be used by incoming connections.")]
        [Category("QBConnector")]
        public int Timeout {
            get {
                return Connector.iR();
            }
            set {
                try {
                    // The default of 30 is applied in the constructor.
                    Connector.Jc(value);
                }
                catch(DataAccess.ConnectorException e) {
                    throw new QuickBooksException(e.GetCode(),e.GetDescription(),e.InnerException);
                }
            }
        }

#endregion

#region Public Methods

        /// <summary>
        /// Runs the deferred license check with the runtimeLicense field on first use, then hands
        /// the three strings to the connector.
        /// </summary>
        public void AddUser(String user,String password,String QBConnectionString) {
           int EVAL_METHOD=0;
           if(!licenseChecked) {
                  DataAccess.LicenseStore.D(14, typeof(Qbconnector), runtimeLicense, ref EVAL_METHOD);
                  licenseChecked=true;
           }
           try { Connector.SH(user,password,QBConnectionString); }
           catch(DataAccess.ConnectorException ex) {
              throw new QuickBooksException(ex.GetCode(),ex.GetDescription(),ex.InnerException);
           }
        }

        /// <summary>
        /// Passes the configuration string to the connector and returns the connector's reply
        /// string, after the same deferred license check.
        /// </summary>
        public string Config(string configurationString) {
          int EVAL_METHOD=0;
          if(!licenseChecked){
              DataAccess.LicenseStore.D(14, typeof(Qbconnector), runtimeLicense, ref EVAL_METHOD);
              licenseChecked=true;
          }
          try {return Connector.Jo(configurationString); }
          catch(DataAccess.ConnectorException ex) {
            throw new QuickBooksException(ex.GetCode(),ex.GetDescription(),ex.InnerException);
          }
        }

        /// <summary>
        /// Forwards to Connector.iY after the deferred license check.
        /// </summary>
        public void DoEvents(){
          int EVAL_METHOD=0;
          if (!licenseChecked) {
              DataAccess.LicenseStore.D(14, typeof(Qbconnector), runtimeLicense, ref EVAL_METHOD);
              licenseChecked=true;
          }
          try { Connector.iY(); }
          catch(DataAccess.ConnectorException ex) {
            throw new QuickBooksException(ex.GetCode(),ex.GetDescription(),ex.InnerException);
          }
        }

        /// <summary>
        /// Forwards to Connector.ix after the deferred license check.
        /// </summary>
        public void Reset() {
          int EVAL_METHOD=0;
          if(!licenseChecked) {
              DataAccess.LicenseStore.D(14, typeof(Qbconnector), runtimeLicense, ref EVAL_METHOD);
              licenseChecked=true;
          }
          try { Connector.ix(); }
          catch(DataAccess.ConnectorException ex) {
            throw new QuickBooksException(ex.GetCode(),ex.GetDescription(),ex.InnerException);
          }
        }

        /// <summary>
        /// Forwards to Connector.iB after the deferred license check.
        /// </summary>
        public void Shutdown(){
          int EVAL_METHOD=0;
          if(!licenseChecked) {
            DataAccess.LicenseStore.D(14, typeof(Qbconnector), runtimeLicense, ref EVAL_METHOD);
            licenseChecked=true;
          }
          try { Connector.iB(); }
          catch(DataAccess.ConnectorException ex) {
            throw new QuickBooksException(ex.GetCode(),ex.GetDescription(),ex.InnerException);
          }
        }

#endregion
    }
}
#pragma warning restore 1591
