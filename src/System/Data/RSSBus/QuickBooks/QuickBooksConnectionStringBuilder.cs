/*
 * Maps a connection string to 38 typed settings and back. Each setting lives in a private backing
 * field that its property returns. Each setter also writes the value, converted to a string, into
 * the base builder's dictionary under its display name. The indexer and TryGetValue accept either
 * the display name or a compact lowercase key, case-insensitively. Writes through the indexer pass
 * through SetProperty into the same setters, so parsing, indexing and direct property access all
 * keep field and dictionary in step. Clear and Remove put the fields back to the defaults that the
 * DefaultValue attributes declare.
 */
namespace System.Data.RSSBus.QuickBooks {
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;				
  using System.Data.Common;

  /// <summary>
  /// DefaultProperty makes a property grid select Location first. RefreshProperties.All on every
  /// setting makes the grid re-read all values after any one changes. A change can rewrite the base
  /// dictionary and so the ConnectionString text.
  /// </summary>
  [DefaultProperty("Location")]
  public class QuickBooksConnectionStringBuilder : DbConnectionStringBuilder { 
  	
    /// <summary>
    /// Passing an empty string sends construction through the default path, so a new builder starts
    /// as "Offline=False".
    /// </summary>
    public QuickBooksConnectionStringBuilder() : this("") {}  
    /// <summary>
    /// OrdinalIgnoreCase compares characters without culture rules and ignores case only, so "AUTO
    /// CACHE" matches "Auto Cache". "Auto  Cache", with two spaces, or "Auto-Cache" match nothing.
    /// </summary>
    private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

    /// <summary>
    /// Builds from a caller string, or from the default string when it is null or empty.
    /// </summary>
    public QuickBooksConnectionStringBuilder(string connString) {
	  // Clear runs before parsing so every string field holds its default rather than null. A
	  // setting absent from connString then reads as "" or its declared default instead of null.
	  Clear();
	  // Assigns through the hiding property below, not the base one, so an empty argument is
	  // replaced by the default string.
	  ConnectionString = connString;
	}
    
	/// <summary>
	/// Hides the base property with new rather than overriding it. The empty-string substitution
	/// therefore applies only when the builder is reached through this class's static type; a
	/// DbConnectionStringBuilder-typed reference calls the base setter directly.
	/// </summary>
	new public string ConnectionString {
	  get { return base.ConnectionString; }
	  set {
	    // Null and "" are both treated as empty. For example, new
	    // QuickBooksConnectionStringBuilder(null) ends with ConnectionString "Offline=False".
	    if (String.IsNullOrEmpty(value)) {
          base.ConnectionString = GetDefaultConnectionString();
		} else {
		  // The base setter parses the text into keyword/value pairs and assigns them through the
		  // overridden indexer below. A keyword not in the tables of SetProperty therefore raises
		  // ArgumentException.
		  base.ConnectionString = value;
		}
      }
	}
	
	/// <summary>
	/// Reads the current Offline field at call time; String.Format renders the bool as "True" or
	/// "False". After Clear the field is false, giving "Offline=False". If Offline is true when an
	/// empty string is assigned, the result is "Offline=True".
	/// </summary>
	public string GetDefaultConnectionString() {
	  return String.Format("Offline={0}", Offline);
	}	
	
  	#region GENERATED PROPERTIES
	
	/// <summary>
	/// Like every setting here, the setter stores the value in its field and then mirrors it into
	/// the base dictionary under the exact display name. The getter reads only the field.
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]
	[Category("QuickBooks Online Edition")]
	[DisplayName("Application Id")]
	[DefaultValue("")]
	[Description("The ID of the application assigned by Intuit.")]
	public string ApplicationId {
	  // Returns the field, not the base dictionary entry; the two stay equal only because every
	  // write goes through this setter.
	  get { return _applicationid; }
	  set { 
		_applicationid = value; 
		// The key written here is the display name, which is also the only spelling Remove
		// accepts. A compact key such as "applicationid" is never a dictionary key.
		SetValue("Application Id", value);
	  }
	}
	
	/// <summary>
	/// The empty Category string leaves this setting without a named group in a property grid, as
	/// for the other settings with Category("").
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]
	[DisplayName("Application Name")]
	[DefaultValue("")]
	[Category("")]
	[Description("The name of the developer's application.")]
	public string ApplicationName {
	  get { return _applicationname; }
	  set { 
		_applicationname = value; 
		SetValue("Application Name", value);
	  }
	}
	
	/// <summary>
	/// One of three bool settings. The field keeps the bool, while the dictionary gets "True" or
	/// "False" from Convert.ToString. Reading it through the indexer returns the boxed bool.
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]
	[DisplayName("Auto Cache")]
	[DefaultValue(false)]
	[Description("Controls automatic caching of data returned by the provider.")]
	[Category("Caching")]
	public bool AutoCache {
	  // Returns the bool field; false until set, which is also the value Clear and Remove restore.
	  get { return _autocache; }
	  set { 
		_autocache = value; 
		SetValue("Auto Cache", value);
	  }
	}
	
	/// <summary>
	/// Stored as given; no path check or normalisation happens in this class.
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]
	[DisplayName("Cache Location")]
	[DefaultValue("")]
	[Description("Specifies the path and file name of the cache database.")]
	[Category("Caching")]
	public string CacheLocation {
	  get { return _cachelocation; }
	  set { 
		_cachelocation = value; 
		SetValue("Cache Location", value);
	  }
	}
	
	/// <summary>
	/// Any string is accepted, including "", which is also the default.
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]
	[DisplayName("Company File")]
	[DefaultValue("")]
	[Description("The name of the company file to open.")]
	[Category("")]
	public string CompanyFile {
	  get { return _companyfile; }
	  set { 
		_companyfile = value; 
		SetValue("Company File", value);
	  }
	}
	
	/// <summary>
	/// Grouped with Application Id, Online Login and Session Ticket under one category; each is an
	/// independent string with no cross-checks here.
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]
	[DisplayName("Connection Ticket")]
	[DefaultValue("")]
	[Description("The connection ticket for QuickBooks Online Edition.")]
	[Category("QuickBooks Online Edition")]
	public string ConnectionTicket {
	  get { return _connectionticket; }
	  set { 
		_connectionticket = value; 
		SetValue("Connection Ticket", value);
	  }
	}
	
	/// <summary>
	/// Declared as a string, so a non-numeric value such as "abc" is stored without complaint. Any
	/// numeric parsing of the milliseconds happens outside this class.
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]
	[DisplayName("Delay After Close")]
	[DefaultValue("")]
	[Description("A delay, in milliseconds, to be applied after each time a connection to QuickBooks is closed.")]
	[Category("")]
	public string DelayAfterClose {
	  get { return _delayafterclose; }
	  set { 
		_delayafterclose = value; 
		SetValue("Delay After Close", value);
	  }
	}
	
	/// <summary>
	/// PasswordPropertyText only masks the value in a property grid. The setter still writes it
	/// into the base dictionary like any other setting, so it appears in ConnectionString.
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]
	[DisplayName("Firewall Password")]
	[DefaultValue("")]
	[Description("A password, if authentication is required to connect through a firewall.")]
	[Category("Firewall")]
	[PasswordPropertyText(true)]
	public string FirewallPassword {
	  get { return _firewallpassword; }
	  set { 
		_firewallpassword = value; 
		SetValue("Firewall Password", value);
	  }
	}
	
	/// <summary>
	/// A string with no range check; "99999" or "" are both stored as given.
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]
	[DisplayName("Firewall Port")]
	[DefaultValue("")]
	[Description("The TCP port for the firewall FirewallServer . See the description of the FirewallServer option for details.")]
	[Category("Firewall")]
	public string FirewallPort {
	  get { return _firewallport; }
	  set { 
		_firewallport = value; 
		SetValue("Firewall Port", value);
	  }
	}
	
	/// <summary>
	/// Stored as given, with no check that it is a name or an address.
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]
	[DisplayName("Firewall Server")]
	[DefaultValue("")]
	[Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
	[Category("Firewall")]
	public string FirewallServer {
	  get { return _firewallserver; }
	  set { 
		_firewallserver = value; 
		SetValue("Firewall Server", value);
	  }
	}
	
	/// <summary>
	/// Free text; no list of allowed firewall types is enforced here.
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]
	[DisplayName("Firewall Type")]
	[DefaultValue("")]
	[Description("The type of firewall to connect through.")]
	[Category("Firewall")]
	public string FirewallType {
	  get { return _firewalltype; }
	  set { 
		_firewalltype = value; 
		SetValue("Firewall Type", value);
	  }
	}
	
	/// <summary>
	/// Stored as given; pairs with Firewall Password but nothing here requires both.
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]
	[DisplayName("Firewall User")]
	[DefaultValue("")]
	[Description("A user name, if authenticating a connection to a firewall.")]
	[Category("Firewall")]
	public string FirewallUser {
	  get { return _firewalluser; }
	  set { 
		_firewalluser = value; 
		SetValue("Firewall User", value);
	  }
	}
	
	/// <summary>
	/// Unlike the three bool settings this is a string defaulting to "False". SetProperty uses
	/// Convert.ToString for it, so "yes" is stored, where AutoCache would throw on the same text.
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]
	[DisplayName("Include Line Items")]
	[DefaultValue("False")]
	[Description("Whether or not to request LineItem responses from QuickBooks when retrieving a base transaction such as Invoices.")]
	[Category("")]
	public string IncludeLineItems {
	  get { return _includelineitems; }
	  set { 
		_includelineitems = value; 
		SetValue("Include Line Items", value);
	  }
	}
	
	/// <summary>
	/// Same string-typed flag as Include Line Items, with the same "False" default in Clear and
	/// Remove.
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]
	[DisplayName("Include Linked Txns")]
	[DefaultValue("False")]
	[Description("Whether or not to request Linked Transactions from QuickBooks when retrieving a base transaction such as Invoices.")]
	[Category("")]
	public string IncludeLinkedTxns {
	  get { return _includelinkedtxns; }
	  set { 
		_includelinkedtxns = value; 
		SetValue("Include Linked Txns", value);
	  }
	}
	
	/// <summary>
	/// Marked as the class's DefaultProperty above. The display name equals the compact key apart
	/// from case, so both lookups in TryGetValue test the same spelling.
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]    
	[DisplayName("Location")]
	[DefaultValue("")]
	[Description("A path to the directory that contains the schema files defining tables, views, and stored procedures for the RSSBus ADO.NET Provider for QuickBooks.")]
	[Category("Schema")]
	public string Location {
	  get { return _location; }
	  set { 
		_location = value; 
		SetValue("Location", value);
	  }
	}
	
	/// <summary>
	/// Single-word name, so the display-name and compact-key comparisons in TryGetValue and
	/// SetProperty coincide.
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]    
	[DisplayName("Logfile")]
	[DefaultValue("")]
	[Description("A path to the log file.")]
	[Category("Logging")]
	public string Logfile {
	  get { return _logfile; }
	  set { 
		_logfile = value; 
		SetValue("Logfile", value);
	  }
	}
	
	/// <summary>
	/// The only setting GetDefaultConnectionString reads, so its value shapes the string used when
	/// an empty connection string is assigned.
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]
	[DisplayName("Offline")]
	[DefaultValue(false)]
	[Description("Forces the RSSBus ADO.NET Provider for QuickBooks to work in offline mode.")]
	[Category("Caching")]
	public bool Offline {
	  get { return _offline; }
	  set { 
		_offline = value; 
		SetValue("Offline", value);
	  }
	}
	
	/// <summary>
	/// Stored as given; no format check on the login here.
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]
	[DisplayName("Online Login")]
	[DefaultValue("")]
	[Description("Your user login for QuickBooks Online Edition.")]
	[Category("QuickBooks Online Edition")]
	public string OnlineLogin {
	  get { return _onlinelogin; }
	  set { 
		_onlinelogin = value; 
		SetValue("Online Login", value);
	  }
	}
	
	/// <summary>
	/// Holds a free-form string; this class does not parse anything inside it.
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]
	[DisplayName("Other")]
	[DefaultValue("")]
	[Description("The other parameters necessary to connect to a data source, e.g. username and password when applicable.")]
	[Category("")]
	public string Other {
	  get { return _other; }
	  set { 
		_other = value; 
		SetValue("Other", value);
	  }
	}
	
	/// <summary>
	/// PasswordPropertyText masks the value only in a property grid; the setter writes it to the
	/// base dictionary like the rest.
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]
	[MyBrowsable]
	[DisplayName("Password")]
	[DefaultValue("")]
	[Description("A password for the Remote Connector connection.")]
	[Category("Authentication")]
	[PasswordPropertyText(true)]
	public string Password {
	  get { return _password; }
	  set { 
		_password = value; 
		SetValue("Password", value);
	  }
	}
	
	/// <summary>
	/// The empty default is stored as ""; any fallback scheme is applied outside this class.
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]
	[DisplayName("Proxy Auth Scheme")]
	[DefaultValue("")]
	[Description("The proxy server authorization scheme (default: BASIC).")]
	[Category("Proxy")]
	public string ProxyAuthScheme {
	  get { return _proxyauthscheme; }
	  set { 
		_proxyauthscheme = value; 
		SetValue("Proxy Auth Scheme", value);
	  }
	}
	
	/// <summary>
	/// The only bool setting whose default is true; Clear and Remove both restore true for it.
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]
	[DisplayName("Proxy Auto Detect")]
	[DefaultValue(true)]
	[Description("Whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
	[Category("Proxy")]
	public bool ProxyAutoDetect {
	  get { return _proxyautodetect; }
	  set { 
		_proxyautodetect = value; 
		SetValue("Proxy Auto Detect", value);
	  }
	}
	
	/// <summary>
	/// Masked in a property grid by PasswordPropertyText; otherwise handled like any string
	/// setting.
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]
	[DisplayName("Proxy Password")]
	[DefaultValue("")]
	[Description("A password, if authenticating with a proxy server.")]
	[Category("Proxy")]
	[PasswordPropertyText(true)]
	public string ProxyPassword {
	  get { return _proxypassword; }
	  set { 
		_proxypassword = value; 
		SetValue("Proxy Password", value);
	  }
	}
	
	/// <summary>
	/// A string with an empty default; no port-range check is made here.
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]
	[DisplayName("Proxy Port")]
	[DefaultValue("")]
	[Description("The TCP port for the proxy ProxyServer (default: 80).")]
	[Category("Proxy")]
	public string ProxyPort {
	  get { return _proxyport; }
	  set { 
		_proxyport = value; 
		SetValue("Proxy Port", value);
	  }
	}
	
	/// <summary>
	/// Stored as given; no URL or host validation happens in this class.
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]
	[DisplayName("Proxy Server")]
	[DefaultValue("")]
	[Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the server otherwise specified.")]
	[Category("Proxy")]
	public string ProxyServer {
	  get { return _proxyserver; }
	  set { 
		_proxyserver = value; 
		SetValue("Proxy Server", value);
	  }
	}
	
	/// <summary>
	/// Free text with an empty default; allowed values are not checked here.
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]
	[DisplayName("Proxy SSL Type")]
	[DefaultValue("")]
	[Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
	[Category("Proxy")]
	public string ProxySSLType {
	  get { return _proxyssltype; }
	  set { 
		_proxyssltype = value; 
		SetValue("Proxy SSL Type", value);
	  }
	}
	
	/// <summary>
	/// Stored as given; nothing here ties it to Proxy Password.
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]
	[DisplayName("Proxy User")]
	[DefaultValue("")]
	[Description("A user name, if authentication is to be used for the proxy.")]
	[Category("Proxy")]
	public string ProxyUser {
	  get { return _proxyuser; }
	  set { 
		_proxyuser = value; 
		SetValue("Proxy User", value);
	  }
	}
	
	/// <summary>
	/// A string, not a bool, so any text is accepted and stored.
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]
	[DisplayName("Pseudo Columns")]
	[DefaultValue("")]
	[Description("Indicates whether or not to include pseudo-columns as columns to the table.")]
	[Category("")]
	public string PseudoColumns {
	  get { return _pseudocolumns; }
	  set { 
		_pseudocolumns = value; 
		SetValue("Pseudo Columns", value);
	  }
	}
	
	/// <summary>
	/// Default "6.0" is repeated in Clear and Remove; the three places must change together to stay
	/// consistent.
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]
	[DisplayName("QBXML Version")]
	[DefaultValue("6.0")]
	[Description("The version of QBXML used in the outgoing message.")]
	[Category("")]
	public string QBXMLVersion {
	  get { return _qbxmlversion; }
	  set { 
		_qbxmlversion = value; 
		SetValue("QBXML Version", value);
	  }
	}
	
	/// <summary>
	/// The display name and compact key differ only in case, so "rtk" and "RTK" hit the same
	/// branch.
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]
	[DisplayName("RTK")]
	[DefaultValue("")]
	[Description("The runtime key for the RSSBus ADO.NET Provider for QuickBooks.")]
	[Category("")]
	public string RTK {
	  get { return _rtk; }
	  set { 
		_rtk = value; 
		SetValue("RTK", value);
	  }
	}
	
	/// <summary>
	/// Stored as given, independent of Connection Ticket.
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]
	[DisplayName("Session Ticket")]
	[DefaultValue("")]
	[Description("The session ticket for QuickBooks Online, which lasts for a single session.")]
	[Category("QuickBooks Online Edition")]
	public string SessionTicket {
	  get { return _sessionticket; }
	  set { 
		_sessionticket = value; 
		SetValue("Session Ticket", value);
	  }
	}
	
	/// <summary>
	/// Stored as given; nothing here reads or checks certificate content.
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]
	[DisplayName("SSL Accept Server Cert")]
	[DefaultValue("")]
	[Description("The SSL certificate being used by the Remote Connector.")]
	[Category("")]
	public string SSLAcceptServerCert {
	  get { return _sslacceptservercert; }
	  set { 
		_sslacceptservercert = value; 
		SetValue("SSL Accept Server Cert", value);
	  }
	}
	
	/// <summary>
	/// Default "TRUSTED" appears in the attribute, Clear and Remove alike.
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]
	[DisplayName("SSL Cert")]
	[DefaultValue("TRUSTED")]
	[Description("The certificate to be accepted from the server when connecting using SSL.")]
	[Category("")]
	public string SSLCert {
	  get { return _sslcert; }
	  set { 
		_sslcert = value; 
		SetValue("SSL Cert", value);
	  }
	}
	
	/// <summary>
	/// A single string; this class does not split the comma-separated list.
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]    
	[DisplayName("Tables")]
	[DefaultValue("")]
	[Description("Comma separated list of tables to be listed by the RSSBus ADO.NET Provider for QuickBooks. E.g., Tables=TableA,TableB,TableC;.")]
	[Category("Schema")]
	public string Tables {
	  get { return _tables; }
	  set { 
		_tables = value; 
		SetValue("Tables", value);
	  }
	}
	
	/// <summary>
	/// A string defaulting to "30", not an integer. A value like "abc" is stored; conversion to
	/// seconds happens outside this class.
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]
	[DisplayName("Timeout")]
	[DefaultValue("30")]
	[Description("A timeout, in seconds, for the Remote Connector connection. If not set, the Timeout will default to 30.")]
	[Category("")]
	public string Timeout {
	  get { return _timeout; }
	  set { 
		_timeout = value; 
		SetValue("Timeout", value);
	  }
	}
	
	/// <summary>
	/// The setter stores any string; no URL parsing happens here.
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]
	[MyBrowsable]
	[DisplayName("URL")]
	[DefaultValue("")]
	[Description("The URL for the Remote Connector. For example: 'http://localhost:2080'.")]
	[Category("Authentication")]
	public string URL {
	  get { return _url; }
	  set { 
		_url = value; 
		SetValue("URL", value);
	  }
	}
	
	/// <summary>
	/// The compact key "user" equals the display name apart from case, so one spelling matches both
	/// tests.
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]
	[MyBrowsable]
	[DisplayName("User")]
	[DefaultValue("")]
	[Description("A username for the Remote Connector connection (if required by the Remote Connector).")]
	[Category("Authentication")]
	public string User {
	  get { return _user; }
	  set { 
		_user = value; 
		SetValue("User", value);
	  }
	}
	
	/// <summary>
	/// A string defaulting to "1"; no range is enforced here.
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]
	[DisplayName("Verbosity")]
	[DefaultValue("1")]
	[Description("The verbosity level for the logging.")]
	[Category("Logging")]
	public string Verbosity {
	  get { return _verbosity; }
	  set { 
		_verbosity = value; 
		SetValue("Verbosity", value);
	  }
	}
	
	#endregion
	
	#region GENERATED DEFINITIONS
	/// <summary>
	/// Backing fields that the properties return. Until Clear runs, string fields are null and the
	/// three bools false.
	/// </summary>
	private string _applicationid;
	private string _applicationname;
	private bool _autocache;
	private string _cachelocation;
	private string _companyfile;
	private string _connectionticket;
	private string _delayafterclose;
	private string _firewallpassword;
	private string _firewallport;
	private string _firewallserver;
	private string _firewalltype;
	private string _firewalluser;
	private string _includelineitems;
	private string _includelinkedtxns;
	private string _location;
	private string _logfile;
	private bool _offline;
	private string _onlinelogin;
	private string _other;
	private string _password;
	private string _proxyauthscheme;
	private bool _proxyautodetect;
	private string _proxypassword;
	private string _proxyport;
	private string _proxyserver;
	private string _proxyssltype;
	private string _proxyuser;
	private string _pseudocolumns;
	private string _qbxmlversion;
	private string _rtk;
	private string _sessionticket;
	private string _sslacceptservercert;
	private string _sslcert;
	private string _tables;
	private string _timeout;
	private string _url;
	private string _user;
	private string _verbosity;
	#endregion
	/// <summary>
	/// Keyword access over the 38 settings, routing to the typed properties rather than the raw
	/// dictionary.
	/// </summary>
	public override object this[string key] {
	  get {
		object value = null;  
		// Returns the typed property value, so this["autocache"] yields a boxed false rather than
		// the string "False".
		if (TryGetValue(key, out value)){
		  return value;
		}else {
		  // An unknown key is an error here, not a null result; for example this["Foo"] throws
		  // "Keyword not supported 'Foo'".
		  throw ExceptionHelper(key);
		}
      }  
	  set {
		// Unknown keys make SetProperty return false, which becomes an ArgumentException instead
		// of a silently added entry.
		if (!SetProperty(key, value)){
	  		throw ExceptionHelper(key);
	  	}
	  }
	}
		
	/// <summary>
	/// Empties the base dictionary and assigns the defaults to the fields directly rather than
	/// through the setters, so no SetValue call puts an entry back.
	/// </summary>
	public override void Clear() {
	  base.Clear();
	  _applicationid = "";
	  _applicationname = "";
	  _autocache = false;
	  _cachelocation = "";
	  _companyfile = "";
	  _connectionticket = "";
	  _delayafterclose = "";
	  _firewallpassword = "";
	  _firewallport = "";
	  _firewallserver = "";
	  _firewalltype = "";
	  _firewalluser = "";
	  // Non-empty defaults must match the DefaultValue attributes and the resets in Remove:
	  // "False" here, "6.0", "TRUSTED", "30", "1" and true below.
	  _includelineitems = "False";
	  _includelinkedtxns = "False";
	  _location = "";
	  _logfile = "";
	  _offline = false;
	  _onlinelogin = "";
	  _other = "";
	  _password = "";
	  _proxyauthscheme = "";
	  _proxyautodetect = true;
	  _proxypassword = "";
	  _proxyport = "";
	  _proxyserver = "";
	  _proxyssltype = "";
	  _proxyuser = "";
	  _pseudocolumns = "";
	  _qbxmlversion = "6.0";
	  _rtk = "";
	  _sessionticket = "";
	  _sslacceptservercert = "";
	  _sslcert = "TRUSTED";
	  _tables = "";
	  _timeout = "30";
	  _url = "";
	  _user = "";
	  _verbosity = "1";
	}
	
	/// <summary>
	/// Accepts only display names, case-insensitively; a compact key such as "autocache" falls
	/// through every branch and returns false. The matching field is reset only when base.Remove
	/// also reports that the entry existed.
	/// </summary>
	public override bool Remove(string key) {	  
	  // The name test runs first, so base.Remove is called only for the one branch whose display
	  // name matches.
	  if (_comparer.Compare(key, "Application Id") == 0 && base.Remove(key)) { 
	    _applicationid = "";
		return true;
	}  
	  if (_comparer.Compare(key, "Application Name") == 0 && base.Remove(key)) { 
	    _applicationname = "";
		return true;
	}  
	  if (_comparer.Compare(key, "Auto Cache") == 0 && base.Remove(key)) { 
	    _autocache = false;
		return true;
	}  
	  if (_comparer.Compare(key, "Cache Location") == 0 && base.Remove(key)) { 
	    _cachelocation = "";
		return true;
	}  
	  if (_comparer.Compare(key, "Company File") == 0 && base.Remove(key)) { 
	    _companyfile = "";
		return true;
	}  
	  if (_comparer.Compare(key, "Connection Ticket") == 0 && base.Remove(key)) { 
	    _connectionticket = "";
		return true;
	}  
	  if (_comparer.Compare(key, "Delay After Close") == 0 && base.Remove(key)) { 
	    _delayafterclose = "";
		return true;
	}  
	  if (_comparer.Compare(key, "Firewall Password") == 0 && base.Remove(key)) { 
	    _firewallpassword = "";
		return true;
	}  
	  if (_comparer.Compare(key, "Firewall Port") == 0 && base.Remove(key)) { 
	    _firewallport = "";
		return true;
	}  
	  if (_comparer.Compare(key, "Firewall Server") == 0 && base.Remove(key)) { 
	    _firewallserver = "";
		return true;
	}  
	  if (_comparer.Compare(key, "Firewall Type") == 0 && base.Remove(key)) { 
	    _firewalltype = "";
		return true;
	}  
	  if (_comparer.Compare(key, "Firewall User") == 0 && base.Remove(key)) { 
	    _firewalluser = "";
		return true;
	}  
	  if (_comparer.Compare(key, "Include Line Items") == 0 && base.Remove(key)) { 
	    _includelineitems = "False";
		return true;
	}  
	  if (_comparer.Compare(key, "Include Linked Txns") == 0 && base.Remove(key)) { 
	    _includelinkedtxns = "False";
		return true;
	}  
	  if (_comparer.Compare(key, "Location") == 0 && base.Remove(key)) { 
	    _location = "";
		return true;
	}  
	  if (_comparer.Compare(key, "Logfile") == 0 && base.Remove(key)) { 
	    _logfile = "";
		return true;
	}  
	  if (_comparer.Compare(key, "Offline") == 0 && base.Remove(key)) { 
	    _offline = false;
		return true;
	}  
	  if (_comparer.Compare(key, "Online Login") == 0 && base.Remove(key)) { 
	    _onlinelogin = "";
		return true;
	}  
	  if (_comparer.Compare(key, "Other") == 0 && base.Remove(key)) { 
	    _other = "";
		return true;
	}  
	  if (_comparer.Compare(key, "Password") == 0 && base.Remove(key)) { 
	    _password = "";
		return true;
	}  
	  if (_comparer.Compare(key, "Proxy Auth Scheme") == 0 && base.Remove(key)) { 
	    _proxyauthscheme = "";
		return true;
	}  
	  // Resets to true, not false, to match Proxy Auto Detect's default.
	  if (_comparer.Compare(key, "Proxy Auto Detect") == 0 && base.Remove(key)) { 
	    _proxyautodetect = true;
		return true;
	}  
	  if (_comparer.Compare(key, "Proxy Password") == 0 && base.Remove(key)) { 
	    _proxypassword = "";
		return true;
	}  
	  if (_comparer.Compare(key, "Proxy Port") == 0 && base.Remove(key)) { 
	    _proxyport = "";
		return true;
	}  
	  if (_comparer.Compare(key, "Proxy Server") == 0 && base.Remove(key)) { 
	    _proxyserver = "";
		return true;
	}  
	  if (_comparer.Compare(key, "Proxy SSL Type") == 0 && base.Remove(key)) { 
	    _proxyssltype = "";
		return true;
	}  
	  if (_comparer.Compare(key, "Proxy User") == 0 && base.Remove(key)) { 
	    _proxyuser = "";
		return true;
	}  
	  if (_comparer.Compare(key, "Pseudo Columns") == 0 && base.Remove(key)) { 
	    _pseudocolumns = "";
		return true;
	}  
	  // Resets to "6.0" rather than "", matching the declared default.
	  if (_comparer.Compare(key, "QBXML Version") == 0 && base.Remove(key)) { 
	    _qbxmlversion = "6.0";
		return true;
	}  
	  if (_comparer.Compare(key, "RTK") == 0 && base.Remove(key)) { 
	    _rtk = "";
		return true;
	}  
	  if (_comparer.Compare(key, "Session Ticket") == 0 && base.Remove(key)) { 
	    _sessionticket = "";
		return true;
	}  
	  if (_comparer.Compare(key, "SSL Accept Server Cert") == 0 && base.Remove(key)) { 
	    _sslacceptservercert = "";
		return true;
	}  
	  if (_comparer.Compare(key, "SSL Cert") == 0 && base.Remove(key)) { 
	    // Resets to "TRUSTED", matching Clear and the DefaultValue attribute.
	    _sslcert = "TRUSTED";
		return true;
	}  
	  if (_comparer.Compare(key, "Tables") == 0 && base.Remove(key)) { 
	    _tables = "";
		return true;
	}  
	  if (_comparer.Compare(key, "Timeout") == 0 && base.Remove(key)) { 
	    _timeout = "30";
		return true;
	}  
	  if (_comparer.Compare(key, "URL") == 0 && base.Remove(key)) { 
	    _url = "";
		return true;
	}  
	  if (_comparer.Compare(key, "User") == 0 && base.Remove(key)) { 
	    _user = "";
		return true;
	}  
	  if (_comparer.Compare(key, "Verbosity") == 0 && base.Remove(key)) { 
	    _verbosity = "1";
		return true;
	}
	  // Reached for unknown keys, compact keys, or a known name whose entry base.Remove could not
	  // find; the field is left unchanged in each case.
	  return false;
	}  

	/// <summary>
	/// Builds the exception without throwing it; the indexer throws it, so the stack trace points
	/// at the indexer.
	/// </summary>
	private Exception ExceptionHelper(string key) {
	  return new ArgumentException(string.Format("Keyword not supported '{0}'", key));
	}

    /// <summary>
    /// Each setting's string form goes into the base dictionary, so ConnectionString text shows
    /// "True"/"False" for bools. Convert.ToString on a null object gives "".
    /// </summary>
    private void SetValue(string key, object value) {		
      base[key] = Convert.ToString(value);
	} 
    
	/// <summary>
	/// Sets value to null first so a miss returns false with a null output. Each of the 38 settings
	/// is tested in turn against its display name and its compact key, case-insensitively, and the
	/// first match returns.
	/// </summary>
	public override bool TryGetValue(string key, out object value) { 
	  value = null;
	  // For example "APPLICATIONID" and "application id" both match here; "Application_Id" matches
	  // nothing.
	  if (_comparer.Compare(key, "Application Id") == 0 || _comparer.Compare(key, "applicationid") == 0) { 
	    value = this.ApplicationId; 
	    return true;
	}  
	  if (_comparer.Compare(key, "Application Name") == 0 || _comparer.Compare(key, "applicationname") == 0) { 
	    value = ApplicationName; 
	    return true;
	}  
	  if (_comparer.Compare(key, "Auto Cache") == 0 || _comparer.Compare(key, "autocache") == 0) { 
	    // Boxes the bool field, so callers receive a bool, not the dictionary's string.
	    value = AutoCache; 
	    return true;
	}  
	  if (_comparer.Compare(key, "Cache Location") == 0 || _comparer.Compare(key, "cachelocation") == 0) { 
	    value = CacheLocation; 
	    return true;
	}  
	  if (_comparer.Compare(key, "Company File") == 0 || _comparer.Compare(key, "companyfile") == 0) { 
	    value = CompanyFile; 
	    return true;
	}  
	  if (_comparer.Compare(key, "Connection Ticket") == 0 || _comparer.Compare(key, "connectionticket") == 0) { 
	    value = ConnectionTicket; 
	    return true;
	}  
	  if (_comparer.Compare(key, "Delay After Close") == 0 || _comparer.Compare(key, "delayafterclose") == 0) { 
	    value = DelayAfterClose; 
	    return true;
	}  
	  if (_comparer.Compare(key, "Firewall Password") == 0 || _comparer.Compare(key, "firewallpassword") == 0) { 
	    value = FirewallPassword; 
	    return true;
	}  
	  if (_comparer.Compare(key, "Firewall Port") == 0 || _comparer.Compare(key, "firewallport") == 0) { 
	    value = FirewallPort; 
	    return true;
	}  
	  if (_comparer.Compare(key, "Firewall Server") == 0 || _comparer.Compare(key, "firewallserver") == 0) { 
	    value = FirewallServer; 
	    return true;
	}  
	  if (_comparer.Compare(key, "Firewall Type") == 0 || _comparer.Compare(key, "firewalltype") == 0) { 
	    value = FirewallType; 
	    return true;
	}  
	  if (_comparer.Compare(key, "Firewall User") == 0 || _comparer.Compare(key, "firewalluser") == 0) { 
	    value = FirewallUser; 
	    return true;
	}  
	  if (_comparer.Compare(key, "Include Line Items") == 0 || _comparer.Compare(key, "includelineitems") == 0) { 
	    value = IncludeLineItems; 
	    return true;
	}  
	  if (_comparer.Compare(key, "Include Linked Txns") == 0 || _comparer.Compare(key, "includelinkedtxns") == 0) { 
	    value = IncludeLinkedTxns; 
	    return true;
	}  
	  // For single-word names both comparisons test the same text; the second one never adds a
	  // match.
	  if (_comparer.Compare(key, "Location") == 0 || _comparer.Compare(key, "location") == 0) { 
	    value = Location; 
	    return true;
	}  
	  if (_comparer.Compare(key, "Logfile") == 0 || _comparer.Compare(key, "logfile") == 0) { 
	    value = Logfile; 
	    return true;
	}  
	  if (_comparer.Compare(key, "Offline") == 0 || _comparer.Compare(key, "offline") == 0) { 
	    value = Offline; 
	    return true;
	}  
	  if (_comparer.Compare(key, "Online Login") == 0 || _comparer.Compare(key, "onlinelogin") == 0) { 
	    value = OnlineLogin; 
	    return true;
	}  
	  if (_comparer.Compare(key, "Other") == 0 || _comparer.Compare(key, "other") == 0) { 
	    value = Other; 
	    return true;
	}  
	  if (_comparer.Compare(key, "Password") == 0 || _comparer.Compare(key, "password") == 0) { 
	    value = Password; 
	    return true;
	}  
	  if (_comparer.Compare(key, "Proxy Auth Scheme") == 0 || _comparer.Compare(key, "proxyauthscheme") == 0) { 
	    value = ProxyAuthScheme; 
	    return true;
	}  
	  if (_comparer.Compare(key, "Proxy Auto Detect") == 0 || _comparer.Compare(key, "proxyautodetect") == 0) { 
	    value = ProxyAutoDetect; 
	    return true;
	}  
	  if (_comparer.Compare(key, "Proxy Password") == 0 || _comparer.Compare(key, "proxypassword") == 0) { 
	    value = ProxyPassword; 
	    return true;
	}  
	  if (_comparer.Compare(key, "Proxy Port") == 0 || _comparer.Compare(key, "proxyport") == 0) { 
	    value = ProxyPort; 
	    return true;
	}  
	  if (_comparer.Compare(key, "Proxy Server") == 0 || _comparer.Compare(key, "proxyserver") == 0) { 
	    value = ProxyServer; 
	    return true;
	}  
	  if (_comparer.Compare(key, "Proxy SSL Type") == 0 || _comparer.Compare(key, "proxyssltype") == 0) { 
	    value = ProxySSLType; 
	    return true;
	}  
	  if (_comparer.Compare(key, "Proxy User") == 0 || _comparer.Compare(key, "proxyuser") == 0) { 
	    value = ProxyUser; 
	    return true;
	}  
	  if (_comparer.Compare(key, "Pseudo Columns") == 0 || _comparer.Compare(key, "pseudocolumns") == 0) { 
	    value = PseudoColumns; 
	    return true;
	}  
	  if (_comparer.Compare(key, "QBXML Version") == 0 || _comparer.Compare(key, "qbxmlversion") == 0) { 
	    value = QBXMLVersion; 
	    return true;
	}  
	  if (_comparer.Compare(key, "RTK") == 0 || _comparer.Compare(key, "rtk") == 0) { 
	    value = RTK; 
	    return true;
	}  
	  if (_comparer.Compare(key, "Session Ticket") == 0 || _comparer.Compare(key, "sessionticket") == 0) { 
	    value = SessionTicket; 
	    return true;
	}  
	  if (_comparer.Compare(key, "SSL Accept Server Cert") == 0 || _comparer.Compare(key, "sslacceptservercert") == 0) { 
	    value = SSLAcceptServerCert; 
	    return true;
	}  
	  if (_comparer.Compare(key, "SSL Cert") == 0 || _comparer.Compare(key, "sslcert") == 0) { 
	    value = SSLCert; 
	    return true;
	}  
	  if (_comparer.Compare(key, "Tables") == 0 || _comparer.Compare(key, "tables") == 0) { 
	    value = Tables; 
	    return true;
	}  
	  if (_comparer.Compare(key, "Timeout") == 0 || _comparer.Compare(key, "timeout") == 0) { 
	    value = Timeout; 
	    return true;
	}  
	  if (_comparer.Compare(key, "URL") == 0 || _comparer.Compare(key, "url") == 0) { 
	    value = URL; 
	    return true;
	}  
	  if (_comparer.Compare(key, "User") == 0 || _comparer.Compare(key, "user") == 0) { 
	    value = User; 
	    return true;
	}  
	  if (_comparer.Compare(key, "Verbosity") == 0 || _comparer.Compare(key, "verbosity") == 0) { 
	    value = Verbosity; 
	    return true;
	}
	  // No name matched; the indexer getter turns this false into an ArgumentException.
	  return false;
	}

    /// <summary>
    /// Shared by the indexer setter and, through it, connection-string parsing. It converts the
    /// incoming object to the setting's type and assigns through the property, so field and
    /// dictionary update together. It returns false only when no name matches.
    /// </summary>
    private bool SetProperty(string key, object value) {	  
      if (_comparer.Compare(key, "Application Id") == 0 || _comparer.Compare(key, "applicationid") == 0) {
        // Convert.ToString on null yields "", so assigning null stores an empty string rather than
        // null.
        ApplicationId = Convert.ToString(value);
        return true;
    	}
      if (_comparer.Compare(key, "Application Name") == 0 || _comparer.Compare(key, "applicationname") == 0) {
        ApplicationName = Convert.ToString(value);
        return true;
    	}
      if (_comparer.Compare(key, "Auto Cache") == 0 || _comparer.Compare(key, "autocache") == 0) {
        // Convert.ToBoolean parses "true" or "FALSE" case-insensitively and passes bools through.
        // Null gives false, and text such as "yes" or "1" throws FormatException instead of
        // returning false.
        AutoCache = Convert.ToBoolean(value);
        return true;
    	}
      if (_comparer.Compare(key, "Cache Location") == 0 || _comparer.Compare(key, "cachelocation") == 0) {
        CacheLocation = Convert.ToString(value);
        return true;
    	}
      if (_comparer.Compare(key, "Company File") == 0 || _comparer.Compare(key, "companyfile") == 0) {
        CompanyFile = Convert.ToString(value);
        return true;
    	}
      if (_comparer.Compare(key, "Connection Ticket") == 0 || _comparer.Compare(key, "connectionticket") == 0) {
        ConnectionTicket = Convert.ToString(value);
        return true;
    	}
      if (_comparer.Compare(key, "Delay After Close") == 0 || _comparer.Compare(key, "delayafterclose") == 0) {
        DelayAfterClose = Convert.ToString(value);
        return true;
    	}
      if (_comparer.Compare(key, "Firewall Password") == 0 || _comparer.Compare(key, "firewallpassword") == 0) {
        FirewallPassword = Convert.ToString(value);
        return true;
    	}
      if (_comparer.Compare(key, "Firewall Port") == 0 || _comparer.Compare(key, "firewallport") == 0) {
        FirewallPort = Convert.ToString(value);
        return true;
    	}
      if (_comparer.Compare(key, "Firewall Server") == 0 || _comparer.Compare(key, "firewallserver") == 0) {
        FirewallServer = Convert.ToString(value);
        return true;
    	}
      if (_comparer.Compare(key, "Firewall Type") == 0 || _comparer.Compare(key, "firewalltype") == 0) {
        FirewallType = Convert.ToString(value);
        return true;
    	}
      if (_comparer.Compare(key, "Firewall User") == 0 || _comparer.Compare(key, "firewalluser") == 0) {
        FirewallUser = Convert.ToString(value);
        return true;
    	}
      if (_comparer.Compare(key, "Include Line Items") == 0 || _comparer.Compare(key, "includelineitems") == 0) {
        // Converted with Convert.ToString, not ToBoolean, because this flag is string-typed; any
        // text is stored.
        IncludeLineItems = Convert.ToString(value);
        return true;
    	}
      if (_comparer.Compare(key, "Include Linked Txns") == 0 || _comparer.Compare(key, "includelinkedtxns") == 0) {
        IncludeLinkedTxns = Convert.ToString(value);
        return true;
    	}
      if (_comparer.Compare(key, "Location") == 0 || _comparer.Compare(key, "location") == 0) {
        Location = Convert.ToString(value);
        return true;
    	}
      if (_comparer.Compare(key, "Logfile") == 0 || _comparer.Compare(key, "logfile") == 0) {
        Logfile = Convert.ToString(value);
        return true;
    	}
      if (_comparer.Compare(key, "Offline") == 0 || _comparer.Compare(key, "offline") == 0) {
        // A FormatException here leaves Offline unchanged, since the setter is never reached.
        Offline = Convert.ToBoolean(value);
        return true;
    	}
      if (_comparer.Compare(key, "Online Login") == 0 || _comparer.Compare(key, "onlinelogin") == 0) {
        OnlineLogin = Convert.ToString(value);
        return true;
    	}
      if (_comparer.Compare(key, "Other") == 0 || _comparer.Compare(key, "other") == 0) {
        Other = Convert.ToString(value);
        return true;
    	}
      if (_comparer.Compare(key, "Password") == 0 || _comparer.Compare(key, "password") == 0) {
        Password = Convert.ToString(value);
        return true;
    	}
      if (_comparer.Compare(key, "Proxy Auth Scheme") == 0 || _comparer.Compare(key, "proxyauthscheme") == 0) {
        ProxyAuthScheme = Convert.ToString(value);
        return true;
    	}
      if (_comparer.Compare(key, "Proxy Auto Detect") == 0 || _comparer.Compare(key, "proxyautodetect") == 0) {
        // Same bool conversion as Auto Cache; null becomes false, overriding the true default.
        ProxyAutoDetect = Convert.ToBoolean(value);
        return true;
    	}
      if (_comparer.Compare(key, "Proxy Password") == 0 || _comparer.Compare(key, "proxypassword") == 0) {
        ProxyPassword = Convert.ToString(value);
        return true;
    	}
      if (_comparer.Compare(key, "Proxy Port") == 0 || _comparer.Compare(key, "proxyport") == 0) {
        ProxyPort = Convert.ToString(value);
        return true;
    	}
      if (_comparer.Compare(key, "Proxy Server") == 0 || _comparer.Compare(key, "proxyserver") == 0) {
        ProxyServer = Convert.ToString(value);
        return true;
    	}
      if (_comparer.Compare(key, "Proxy SSL Type") == 0 || _comparer.Compare(key, "proxyssltype") == 0) {
        ProxySSLType = Convert.ToString(value);
        return true;
    	}
      if (_comparer.Compare(key, "Proxy User") == 0 || _comparer.Compare(key, "proxyuser") == 0) {
        ProxyUser = Convert.ToString(value);
        return true;
    	}
      if (_comparer.Compare(key, "Pseudo Columns") == 0 || _comparer.Compare(key, "pseudocolumns") == 0) {
        PseudoColumns = Convert.ToString(value);
        return true;
    	}
      if (_comparer.Compare(key, "QBXML Version") == 0 || _comparer.Compare(key, "qbxmlversion") == 0) {
        QBXMLVersion = Convert.ToString(value);
        return true;
    	}
      if (_comparer.Compare(key, "RTK") == 0 || _comparer.Compare(key, "rtk") == 0) {
        RTK = Convert.ToString(value);
        return true;
    	}
      if (_comparer.Compare(key, "Session Ticket") == 0 || _comparer.Compare(key, "sessionticket") == 0) {
        SessionTicket = Convert.ToString(value);
        return true;
    	}
      if (_comparer.Compare(key, "SSL Accept Server Cert") == 0 || _comparer.Compare(key, "sslacceptservercert") == 0) {
        SSLAcceptServerCert = Convert.ToString(value);
        return true;
    	}
      if (_comparer.Compare(key, "SSL Cert") == 0 || _comparer.Compare(key, "sslcert") == 0) {
        SSLCert = Convert.ToString(value);
        return true;
    	}
      if (_comparer.Compare(key, "Tables") == 0 || _comparer.Compare(key, "tables") == 0) {
        Tables = Convert.ToString(value);
        return true;
    	}
      if (_comparer.Compare(key, "Timeout") == 0 || _comparer.Compare(key, "timeout") == 0) {
        Timeout = Convert.ToString(value);
        return true;
    	}
      if (_comparer.Compare(key, "URL") == 0 || _comparer.Compare(key, "url") == 0) {
        URL = Convert.ToString(value);
        return true;
    	}
      if (_comparer.Compare(key, "User") == 0 || _comparer.Compare(key, "user") == 0) {
        User = Convert.ToString(value);
        return true;
    	}
      if (_comparer.Compare(key, "Verbosity") == 0 || _comparer.Compare(key, "verbosity") == 0) {
        Verbosity = Convert.ToString(value);
        return true;
    	}
	  // No setting matched, so the indexer setter throws; nothing was written to field or
	  // dictionary.
	  return false;
	}
  }
}
