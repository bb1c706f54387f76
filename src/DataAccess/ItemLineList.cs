/*
 * Collects item lines for one document section. Each line added is built from its XML and then
 * given the list's cyy, S, t and U values through Uc, Uo, Ue and UP, so every line carries the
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
      base.L.Add((object) new ItemLine(xml));
      ((ElementBase) base.L.Last()).Uc(cyy);
      ((ElementBase) base.L.Last()).Uo(this.S);
      ((ElementBase) base.L.Last()).Ue(this.t);
      ((ElementBase) base.L.Last()).UP(this.U);
    }
  }
}
