/*
 * Collects journal debit and credit lines parsed from XML and rebuilds them into one ordered list
 * before output. AddLine files each line under debit or credit by its opening tag and records its
 * GetLineId key when that key is not empty. MergeLines refills the base list in key order and stamps each
 * line's journalLineType. It then appends lines without a key and hands the result to the base
 * MergeLines.
 */
using System;


namespace DataAccess
{
  sealed class JournalLines : LineListBase
  {
    private ObjectList debitLines = (ObjectList) null;
    private ObjectList creditLines = (ObjectList) null;
    private ObjectList lineKeys = (ObjectList) null;

    internal JournalLines(object owner, int queryUsage, int addUsage, int modUsage)
      : base(owner, "", "", "JournalCreditLine", "JournalDebitLine", queryUsage, addUsage, modUsage)
    {
      this.debitLines = new ObjectList();
      this.creditLines = new ObjectList();
      this.lineKeys = new ObjectList();
    }

    public override void AddLine(string xml)
    {
      JournalLine line = new JournalLine(xml);
      // A fragment that contains <JournalDebitLine is filed as debit even if it also contains
      // <JournalCreditLine. A fragment with neither tag goes into no list, but its key is still
      // recorded.
      int debitIndex = xml.IndexOf("<JournalDebitLine");
      bool notFound = debitIndex < 0;
      if (!notFound) {
        this.debitLines.Add((object) line);
      } else {
        int creditIndex = xml.IndexOf("<JournalCreditLine");
        notFound = creditIndex < 0;
        if (!notFound) {
          this.creditLines.Add((object) line);
        }
      }
      string key = ((ElementBase) line).GetLineId();
      // Only non-empty keys are kept, so lines without a key are reached later by the debit and
      // credit sweeps in MergeLines.
      notFound = key.Length <= 0;
      if (notFound) {
        return;
      }
      this.lineKeys.Add((object) key);
    }

    internal override string MergeLines()
    {
      // Example: adding D1 with key 1, C1 with key 2 and D2 with no key gives lineKeys [1, 2]. The
      // key loop yields D1 then C1, and the debit sweep appends D2, so L becomes D1, C1, D2.
      base.lines.Clear();
      for (int i = 0; i < this.lineKeys.Size(); ++i) {
        string key = (string) this.lineKeys.Get(i);
        JournalLine line = (JournalLine) null;
        if (key != null && !key.Equals("")) {
          for (int j = 0; j < this.debitLines.Size(); ++j) {
            line = (JournalLine) this.debitLines.Get(j);
            if (((ElementBase) line).GetLineId().Equals(key)) {
              // In JournalLine's enum, 1 is Debit and 2 is Credit, and that value decides the
              // element name the line writes.
              line.journalLineType.SetCode(1);
              key = (string) null;
              break;
            }
          }
        }
        if (key != null && !key.Equals("")) {
          for (int j = 0; j < this.creditLines.Size(); ++j) {
            line = (JournalLine) this.creditLines.Get(j);
            if (((ElementBase) line).GetLineId().Equals(key)) {
              line.journalLineType.SetCode(2);
              key = (string) null;
              break;
            }
          }
        }
        // key becomes null only when a match is found, so a key that matches no line adds nothing.
        if (key == null && line != null) {
          base.lines.Add((object) line);
        }
      }
      for (int i = 0; i < this.debitLines.Size(); ++i) {
        JournalLine line = (JournalLine) this.debitLines.Get(i);
        // The IndexOf check stops keyed lines that are already placed from being added a second
        // time.
        bool notMerged = base.lines.IndexOf((object) line) == -1;
        if (notMerged) {
          line.journalLineType.SetCode(1);
          base.lines.Add((object) line);
        }
      }
      for (int i = 0; i < this.creditLines.Size(); ++i) {
        JournalLine line = (JournalLine) this.creditLines.Get(i);
        bool notMerged = base.lines.IndexOf((object) line) == -1;
        if (notMerged) {
          line.journalLineType.SetCode(2);
          base.lines.Add((object) line);
        }
      }
      string xml = base.MergeLines();
      return xml;
    }

    /// <summary>
    /// Returns true when either list holds at least one line, and false when both are empty or
    /// null.
    /// </summary>
    internal override bool HasLines() {
      bool hasLines;
      if (this.debitLines != null && this.debitLines.Size() > 0) {
        hasLines = true;
      } else if (this.creditLines != null && this.creditLines.Size() > 0) {
        hasLines = true;
      } else {
        hasLines = false;
      }
      return hasLines;
    }

    public ObjectList GetDebitLines()
    {
      return this.debitLines;
    }

    public ObjectList GetCreditLines()
    {
      return this.creditLines;
    }
  }
}
