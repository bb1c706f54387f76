/*
 * The base of the QBXML requests: the settings a request is sent with (the QBXML version, the
 * company file, the region), the request document's header and footer, and the send hook Send,
 * which hands a request to the QuickBooks program for the company file set on the object. Also
 * the exceptions the requests raise, the name (and value) of a setting read or written through
 * AccessSetting, and the writer that sets a custom field of a list or transaction.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Security;

namespace DataAccess
{
	internal abstract class QbMessageBase
	{
		/// <summary>The version written on AcctSync exports.</summary>
		internal static string ExportVersion = "1.0";
		/// <summary>Cleared by every ResetRequest.</summary>
		internal static int cwd;
		/// <summary>The object that made this request; a custom field writer is made with it.</summary>
		internal object parent;
		/// <summary>The object the transaction was read from, handed on to a custom field writer.</summary>
		internal object source;
		internal object cwf;
		/// <summary>The country code of the QuickBooks edition (US, CA, UK, AU or OZ).</summary>
		internal string countryCode = "US";
		/// <summary>The connection ticket of QuickBooks Online; empty for the desktop program.</summary>
		internal string onlineTicket = "";
		private string version = "13.0";
		private string companyFile = "";
		private bool handedOn;

		protected QbMessageBase(object parent)
		{
			this.parent = parent;
		}

		public abstract void SH(string name, string value);

		public abstract string US(string name);

		/// <summary>Reads or writes a setting by name; this base knows none, so a read gives "".</summary>
		protected internal virtual string AccessSetting(QbQueryArgument input)
		{
			return "";
		}

		/// <summary>The QBXML version requests are written for.</summary>
		public string GetVersion()
		{
			return this.version;
		}

		public void SetVersion(string version)
		{
			this.version = version;
		}

		/// <summary>True when the QBXML version is at least the one given.</summary>
		public bool IsVersionAtLeast(string minimum)
		{
			return double.Parse(this.version, CultureInfo.InvariantCulture) >= double.Parse(minimum, CultureInfo.InvariantCulture);
		}

		/// <summary>The company file that requests are answered from.</summary>
		public string GetCompanyFile()
		{
			return this.companyFile;
		}

		public void SetCompanyFile(string companyFile)
		{
			this.companyFile = companyFile;
		}

		/// <summary>A flag a request hands on to the custom field writers it makes; a modify clears it.</summary>
		public bool IsHandedOn()
		{
			return this.handedOn;
		}

		public void SetHandedOn(bool value)
		{
			this.handedOn = value;
		}

		/// <summary>True for QuickBooks Online; these requests go to the desktop program.</summary>
		public bool IsOnline()
		{
			return false;
		}

		/// <summary>The request document up to its messages.</summary>
		public string GetHeader()
		{
			return "<?xml version=\"1.0\"?><?qbxml version=\"" + this.version + "\"?><QBXML><QBXMLMsgsRq onError=\"stopOnError\">";
		}

		/// <summary>The header for the operation of the flags; every operation has the same one.</summary>
		public string GetHeader(int flags)
		{
			return this.GetHeader();
		}

		public string GetFooter()
		{
			return "</QBXMLMsgsRq></QBXML>";
		}

		/// <summary>Called once a whole request is built; a request keeps no state between sends.</summary>
		public void OnRequestBuilt()
		{
		}

		public void Log(string text)
		{
			Trace.WriteLine(text);
		}

		/// <summary>Reports a warning that does not stop the request.</summary>
		public void Warn(int code, string message)
		{
			Trace.WriteLine("Warning " + code + ": " + message);
		}

		/// <summary>Sends a request document to QuickBooks and returns the reply.</summary>
		public string Send(string request)
		{
			return QuickBooks.Host.Process(this.companyFile, request);
		}

		/// <summary>Sends a request document as given and returns the reply.</summary>
		public string SendAsGiven(string request, int flags)
		{
			return this.Send(request);
		}

		/// <summary>The status of the reply at path, as StatusException gives it; null when it is OK.</summary>
		internal QbException CheckStatus(QbXmlDocument reply, int flags, string path)
		{
			reply.MoveTo(path);
			QbException status = this.StatusException(int.Parse(reply.GetAttribute("statusCode")), reply.GetAttribute("statusMessage"), flags);
			return status.GetCode() == 0 ? null : status;
		}

		/// <summary>
		/// The exception for a reply's status: code 0 for OK, and for a query that found nothing
		/// (status 1); any other code is the error to throw.
		/// </summary>
		internal QbException StatusException(int code, string message, int flags)
		{
			return new QbException(code == 1 && flags == 5 ? 0 : code, message);
		}
	}

	internal class QbParseException : Exception
	{
		private readonly int code;

		public QbParseException(int code, string message) : base(message)
		{
			this.code = code;
		}

		public int GetCode()
		{
			return this.code;
		}
	}

	internal class QbException : QbParseException
	{
		/// <summary>The reply the error was found in, if any.</summary>
		public readonly string Reply;

		public QbException(int code, string message) : base(code, message)
		{
		}

		public QbException(int code, string message, string reply) : base(code, message)
		{
			this.Reply = reply;
		}
	}

	/// <summary>
	/// A setting read through AccessSetting by its name, with an index after a dot-path as "Lines.Item[2]".
	/// The requests here only read settings, so an argument carries no value.
	/// </summary>
	internal class QbQueryArgument
	{
		private readonly string name;

		public QbQueryArgument(string name)
		{
			this.name = name;
		}

		public string GetName()
		{
			return this.name;
		}

		public string GetValue()
		{
			return null;
		}

		/// <summary>True for a read.</summary>
		public bool IsRead()
		{
			return true;
		}

		public bool IsNamed(string name)
		{
			return StringUtil.EqualsIgnoreCase(this.name, name);
		}

		public bool GetBoolValue()
		{
			return false;
		}

		/// <summary>The index in brackets at the end of the name, else -1.</summary>
		public int GetIndex()
		{
			int open = this.name.LastIndexOf('[');
			return open == -1 || !this.name.EndsWith("]") ? -1 : int.Parse(this.name.Substring(open + 1, this.name.Length - open - 2));
		}
	}

	/// <summary>A field's index and whether it was named as itself, by its Id or by its Name.</summary>
	internal class FieldLookup
	{
		public int Index;
		public int Kind;

		public FieldLookup(int index, int kind)
		{
			this.Index = index;
			this.Kind = kind;
		}
	}

	internal static class XmlChecksum
	{
		/// <summary>A checksum of the text, which an import can compare with the MIC it was given.</summary>
		public static int Compute(string text)
		{
			int sum = 0;
			foreach (char c in text)
			{
				sum = unchecked(sum * 31 + c);
			}
			return sum & int.MaxValue;
		}
	}

	internal static class QbConstants
	{
		/// <summary>What an import answers.</summary>
		public const string ImportAnswer = "";
	}

	/// <summary>
	/// Sets one custom field (a DataExt) of the list or transaction whose id it is given: an add
	/// when the field has no value yet, else a modify. Kind 1 or 2 marks a transaction, 0 a list.
	/// </summary>
	internal class CustomFieldWriter : QbRequestBase
	{
		private string name = "";
		private string value = "";
		private string entity = "";
		private string ownerId = "";
		private int kind;

		public CustomFieldWriter(object parent) : base(parent)
		{
		}

		public void SetName(string name)
		{
			this.name = name;
		}

		public void SetValue(string value)
		{
			this.value = value;
		}

		public void SetKind(int kind)
		{
			this.kind = kind;
		}

		public void SetEntity(string entity)
		{
			this.entity = entity;
		}

		public void SetOwnerId(string ownerId)
		{
			this.ownerId = ownerId;
		}

		internal override string EntityName()
		{
			return "DataExt";
		}

		internal override string GetOpenTag()
		{
			return "";
		}

		internal override string GetCloseTag()
		{
			return "";
		}

		internal override string QueryOpenTag()
		{
			return "";
		}

		internal override string QueryCloseTag()
		{
			return "";
		}

		protected internal override void ClearFieldState()
		{
		}

		protected internal override void ThrowUpdateUnsupported()
		{
		}

		protected internal override string BuildBody(int flags)
		{
			string list = this.kind == 0 ? "List" : "Txn";
			return "<OwnerID>0</OwnerID><DataExtName>" + SecurityElement.Escape(this.name) + "</DataExtName><" + list + "DataExtType>" + this.entity + "</" + list
				+ "DataExtType><" + list + "ID>" + this.ownerId + "</" + list + "ID><DataExtValue>" + SecurityElement.Escape(this.value) + "</DataExtValue>";
		}
	}
}
