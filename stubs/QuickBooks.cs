/*
 * Stand-in for the QuickBooks desktop program, which this machine lacks. It answers the QBXML
 * requests that the nsoftware.InQB stand-in, the SQL engine and the QBXML request classes send
 * (add, modify, query and delete of lists and transactions, and custom field values) from a small
 * company data file: an XML file holding one element per record, created empty on first use.
 * Records keep what the requests gave them; the program adds the ids, edit sequences, times and a
 * transaction's amount (the sum of its lines).
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace QuickBooks
{
    /// <summary>
    /// A custom field is stored here with no check for a definition and always reports DataExtType
    /// STR255TYPE. QuickBooks, by contrast, rejects a DataExtName that has no DataExtDef and
    /// reports the type that the definition gives.
    /// </summary>
    public static class Host
    {
        private static readonly object fileLock = new object();

        /// <summary>Answers one QBXML request document against the company file.</summary>
        public static string Process(string companyFile, string request)
        {
            lock (fileLock)
            {
                XDocument company = File.Exists(companyFile) ? XDocument.Load(companyFile) : new XDocument(new XElement("QBCompany", new XAttribute("NextId", "1")));
                XElement responses = new XElement("QBXMLMsgsRs");
                foreach (XElement rq in XDocument.Parse(request).Descendants("QBXMLMsgsRq").Elements())
                {
                    string name = rq.Name.LocalName;
                    XElement rs = new XElement(name.Substring(0, name.Length - 2) + "Rs");
                    try
                    {
                        if (name == "DataExtAddRq" || name == "DataExtModRq") rs.Add(SetDataExt(company.Root, rq.Elements().First()));
                        else if (name.EndsWith("AddRq")) rs.Add(AddRecord(company.Root, name.Substring(0, name.Length - 5), rq.Elements().First()));
                        else if (name.EndsWith("ModRq")) rs.Add(ModRecord(company.Root, name.Substring(0, name.Length - 5), rq.Elements().First()));
                        else if (name == "ListDelRq" || name == "TxnDelRq") rs.Add(DelRecord(company.Root, rq));
                        else if (name.EndsWith("QueryRq")) Query(company.Root, name.Substring(0, name.Length - 7), rq, rs);
                        else throw new InvalidOperationException("3 Request " + name + " is not supported.");
                        SetStatus(rs, "0", "Status OK");
                    }
                    catch (InvalidOperationException e)
                    {
                        int space = e.Message.IndexOf(' ');
                        SetStatus(rs, e.Message.Substring(0, space), e.Message.Substring(space + 1));
                    }
                    responses.Add(rs);
                }
                company.Save(companyFile);
                return new XDocument(new XElement("QBXML", responses)).ToString();
            }
        }

        private static void SetStatus(XElement rs, string code, string message)
        {
            rs.SetAttributeValue("statusCode", code);
            rs.SetAttributeValue("statusSeverity", code == "0" ? "Info" : "Error");
            rs.SetAttributeValue("statusMessage", message);
        }

        private static bool IsList(string kind)
        {
            return kind.StartsWith("Item") && kind != "ItemReceipt" || kind == "Customer" || kind == "Employee" || kind == "Vendor" || kind == "Account";
        }

        private static string IdName(string kind) { return IsList(kind) ? "ListID" : "TxnID"; }

        private static string NextId(XElement root)
        {
            int next = int.Parse(root.Attribute("NextId").Value);
            root.SetAttributeValue("NextId", next + 1);
            return next.ToString("X") + "-" + DateTime.Now.Ticks.ToString("X").Substring(0, 10);
        }

        private static XElement AddRecord(XElement root, string kind, XElement add)
        {
            XElement ret = new XElement(kind + "Ret", new XElement(IdName(kind), NextId(root)));
            string now = DateTime.Now.ToString("s", CultureInfo.InvariantCulture);
            ret.Add(new XElement("TimeCreated", now), new XElement("TimeModified", now), new XElement("EditSequence", DateTime.Now.Ticks.ToString()));
            CopyFields(root, ret, add);
            root.Add(ret);
            return new XElement(ret);
        }

        private static XElement ModRecord(XElement root, string kind, XElement mod)
        {
            string id = (string)mod.Element(IdName(kind));
            XElement ret = root.Elements(kind + "Ret").FirstOrDefault(r => (string)r.Element(IdName(kind)) == id);
            if (ret == null) throw new InvalidOperationException("3120 Object \"" + id + "\" specified in the request cannot be found.");
            if ((string)mod.Element("EditSequence") != (string)ret.Element("EditSequence"))
                throw new InvalidOperationException("3200 The provided edit sequence \"" + (string)mod.Element("EditSequence") + "\" is out-of-date.");
            ret.SetElementValue("TimeModified", DateTime.Now.ToString("s", CultureInfo.InvariantCulture));
            ret.SetElementValue("EditSequence", DateTime.Now.Ticks.ToString());
            CopyFields(root, ret, mod);
            return new XElement(ret);
        }

        /// <summary>Removes the record of the kind and id given, keeping it as deleted, and answers with both.</summary>
        private static XElement[] DelRecord(XElement root, XElement del)
        {
            XElement type = del.Elements().First(), id = del.Elements().Last();
            XElement ret = root.Elements(type.Value + "Ret").FirstOrDefault(r => (string)r.Element(id.Name) == id.Value);
            if (ret == null) throw new InvalidOperationException("3120 Object \"" + id.Value + "\" specified in the request cannot be found.");
            ret.Remove();
            string list = del.Name.LocalName.Substring(0, del.Name.LocalName.Length - 5);
            root.Add(new XElement(list + "DeletedRet", new XElement(type), new XElement(id), ret.Element("TimeCreated"),
                new XElement("TimeDeleted", DateTime.Now.ToString("s", CultureInfo.InvariantCulture)), new XElement("FullName", (string)ret.Element("Name"))));
            return new[] { new XElement(type), new XElement(id) };
        }

        /// <summary>Sets a custom field's value on the record it names.</summary>
        private static XElement SetDataExt(XElement root, XElement mod)
        {
            XElement type = mod.Element("TxnDataExtType") ?? mod.Element("ListDataExtType");
            XElement id = mod.Element("TxnID") ?? mod.Element("ListID");
            XElement ret = root.Elements(type.Value + "Ret").FirstOrDefault(r => (string)r.Element(id.Name) == id.Value);
            if (ret == null) throw new InvalidOperationException("3120 Object \"" + id.Value + "\" specified in the request cannot be found.");
            XElement ext = new XElement("DataExtRet", mod.Element("OwnerID"), mod.Element("DataExtName"), new XElement("DataExtType", "STR255TYPE"), mod.Element("DataExtValue"));
            ret.Elements("DataExtRet").Where(e => (string)e.Element("DataExtName") == (string)mod.Element("DataExtName")).Remove();
            ret.Add(ext);
            return new XElement(ext);
        }

        /// <summary>
        /// The record's element for a given line (an XLineAdd or XLineMod is an XLineRet; a journal
        /// entry's JournalDebitLine or JournalCreditLine keeps its name, and a JournalLineMod is the
        /// one its JournalLineType names); null for a field that is no line.
        /// </summary>
        private static string LineName(XElement field)
        {
            string name = field.Name.LocalName;
            if (name == "JournalLineMod") return "Journal" + (string)field.Element("JournalLineType") + "Line";
            if (name == "JournalDebitLine" || name == "JournalCreditLine") return name;
            return name.EndsWith("LineAdd") || name.EndsWith("LineMod") ? name.Substring(0, name.Length - 3) + "Ret" : null;
        }

        /// <summary>Copies the given fields over the record; given lines replace the lines of their kind (a journal line, both kinds).</summary>
        private static void CopyFields(XElement root, XElement ret, XElement source)
        {
            var givenLines = source.Elements().Select(LineName).Where(n => n != null).ToList();
            if (givenLines.Any(n => n.StartsWith("Journal"))) givenLines.AddRange(new[] { "JournalDebitLine", "JournalCreditLine" });
            ret.Elements().Where(e => givenLines.Contains(e.Name.LocalName)).Remove();
            foreach (XElement field in source.Elements())
            {
                string name = field.Name.LocalName;
                if (name == "ListID" || name == "TxnID" || name == "EditSequence") continue;
                if (LineName(field) != null)
                {
                    // Every given line gets a fresh TxnLineID here, and any TxnLineID in the
                    // request is dropped on the next line. In QuickBooks, a TxnLineID of -1 adds a
                    // line and an existing TxnLineID modifies that line.
                    XElement line = new XElement(LineName(field), new XElement("TxnLineID", NextId(root)));
                    line.Add(field.Elements().Where(e => e.Name.LocalName != "TxnLineID" && e.Name.LocalName != "JournalLineType"));
                    ret.Add(line);
                }
                else Merge(ret, field);
            }
            var amounts = ret.Elements().Where(e => e.Name.LocalName.EndsWith("LineRet")).Select(e => (string)e.Element("Amount")).Where(a => a != null).ToList();
            if (amounts.Count > 0)
                ret.SetElementValue("Amount", amounts.Sum(a => decimal.Parse(a, CultureInfo.InvariantCulture)).ToString("0.00", CultureInfo.InvariantCulture));
        }

        /// <summary>Sets a field on the record; a nested one other than a reference keeps the parts not given.</summary>
        private static void Merge(XElement ret, XElement field)
        {
            XElement existing = ret.Element(field.Name);
            if (existing != null && field.HasElements && !field.Name.LocalName.EndsWith("Ref")) foreach (XElement part in field.Elements()) Merge(existing, part);
            else if (existing != null) existing.ReplaceWith(new XElement(field));
            else ret.Add(new XElement(field));
        }

        /// <summary>Answers a query by ids, ref number, entity, date ranges and paid status, a page at a time.</summary>
        private static void Query(XElement root, string kind, XElement rq, XElement rs)
        {
            var found = root.Elements().Where(r => r.Name.LocalName == kind + "Ret" || kind == "Item" && r.Name.LocalName.StartsWith("Item")).Where(r => Matches(r, kind, rq)).ToList();
            // The iteratorID here is only the count of records already returned, and no iterator
            // state is kept between requests. QuickBooks instead hands out an opaque id for an
            // iterator it keeps open.
            int skip = rq.Attribute("iterator") != null && (string)rq.Attribute("iterator") == "Continue" ? int.Parse((string)rq.Attribute("iteratorID")) : 0;
            int max = rq.Element("MaxReturned") == null ? int.MaxValue : (int)rq.Element("MaxReturned");
            var page = found.Skip(skip).Take(max).ToList();
            if (page.Count == 0 && (rq.Element("TxnID") != null || rq.Element("ListID") != null || rq.Element("FullName") != null))
                throw new InvalidOperationException("500 The query request has not been fully completed. There was a required element that could not be found in QuickBooks.");
            rs.Add(page.Select(r => new XElement(r)));
            if (rq.Attribute("iterator") != null)
            {
                rs.SetAttributeValue("iteratorRemainingCount", found.Count - skip - page.Count);
                rs.SetAttributeValue("iteratorID", skip + page.Count);
            }
        }

        private static bool Matches(XElement r, string kind, XElement rq)
        {
            var ids = rq.Elements(IdName(kind)).Select(e => e.Value).ToList();
            XElement delType = rq.Element("ListDelType") ?? rq.Element("TxnDelType");
            if (delType != null && (string)r.Element(delType.Name) != delType.Value) return false;
            if (ids.Count > 0 && !ids.Contains((string)r.Element(IdName(kind)))) return false;
            if (rq.Element("FullName") != null && (string)r.Element("Name") != (string)rq.Element("FullName")) return false;
            XElement refFilter = rq.Element("RefNumberFilter") ?? (rq.Element("RefNumber") != null ? rq : null);
            if (refFilter != null)
            {
                string number = (string)r.Element("RefNumber") ?? "", wanted = (string)refFilter.Element("RefNumber");
                switch ((string)refFilter.Element("MatchCriterion"))
                {
                    case "StartsWith": if (!number.StartsWith(wanted)) return false; break;
                    case "EndsWith": if (!number.EndsWith(wanted)) return false; break;
                    case "Contains": if (!number.Contains(wanted)) return false; break;
                    default: if (number != wanted) return false; break;
                }
            }
            XElement entity = rq.Descendants("EntityFilter").FirstOrDefault();
            if (entity != null && !r.Elements().Where(e => e.Name.LocalName.EndsWith("EntityRef")).Any(e => e.Elements().Any(n => n.Value == entity.Elements().First().Value)))
                return false;
            XElement account = rq.Descendants("AccountFilter").FirstOrDefault();
            if (account != null && !r.Elements().Where(e => e.Name.LocalName.EndsWith("AccountRef")).Any(e => e.Elements().Any(n => n.Value == account.Elements().First().Value)))
                return false;
            if (!InRange((string)r.Element("TxnDate"), rq.Descendants("FromTxnDate").FirstOrDefault(), rq.Descendants("ToTxnDate").FirstOrDefault())) return false;
            if (!InRange((string)r.Element("TimeModified"), rq.Descendants("FromModifiedDate").FirstOrDefault(), rq.Descendants("ToModifiedDate").FirstOrDefault())) return false;
            string paid = (string)rq.Element("PaidStatus");
            if (paid != null && paid != "All" && ((string)r.Element("IsPaid") == "true") != (paid == "PaidOnly")) return false;
            return true;
        }

        private static bool InRange(string value, XElement from, XElement to)
        {
            if (from == null && to == null) return true;
            if (value == null) return false;
            return (from == null || string.CompareOrdinal(value, from.Value) >= 0) && (to == null || string.CompareOrdinal(value.Substring(0, Math.Min(value.Length, to.Value.Length)), to.Value) <= 0);
        }
    }
}
