/*
 * The base of the QuickBooks operations. It holds the description fragments that their Info texts
 * are built from, opens and closes the connection of an nsoftware.InQB object from the context's
 * inputs, logs or writes out the request XML, sets custom fields, and normalizes dates. Searches
 * that return their results over several calls keep their search object in connectionTable under
 * the caller's connection guid.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Collections.Generic;
using DataAccess;
using nsoftware.InQB;

namespace MelmeTro
{
    public abstract class QBBase
    {
        public static String NS = "<rsb:ns prefix='qb' uri='http://schemas.rssbus.com/quickbooks'/>";
        public static String CONN = "<input name='companyfile' desc='The QuickBooks company file to open.' required='true'/>";
        public static String InLogFile = "<input name='logfile' desc='A file the request XML is appended to before it is sent.'/>";
        public static String QBBasic = CONN + InLogFile + "<input name='qbxmlversion' desc='The version of QBXML used.' default='6.0'/>";
        public static String InWriteToFile = "<input name='writetofile' desc='Whether to write the request XML to a file instead of sending it to QuickBooks.' values='TRUE,FALSE' default='FALSE'/>"
            + "<input name='filename' desc='The file the request XML is written to when writetofile is true.'/>";
        public static String InCustomField = "<input name='customfield:*' desc='A custom field to set on the record, named after the colon.'/>";

        /// <summary>Search objects of the searches still open, by connection guid.</summary>
        public static Hashtable connectionTable = new ConnectionTable();

        /// <summary>A search given no connection guid cannot be resumed, so it is not kept.</summary>
        private class ConnectionTable : Hashtable
        {
            public override void Add(object key, object value) { if (key != null) base.Add(key, value); }
        }

        /// <summary>0 for an operation that adds a record, 1 for one that updates one; searches keep 0.</summary>
        protected internal virtual int GetJobType() { return 0; }

        protected void OpenQBConnection(RSBContext ctx, EQBObject obj)
        {
            obj.SetCompanyFile(ctx.MapPath(ctx.GetInput("companyfile")));
            obj.SetQBXMLVersion(ctx.GetInput("qbxmlversion"));
            obj.OpenQBConnection();
        }

        protected void OpenQBConnection(RSBContext ctx, EQBObject obj, String connectionGuid) { OpenQBConnection(ctx, obj); }

        protected void CloseQBConnection(RSBContext ctx, EQBObject obj) { obj.CloseQBConnection(); }

        /// <summary>Closes the connection and forgets the search kept under the guid.</summary>
        protected void CloseQBConnection(RSBContext ctx, EQBObject obj, String connectionGuid)
        {
            obj.CloseQBConnection();
            if (connectionGuid != null) connectionTable.Remove(connectionGuid);
        }

        /// <summary>Appends the request XML to the logfile input's file, when one is given.</summary>
        protected void LogRequest(RSBContext ctx, EQBObject obj)
        {
            String logFile = ctx.GetInput("logfile");
            if (!StringHelper.IsEmpty(logFile)) File.AppendAllText(ctx.MapPath(logFile), obj.GetRequestXml() + Environment.NewLine);
        }

        /// <summary>Appends the search's query request XML to the logfile input's file, when one is given.</summary>
        protected void LogSearch(RSBContext ctx, EObjSearch search) { LogRequest(ctx, search); }

        /// <summary>
        /// Sets a transaction search's filters: the reference number as referencenumbermatchtype asks
        /// (CONTAINS when not given), the entity and the account by id or else by name, the
        /// transaction and modified date ranges and the most records to return.
        /// </summary>
        protected void SearchTx(RSBContext ctx, EObjSearch search, String refNumber, String entityName, String entityId, String accountName, String accountId,
            String startDate, String endDate, String startModified, String endModified, String maxResults)
        {
            String match = (ctx.GetInput("referencenumbermatchtype") ?? "CONTAINS").Trim().ToUpperInvariant();
            if (match == "EXACT") Filter(search, "RefNumber", refNumber);
            else if (!StringHelper.IsEmpty(refNumber))
            {
                search.Set("RefNumberFilter/MatchCriterion", match == "STARTSWITH" ? "StartsWith" : match == "ENDSWITH" ? "EndsWith" : "Contains");
                search.Set("RefNumberFilter/RefNumber", refNumber);
            }
            Filter(search, StringHelper.IsEmpty(entityId) ? "EntityFilter/FullName" : "EntityFilter/ListID", StringHelper.IsEmpty(entityId) ? entityName : entityId);
            Filter(search, StringHelper.IsEmpty(accountId) ? "AccountFilter/FullName" : "AccountFilter/ListID", StringHelper.IsEmpty(accountId) ? accountName : accountId);
            Filter(search, "TxnDateRangeFilter/FromTxnDate", startDate);
            Filter(search, "TxnDateRangeFilter/ToTxnDate", endDate);
            Filter(search, "ModifiedDateRangeFilter/FromModifiedDate", startModified);
            Filter(search, "ModifiedDateRangeFilter/ToModifiedDate", endModified);
            Filter(search, "MaxReturned", maxResults);
        }

        private static void Filter(EObjSearch search, String field, String value) { if (!StringHelper.IsEmpty(value)) search.Set(field, value); }

        protected void WriteToFile(RSBContext ctx, String xml)
        {
            String fileName = ctx.GetInput("filename");
            if (StringHelper.IsEmpty(fileName)) throw new DataAccessException("A filename is required when writetofile is true.");
            File.WriteAllText(ctx.MapPath(fileName), xml);
        }

        /// <summary>Sets each customfield:name input on the record the object holds.</summary>
        protected void UpdateCustomFields(RSBContext ctx, EQBObject obj)
        {
            foreach (String name in ctx.GetInputItem().ListAttrs("customfield:*"))
                obj.SetCustomField(name.Substring("customfield:".Length), ctx.GetInput(name));
        }

        /// <summary>Throws when a version is given and it is below the least one the operation needs.</summary>
        protected void EnsureQbXmlVer(String version, double least)
        {
            if (!StringHelper.IsEmpty(version) && ToDouble(version) < least)
                throw new DataAccessException("This operation requires QBXML version " + least.ToString("0.0", CultureInfo.InvariantCulture) + " or higher.");
        }

        protected double ToDouble(String value) { return StringHelper.ParseDouble(value, 0); }

        /// <summary>A date in QBXML form (yyyy-MM-dd), or null when none is given.</summary>
        protected String NormalizeDate(String date)
        {
            return StringHelper.IsEmpty(date) ? null : StringHelper.FormatDateTime(StringHelper.ParseDateTime(date), "yyyy-MM-dd");
        }

        protected String NormalizeDateTime(RSBContext ctx, String date)
        {
            return StringHelper.IsEmpty(date) ? null : StringHelper.FormatDateTime(StringHelper.ParseDateTime(date), "yyyy-MM-ddTHH:mm:ss");
        }

        /// <summary>Adds one line per value of the first input in the table, taking the others at the same index.</summary>
        protected void AddLines(RSBContext ctx, EQBObject obj, String kind, String[,] fields)
        {
            RSBItem input = ctx.GetInputItem();
            for (int line = 0; line < input.GetAttrCount(fields[0, 0]); line++)
            {
                List<KeyValuePair<String, String>> values = new List<KeyValuePair<String, String>>();
                for (int i = 0; i < fields.GetLength(0); i++)
                    values.Add(new KeyValuePair<String, String>(fields[i, 1], input.GetAttr(fields[i, 0], line)));
                obj.AddLine(kind, values);
            }
        }

        /// <summary>The lines of one kind, and the outputitem value that pushes one item per line.</summary>
        protected class Lines
        {
            public String Output, Kind;
            public String[,] Fields;

            public Lines(String output, String kind, String[,] fields) { Output = output; Kind = kind; Fields = fields; }
        }

        /// <summary>
        /// Pushes a record as one item with its header fields and all its lines, or, when outputitem
        /// names a kind of line, one item per line of that kind.
        /// </summary>
        protected void PushRecord(RSBContext ctx, EQBObject record, String title, String next, String[,] header, params Lines[] lines)
        {
            title = title + " " + record.GetId();
            foreach (Lines kind in lines)
            {
                if (!kind.Output.Equals(ctx.GetInput("outputitem"))) continue;
                foreach (XElement line in record.GetLines(kind.Kind))
                {
                    ctx.SetOutput("id", record.GetId());
                    SetLineOutputs(ctx.GetOutputItem(), line, kind.Fields, false);
                    if (next != null) ctx.SetOutput("rows@next", next);
                    ctx.PushItem(title, null);
                }
                return;
            }
            ctx.SetOutput("id", record.GetId());
            ctx.SetOutput("editsequence", record.Get("EditSequence"));
            for (int i = 0; i < header.GetLength(0); i++)
                ctx.SetOutput(header[i, 0], record.Get(header[i, 1]));
            if (record.Get("Amount") != "") ctx.SetOutput("amount", record.Get("Amount"));
            PushCustomFields(ctx, record);
            foreach (Lines kind in lines)
                foreach (XElement line in record.GetLines(kind.Kind)) SetLineOutputs(ctx.GetOutputItem(), line, kind.Fields, true);
            if (next != null) ctx.SetOutput("rows@next", next);
            ctx.PushItem(title, null);
        }

        /// <summary>Sets a line's fields as outputs; on a transaction item each line adds one more value.</summary>
        protected void SetLineOutputs(RSBItem output, XElement line, String[,] fields, bool add)
        {
            for (int i = 0; i < fields.GetLength(0); i++)
            {
                XElement value = line;
                foreach (String name in fields[i, 1].Split('/')) value = value == null ? null : value.Element(name);
                if (add) output.AddAttr(fields[i, 0], value == null ? "" : value.Value);
                else output.SetAttr(fields[i, 0], value == null ? "" : value.Value);
            }
        }
        /// <summary>The parts of an address, each an input and an output named after the address kind (e.g. billing_city).</summary>
        protected static readonly String[] AddressParts = { "Addr1", "Addr2", "City", "State", "PostalCode", "Country" };

        /// <summary>
        /// An address as the XML of its parts: each part the kind's inputs give (e.g. billing_addr1
        /// for kind "billing"), else the part of the current address.
        /// </summary>
        protected String InputAddress(RSBContext ctx, String kind, String current)
        {
            XElement address = XElement.Parse("<Address>" + current + "</Address>");
            StringBuilder parts = new StringBuilder();
            foreach (String part in AddressParts)
            {
                String value = ctx.GetInput(kind + "_" + part.ToLowerInvariant()) ?? (string)address.Element(part);
                if (value != null) parts.Append(new XElement(part, value).ToString(SaveOptions.DisableFormatting));
            }
            return parts.ToString();
        }

        /// <summary>A table of inputs or outputs and the fields they stand for, from name and field pairs.</summary>
        protected static String[,] Table(params String[] pairs)
        {
            String[,] table = new String[pairs.Length / 2, 2];
            for (int i = 0; i < pairs.Length; i++) table[i / 2, i % 2] = pairs[i];
            return table;
        }

        /// <summary>Name and field pairs for the parts of an address (e.g. billing_city, BillAddress/City).</summary>
        protected static String[] AddressFields(String kind, String element)
        {
            return AddressParts.SelectMany(part => new[] { kind + "_" + part.ToLowerInvariant(), element + "/" + part }).ToArray();
        }

        /// <summary>Sets the record's custom fields as customfield:name outputs.</summary>
        protected void PushCustomFields(RSBContext ctx, EQBObject obj)
        {
            foreach (var field in obj.GetLines("DataExt"))
                ctx.SetOutput("customfield:" + (string)field.Element("DataExtName"), (string)field.Element("DataExtValue"));
        }
    }
}
