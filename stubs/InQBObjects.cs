/*
 * Replacement for the QuickBooks objects of the nsoftware.InQB library, which no registry serves.
 * An object keeps the fields set on it, builds the QBXML add, modify or query request from them,
 * sends it to the QuickBooks program (here the stand-in QuickBooks.Host and the company file
 * named by SetCompanyFile) and reads the record of the reply back. Fields are named by their
 * QBXML element, with '/' for a nested one (e.g. "AccountRef/FullName").
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Xml.Linq;

namespace nsoftware.InQB
{
    public class EQBObject
    {
        protected string requestType = "Txn";
        protected string operation;
        private string companyFile;
        private string qbxmlVersion = "6.0";
        private bool fullRequest;
        private bool connected;
        private string response;
        private readonly List<string> rawFields = new List<string>();
        /// <summary>The record as QuickBooks last returned it, with the fields set since.</summary>
        protected XElement record = new XElement("Record");
        /// <summary>The fields set since the record was last read; they make up the request.</summary>
        protected XElement changes = new XElement("Changes");

        public EQBObject() { }

        protected EQBObject(string requestType, string operation)
        {
            this.requestType = requestType;
            this.operation = operation;
        }

        public void SetCompanyFile(string path) { companyFile = path; }

        public void SetQBXMLVersion(string version) { if (!string.IsNullOrEmpty(version)) qbxmlVersion = version; }

        public void OpenQBConnection()
        {
            if (string.IsNullOrEmpty(companyFile)) throw new EInQBException(600, "No QuickBooks company file is open.");
            connected = true;
        }

        public void CloseQBConnection() { connected = false; }

        /// <summary>Takes a "name=value" setting; FullRequest=True makes the request XML a whole QBXML document. ShippingAddress alone reads the ship address.</summary>
        public string Config(string setting)
        {
            string[] pair = setting.Split(new[] { '=' }, 2);
            if (pair[0] == "ShippingAddress")
            {
                if (pair.Length == 1) return GetShipAddress();
                SetShipAddress(pair[1]);
            }
            if (pair[0].Equals("FullRequest", StringComparison.OrdinalIgnoreCase) && pair.Length > 1)
                fullRequest = pair[1].Equals("True", StringComparison.OrdinalIgnoreCase);
            return "";
        }

        public string SetConfig(string setting) { return Config(setting); }

        public void SetRequestType(string type) { requestType = type; }

        public void SetOperation(string name) { operation = name; }

        /// <summary>Adds a field to a raw request; the value is XML, so the caller escapes its text.</summary>
        public void AddField(string name, string value)
        {
            rawFields.Add("<" + name + ">" + value + "</" + name + ">");
        }

        /// <summary>Sends the raw request: a modify when a ListID or TxnID field is given, else an add.</summary>
        public void Process()
        {
            string kind = rawFields.Any(f => f.StartsWith("<ListID>") || f.StartsWith("<TxnID>")) ? "Mod" : "Add";
            XElement ret = Send("<" + operation + kind + "Rq><" + operation + kind + ">" + string.Join("", rawFields) + "</" + operation + kind + "></" + operation + kind + "Rq>").Elements().FirstOrDefault();
            response = ret == null ? "" : ret.ToString();
        }

        public string GetResponse() { return response; }

        public string GetId() { return Get(IdName); }

        /// <summary>Reads the record with this id from QuickBooks.</summary>
        public void SetId(string id) { Load(IdName, id); }

        /// <summary>Reads the record whose field (an id or FullName) has this value from QuickBooks.</summary>
        protected void Load(string field, string value)
        {
            Store(Send("<" + operation + "QueryRq><" + field + ">" + SecurityElement.Escape(value) + "</" + field + "></" + operation + "QueryRq>"));
        }

        /// <summary>Loads a record from its QBXML (an ...Ret element).</summary>
        public virtual void SetXML(string xml)
        {
            XElement ret = XElement.Parse(xml);
            if (ret.Name.LocalName.EndsWith("Ret")) operation = ret.Name.LocalName.Substring(0, ret.Name.LocalName.Length - 3);
            record = new XElement("Record", ret.Elements());
            changes = new XElement("Changes");
        }

        public void SetQbXML(string xml) { SetXML(xml); }

        public string Get(string field)
        {
            XElement element = Find(record, field, false);
            return element == null ? "" : element.Value;
        }

        public void Set(string field, string value)
        {
            if (value == null) return;
            Find(record, field, true).Value = value;
            Find(changes, field, true).Value = value;
        }

        /// <summary>Sets a reference (e.g. CustomerRef) to the one named by FullName or ListID.</summary>
        protected void SetRef(string name, string by, string value)
        {
            record.Elements(name).Remove();
            changes.Elements(name).Remove();
            Set(name + "/" + by, value);
        }

        public void SetCustomerName(string name) { SetRef("CustomerRef", "FullName", name); }

        public void SetCustomerId(string id) { SetRef("CustomerRef", "ListID", id); }

        public void SetTemplateName(string name) { SetRef("TemplateRef", "FullName", name); }

        /// <summary>An address as the XML of its parts (e.g. "&lt;Addr1&gt;1 Main St&lt;/Addr1&gt;&lt;City&gt;...").</summary>
        public string GetBillAddress() { return GetParts("BillAddress"); }

        public string GetShipAddress() { return GetParts("ShipAddress"); }

        public void SetBillAddress(string xml) { SetParts("BillAddress", xml); }

        public void SetShipAddress(string xml) { SetParts("ShipAddress", xml); }

        private string GetParts(string name)
        {
            XElement element = record.Element(name);
            return element == null ? "" : string.Concat(element.Elements().Select(e => e.ToString(SaveOptions.DisableFormatting)));
        }

        private void SetParts(string name, string xml)
        {
            record.Elements(name).Remove();
            changes.Elements(name).Remove();
            if (string.IsNullOrEmpty(xml)) return;
            XElement element = new XElement(name, XElement.Parse("<" + name + ">" + xml + "</" + name + ">").Elements());
            record.Add(element);
            changes.Add(new XElement(element));
        }

        /// <summary>Adds a line of a kind (e.g. "ExpenseLine") with its fields.</summary>
        public void AddLine(string kind, IEnumerable<KeyValuePair<string, string>> fields)
        {
            XElement line = new XElement(kind);
            foreach (var field in fields) if (!string.IsNullOrEmpty(field.Value)) Find(line, field.Key, true).Value = field.Value;
            changes.Add(line);
        }

        /// <summary>The record's lines of a kind, each as its fields.</summary>
        public List<XElement> GetLines(string kind) { return record.Elements(kind + "Ret").ToList(); }

        public int GetExpenseLineRetCount() { return GetLines("ExpenseLine").Count; }

        public int GetItemLineRetCount() { return GetLines("ItemLine").Count; }

        public void Add() { Store(Send(GetRequest())); }

        public void Update() { Store(Send(GetRequest())); }

        /// <summary>Sets a custom field (a data extension) on the record.</summary>
        public void SetCustomField(string name, string value)
        {
            string type = requestType == "List" ? "ListDataExtType" : "TxnDataExtType";
            XElement ext = Send("<DataExtModRq><DataExtMod><OwnerID>0</OwnerID><DataExtName>" + SecurityElement.Escape(name) + "</DataExtName><" + type + ">" + operation + "</" + type + "><" + IdName + ">" + SecurityElement.Escape(GetId()) + "</" + IdName + "><DataExtValue>" + SecurityElement.Escape(value) + "</DataExtValue></DataExtMod></DataExtModRq>");
            record.Elements("DataExtRet").Where(e => (string)e.Element("DataExtName") == name).Remove();
            record.Add(ext.Elements().First());
        }

        public string GetRequestXml() { return fullRequest ? Document(GetRequest()) : GetRequest(); }

        protected string IdName { get { return requestType == "List" ? "ListID" : "TxnID"; } }

        /// <summary>An add request while the record has no id, else a modify of the fields set since it was read.</summary>
        protected virtual string GetRequest()
        {
            bool mod = GetId() != "";
            string kind = mod ? "Mod" : "Add";
            XElement body = new XElement(operation + kind);
            if (mod) body.Add(new XElement(IdName, GetId()), new XElement("EditSequence", Get("EditSequence")));
            foreach (XElement field in changes.Elements())
            {
                XElement copy = new XElement(field);
                if (field.Name.LocalName.EndsWith("Line"))
                {
                    copy.Name = field.Name.LocalName + kind;
                    if (mod) copy.AddFirst(new XElement("TxnLineID", "-1"));
                }
                body.Add(copy);
            }
            return new XElement(operation + kind + "Rq", body).ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>The whole QBXML document around one request.</summary>
        protected string Document(string request)
        {
            return "<?xml version=\"1.0\"?><?qbxml version=\"" + qbxmlVersion + "\"?><QBXML><QBXMLMsgsRq onError=\"stopOnError\">" + request + "</QBXMLMsgsRq></QBXML>";
        }

        /// <summary>Sends one request and gives its response element; a status other than 0 throws.</summary>
        protected XElement Send(string request)
        {
            if (!connected) throw new EInQBException(601, "The connection to QuickBooks is not open.");
            string reply = QuickBooks.Host.Process(companyFile, Document(request));
            XElement rs = XDocument.Parse(reply).Descendants("QBXMLMsgsRs").Elements().First();
            int code = (int)rs.Attribute("statusCode");
            if (code != 0) throw new EInQBException(code, (string)rs.Attribute("statusMessage"));
            return rs;
        }

        private void Store(XElement rs) { SetXML(rs.Elements().First().ToString()); }

        private static XElement Find(XElement parent, string path, bool create)
        {
            foreach (string name in path.Split('/'))
            {
                XElement child = parent.Element(name);
                if (child == null)
                {
                    if (!create) return null;
                    child = new XElement(name);
                    parent.Add(child);
                }
                parent = child;
            }
            return parent;
        }
    }

    public class EInQBException : Exception
    {
        public int Code { get; private set; }

        public EInQBException(int code, string message) : base(message) { Code = code; }
    }

    public class ECheck : EQBObject
    {
        public ECheck() : base("Txn", "Check") { }
    }

    public class ECCCharge : EQBObject
    {
        public ECCCharge() : base("Txn", "CreditCardCharge") { }

        public string GetCCChargeListXml() { return GetRequestXml(); }
    }

    public class ECCCredit : EQBObject
    {
        public ECCCredit() : base("Txn", "CreditCardCredit") { }
    }

    public class ECustomer : EQBObject
    {
        public ECustomer() : base("List", "Customer") { }

        /// <summary>Reads the customer with this full name from QuickBooks.</summary>
        public void SetName(string name) { Load("FullName", name); }
    }

    public class EEmployee : EQBObject
    {
        public EEmployee() : base("List", "Employee") { }
    }

    public class EInvoice : EQBObject
    {
        public EInvoice() : base("Txn", "Invoice") { }
    }

    public class EEstimate : EQBObject
    {
        public EEstimate() : base("Txn", "Estimate") { }
    }

    public class ECreditMemo : EQBObject
    {
        public ECreditMemo() : base("Txn", "CreditMemo") { }
    }

    public class EDeposit : EQBObject
    {
        public EDeposit() : base("Txn", "Deposit") { }
    }

    /// <summary>A bill payment; its kind (BillPaymentCheck or BillPaymentCreditCard) comes from the record read.</summary>
    public class EBillPayment : EQBObject
    {
        public EBillPayment() : base("Txn", "BillPaymentCheck") { }

        public int GetAppliedToRetCount() { return GetLines("AppliedToTxn").Count; }
    }

    /// <summary>An item; its kind (ItemService, ItemInventory, ...) is set by SetOperation or comes from the record read.</summary>
    public class EItem : EQBObject
    {
        public EItem() : base("List", "Item") { }

        /// <summary>Sets the item's name.</summary>
        public void JB(string name) { Set("Name", name); }

        public void SetNewName(string name) { Set("Name", name); }

        /// <summary>Adds the item.</summary>
        public void NR() { Add(); }

        /// <summary>Takes a "name=value" setting, as Config does.</summary>
        public string RF(string setting) { return Config(setting); }

        /// <summary>The request XML.</summary>
        public string NB() { return GetRequestXml(); }

        /// <summary>The item type, e.g. "Service" for an ItemService.</summary>
        public string GetItemType() { return operation.Substring("Item".Length); }
    }

    /// <summary>
    /// Searches the transactions of one kind with the filters set on it (as QBXML query fields);
    /// with a page size it reads one page at a time through a QuickBooks iterator.
    /// </summary>
    public class EObjSearch : EQBObject
    {
        private static readonly Dictionary<int, string> ObjectTypes = new Dictionary<int, string> {
            { 10, "CreditCardCredit" }, { 11, "CreditCardCharge" }, { 40, "BillPaymentCheck" }, { 41, "BillPaymentCreditCard" } };
        private bool paged;
        private string iteratorId;
        private int remaining;
        private List<string> results = new List<string>();

        public EObjSearch() : base("Txn", null) { }

        public void SetObjectType_1(int type) { operation = ObjectTypes[type]; }

        /// <summary>Sets the page size; the search then reads a page at a time.</summary>
        public void SetMaxReturned_2(int max)
        {
            Set("MaxReturned", max.ToString());
            paged = true;
        }

        /// <summary>0 for no paid status filter, 1 all, 2 paid only, 3 not paid only.</summary>
        public void SetPaidStatus(int status)
        {
            changes.Elements("PaidStatus").Remove();
            if (status > 0) Set("PaidStatus", new[] { "All", "PaidOnly", "NotPaidOnly" }[status - 1]);
        }

        public void SetIngoreItemLineDetail(bool ignore) { Set("IncludeLineItems", ignore ? "false" : "true"); }

        public void Search() { Read(paged ? "Start" : null); }

        public void GetNextPage() { Read("Continue"); }

        public int GetCount() { return results.Count; }

        public string GetXMLbyIndex(int index) { return results[index]; }

        /// <summary>The number of records still to be read after this page.</summary>
        public int GetResponseStatusCount() { return remaining; }

        protected override string GetRequest()
        {
            return new XElement(operation + "QueryRq", changes.Elements()).ToString(SaveOptions.DisableFormatting);
        }

        private void Read(string iterator)
        {
            XElement rq = XElement.Parse(GetRequest());
            if (iterator != null) rq.SetAttributeValue("iterator", iterator);
            if (iterator == "Continue") rq.SetAttributeValue("iteratorID", iteratorId);
            XElement rs = Send(rq.ToString(SaveOptions.DisableFormatting));
            results = rs.Elements().Select(e => e.ToString()).ToList();
            remaining = (int?)rs.Attribute("iteratorRemainingCount") ?? 0;
            iteratorId = (string)rs.Attribute("iteratorID");
        }
    }
}
