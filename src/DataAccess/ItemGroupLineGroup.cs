/*
 * Holds an item group line (group reference, quantity, unit of measure and the item lines inside
 * it) for estimates, invoices, purchase orders, sales orders, sales receipts, credit memos or a
 * generic item document. groupType, from 0 to 6, selects the document kind. SetGroupType renames
 * the item-line elements, and the same numbers choose the modify tags and the line writer in
 * BuildXml. ParseXml reads a returned group element, works out groupType from its root name and
 * then hands the document to itemLines. BuildXml writes the group's modify element.
 */
using System;

using System.Data.RSSBus.QuickBooks;
using System.Security;

namespace DataAccess
{
  sealed class ItemGroupLineGroup : QbRequestBase
  {
    internal QbSpecialField itemGroupRef;
    internal QuantityField quantity;
    internal ItemLineList itemLines;
    /// <summary>
    /// groupType chooses the document kind, and the strings hold values read from XML or set
    /// directly. description and totalAmount are not written by BuildXml.
    /// </summary>
    internal int groupType = 0;
    internal string txnLineId = "";
    internal string description = "";
    internal bool isFlagged = false;
    internal string totalAmount = "";
    internal string unitOfMeasure = "";

    public ItemGroupLineGroup(object parent, object owner)
      : base(owner)
    {
      this.ResetRequest();
    }

    internal protected override void ClearFieldState()
    {
      // New field objects replace any earlier ones, and itemLines restarts with the generic
      // ItemLine names, which match groupType 0.
      this.quantity = new QuantityField(this, "", "Quantity", "Quantity", 1, 1, 2);
      this.itemGroupRef = new QbSpecialField(this, "", "ItemGroupRef", "ItemGroupRef", 1, 1, 2);
      this.itemLines = new ItemLineList(this, "ItemLine", "ItemLineGroup", "ItemLineRet", "ItemLineGroupRet", 1, 1, 2);
      this.isFlagged = false;
      this.groupType = 0;
      this.description = "";
      this.txnLineId = "";
      this.totalAmount = "";
      this.unitOfMeasure = "";
    }

    /// <summary>
    /// The four tag methods and EntityName all return empty strings.
    /// </summary>
    internal override string QueryCloseTag() {
      string tag = "";
      return tag;
    }

    internal override string QueryOpenTag() {
      string tag = "";
      return tag;
    }

    internal override string GetOpenTag() {
      string tag = "";
      return tag;
    }

    internal override string GetCloseTag() {
      string tag = "";
      return tag;
    }

    internal override string EntityName() {
      string name = "";
      return name;
    }

    /// <summary>
    /// BuildGetRequest, SelectXmlPath and HasXPathMatch only forward a value: to itemGroupRef
    /// through SetString, to itemGroupRef through SetFullName, and to quantity through SetQuantity.
    /// </summary>
    public void BuildGetRequest(string value)
    {
      this.itemGroupRef.SetListId(value);
    }

    public void SelectXmlPath(string value)
    {
      this.itemGroupRef.SetFullName(value);
    }

    public void HasXPathMatch(string value)
    {
      this.quantity.SetTag(value);
    }

    public void SetTxnLineId(string value)
    {
      this.txnLineId = value;
    }

    public void SetDescription(string value)
    {
      this.description = value;
    }

    public void SetGroupType(int type)
    {
      // Only 0 to 6 are accepted; a value such as 7 or -1 throws QbException 104 before groupType
      // changes.
      bool isValid = type >= 0 && type < 7;
      if (!isValid) {
        throw new QbException(104, "Invalid value for GroupType.");
      }
      this.groupType = type;
      // Each type passes its returned name to SetLineRetName and its line name to SetLineName: 1 credit memo, 2
      // estimate, 3 invoice, 4 purchase order, 5 sales order, 6 sales receipt, and 0 the generic
      // ItemLine pair.
      switch (this.groupType) {
        case 2:
          this.itemLines.SetLineRetName("EstimateLineRet");
          this.itemLines.SetLineName("EstimateLine");
          break;
        case 3:
          this.itemLines.SetLineRetName("InvoiceLineRet");
          this.itemLines.SetLineName("InvoiceLine");
          break;
        case 4:
          this.itemLines.SetLineRetName("PurchaseOrderLineRet");
          this.itemLines.SetLineName("PurchaseOrderLine");
          break;
        case 5:
          this.itemLines.SetLineRetName("SalesOrderLineRet");
          this.itemLines.SetLineName("SalesOrderLine");
          break;
        case 6:
          this.itemLines.SetLineRetName("SalesReceiptLineRet");
          this.itemLines.SetLineName("SalesReceiptLine");
          break;
        default:
          if (this.groupType == 1) {
            this.itemLines.SetLineRetName("CreditMemoLineRet");
            this.itemLines.SetLineName("CreditMemoLine");
          } else {
            this.itemLines.SetLineRetName("ItemLineRet");
            this.itemLines.SetLineName("ItemLine");
          }
          break;
      }
    }

    public void SetUnitOfMeasure(string value)
    {
      this.unitOfMeasure = value;
    }

    public string GetItemGroupRef()
    {
      return this.itemGroupRef.GetListId();
    }

    /// <summary>
    /// SendQuery, BuildAddRequest, BuildModRequest, GetCurrentText and CountNodes are plain reads
    /// of itemGroupRef.GetFullName(), txnLineId, groupType, totalAmount and itemLines.GetLines().
    /// </summary>
    public string SendQuery()
    {
      return this.itemGroupRef.GetFullName();
    }

    public string BuildAddRequest()
    {
      return this.txnLineId;
    }

    public int BuildModRequest()
    {
      return this.groupType;
    }

    public string GetCurrentText()
    {
      return this.totalAmount;
    }

    public ObjectList CountNodes()
    {
      return this.itemLines.GetLines();
    }

    private string GetGroupModStartTag() {
      string tag;
      // Uses the same 0 to 6 mapping as SetGroupType; 1 is handled inside the default branch, and
      // 0 ends in ItemGroupLineMod.
      switch (this.BuildModRequest()) {
        case 2:
          tag = "<EstimateLineGroupMod>";
          break;
        case 3:
          tag = "<InvoiceLineGroupMod>";
          break;
        case 4:
          tag = "<PurchaseOrderLineGroupMod>";
          break;
        case 5:
          tag = "<SalesOrderLineGroupMod>";
          break;
        case 6:
          tag = "<SalesReceiptLineGroupMod>";
          break;
        default:
          if (this.BuildModRequest() == 1) {
            tag = "<CreditMemoLineGroupMod>";
            break;
          }
          tag = "<ItemGroupLineMod>";
          break;
      }
      return tag;
    }

    private string GetGroupModEndTag() {
      string tag;
      // This switch has to match GetGroupModStartTag case by case so that the element closes with
      // the name it opened with.
      switch (this.BuildModRequest()) {
        case 2:
          tag = "</EstimateLineGroupMod>";
          break;
        case 3:
          tag = "</InvoiceLineGroupMod>";
          break;
        case 4:
          tag = "</PurchaseOrderLineGroupMod>";
          break;
        case 5:
          tag = "</SalesOrderLineGroupMod>";
          break;
        case 6:
          tag = "</SalesReceiptLineGroupMod>";
          break;
        default:
          if (this.BuildModRequest() == 1) {
            tag = "</CreditMemoLineGroupMod>";
            break;
          }
          tag = "</ItemGroupLineMod>";
          break;
      }
      return tag;
    }

    public string BuildXml()
    {
      // Example: with groupType 3, txnLineId 5 and no unit of measure, the output starts
      // <InvoiceLineGroupMod><TxnLineID>5</TxnLineID>, goes on with itemGroupRef.GetFragment() and possibly
      // the quantity, and ends with </InvoiceLineGroupMod>.
      string text = "";
      string header = text + this.GetGroupModStartTag();
      // TxnLineID is written every time, even when empty, and the value is inserted as given.
      header = header + "<TxnLineID>" + this.txnLineId + "</TxnLineID>";
      text = header + this.itemGroupRef.GetFragment();
      bool includeQuantity;
      // Quantity is written when quantity.HasValue() is true or, failing that, when its given flag is set.
      if (this.quantity.HasValue()) {
        includeQuantity = true;
      } else {
        includeQuantity = this.quantity.given;
      }
      if (includeQuantity) {
        text += this.quantity.GetFragment();
      }
      // UnitOfMeasure is left out when the string is empty, and its text is escaped.
      if (this.unitOfMeasure.Length > 0) {
        text = text + "<UnitOfMeasure>" + SecurityElement.Escape(this.unitOfMeasure) + "</UnitOfMeasure>";
      }
      // Lines are written only when itemLines.HasLines() returns true. The list's GetFragment(1) output is
      // parsed and then re-read by a writer chosen by groupType, and that writer's GetFragment(1) output is
      // appended.
      if (this.itemLines.HasLines()) {
        string lines;
        QbXmlDocument request = new QbXmlDocument();
        request.SetIgnoreWhitespace(true);
        // The Dummy wrapper gives the joined line fragments one root element, which XML requires
        // before the document can be loaded; the writer reads the lines inside it.
        request.Load("<Dummy>" + this.itemLines.GetFragment(1) + "</Dummy>");
        request.MoveTo("/[1]");
        // The writers follow the same mapping: each kind's ItemLineList has its own line and
        // modify names.
        switch (this.BuildModRequest()) {
          case 2: {
            ItemLineList writer = new ItemLineList(this, "EstimateLine", "", "EstimateLineMod", "", 1, 1, 2);
            writer.ReadLines(request);
            lines = writer.GetFragment(1);
            break;
          }
          case 3: {
            ItemLineList writer = new ItemLineList(this, "InvoiceLine", "", "InvoiceLineMod", "", 1, 1, 2);
            writer.ReadLines(request);
            lines = writer.GetFragment(1);
            break;
          }
          case 4: {
            ItemLineList writer = new ItemLineList(this, "PurchaseOrderLine", "", "PurchaseOrderLineMod", "", 1, 1, 2);
            writer.ReadLines(request);
            lines = writer.GetFragment(1);
            break;
          }
          case 5: {
            ItemLineList writer = new ItemLineList(this, "SalesOrderLine", "", "SalesOrderLineMod", "", 1, 1, 2);
            writer.ReadLines(request);
            lines = writer.GetFragment(1);
            break;
          }
          case 6: {
            ItemLineList writer = new ItemLineList(this, "SalesReceiptLine", "", "SalesReceiptLineMod", "", 1, 1, 2);
            writer.ReadLines(request);
            lines = writer.GetFragment(1);
            break;
          }
          default:
            if (this.BuildModRequest() == 1) {
              ItemLineList writer = new ItemLineList(this, "CreditMemoLine", "", "CreditMemoLineMod", "", 1, 1, 2);
              writer.ReadLines(request);
              lines = writer.GetFragment(1);
            } else {
              ItemLineList writer = new ItemLineList(this, "ItemLine", "", "ItemLineMod", "", 1, 1, 2);
              writer.ReadLines(request);
              lines = writer.GetFragment(1);
            }
            break;
        }
        text += lines;
      }
      text += this.GetGroupModEndTag();
      string result = text;
      return result;
    }

    public void ParseXml(string xml)
    {
      QbXmlDocument document = new QbXmlDocument();
      document.SetIgnoreWhitespace(true);
      document.Load(xml);
      document.MoveTo("/[1]");
      QbNode root = document.CurrentNode;
      // The root name is kept so that groupType can be chosen after the child loop.
      string rootName = root.GetName();
      ObjectList children = root.GetChildren();
      bool notMatched;
      // Only direct children are examined, and names must match exactly. Other children are
      // ignored, and a repeated child overwrites the earlier value.
      for (int i = 0; i < children.Size(); ++i) {
        QbNode child = (QbNode) children.Get(i);
        string name = child.GetName();
        notMatched = !name.Equals("TxnLineID");
        if (!notMatched) {
          this.SetTxnLineId(child.GetValue());
        } else {
          notMatched = !name.Equals("Quantity");
          if (!notMatched) {
            this.quantity.LoadValue(child.GetValue());
          } else {
            notMatched = !name.Equals("UnitOfMeasure");
            if (!notMatched) {
              this.unitOfMeasure = child.GetValue();
            } else {
              notMatched = !name.Equals("TotalAmount");
              if (!notMatched) {
                this.totalAmount = child.GetValue();
              } else {
                notMatched = !name.Equals("Desc");
                if (!notMatched) {
                  this.SetDescription(child.GetValue());
                } else {
                  notMatched = !name.Equals("ItemGroupRef");
                  if (!notMatched) {
                    // The ItemGroupRef child goes through document.GetInnerXml before LoadValue, while the other
                    // children pass their GetValue() text.
                    this.itemGroupRef.LoadValue(document.GetInnerXml(child));
                  }
                }
              }
            }
          }
        }
      }
      // This runs after the loop whether or not a Quantity child was present.
      this.quantity.SetGiven(false);
      // Prefixes are tested in the order Estimate, Invoice, PurchaseOrder, SalesOrder,
      // SalesReceipt, CreditMemo, and any other root gives 0. Example: a root of
      // InvoiceLineGroupRet sets 3, so itemLines get InvoiceLineRet and InvoiceLine.
      notMatched = !rootName.StartsWith("EstimateLineGroup");
      if (!notMatched) {
        this.SetGroupType(2);
      } else {
        notMatched = !rootName.StartsWith("InvoiceLineGroup");
        if (!notMatched) {
          this.SetGroupType(3);
        } else {
          notMatched = !rootName.StartsWith("PurchaseOrderLineGroup");
          if (!notMatched) {
            this.SetGroupType(4);
          } else {
            notMatched = !rootName.StartsWith("SalesOrderLineGroup");
            if (!notMatched) {
              this.SetGroupType(5);
            } else {
              notMatched = !rootName.StartsWith("SalesReceiptLineGroup");
              if (!notMatched) {
                this.SetGroupType(6);
              } else {
                notMatched = !rootName.StartsWith("CreditMemoLineGroup");
                if (!notMatched) {
                  this.SetGroupType(1);
                } else {
                  this.SetGroupType(0);
                }
              }
            }
          }
        }
      }
      // This runs after SetGroupType, so itemLines read the document with the names already set
      // for the document kind.
      this.itemLines.ReadLines(document);
    }
  }
}
