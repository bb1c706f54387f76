/*
 * Collects item lines for one document section. Each line added is built from its XML and then
 * given the list's lineName, groupName, lineRetName and groupRetName values through SetLineName, SetElementName, SetRetName and SetGroupName, so every line carries the
 * list's settings.
 */
using System.Data.RSSBus.QuickBooks;

namespace DataAccess
{
  sealed class ItemLineList : LineListBase
  {
    private int position = 0;

    internal ItemLineList(object owner, string lineName, string groupName, string lineRetName, string groupRetName, int queryUsage, int addUsage, int modUsage)
      : base(owner, lineName, groupName, lineRetName, groupRetName, queryUsage, addUsage, modUsage)
    {
    }

    public override void AddItemLine(string xml)
    {
      base.lines.Add((object) new ItemLine(xml));
      ((ElementBase) base.lines.Last()).SetLineName(lineName);
      ((ElementBase) base.lines.Last()).SetElementName(this.groupName);
      ((ElementBase) base.lines.Last()).SetRetName(this.lineRetName);
      ((ElementBase) base.lines.Last()).SetGroupName(this.groupRetName);
    }
  }
}
