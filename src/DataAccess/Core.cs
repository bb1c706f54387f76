/*
 * Constants of the formatters: the true, false and empty results, and the category each
 * formatter's Info names after its title.
 */
namespace DataAccess
{
    using System;

    public static class Core
    {
        public const String TRUE = "true";
        public const String FALSE = "false";
        public const String EMPTY = "";
        public const String FSTRINGNS = "<rsb:category name='string'/>";
        public const String FPATHNS = "<rsb:category name='path'/>";
        public const String FDATENS = "<rsb:category name='date'/>";
        public const String FHTMLNS = "<rsb:category name='html'/>";
    }

    /// <summary>Base of the formatters that read one value; Format returns it unchanged.</summary>
    public abstract class SingleValueFormatter
    {
        public virtual String Format(String value, String[] param) { return value; }
    }

    /// <summary>Base of the formatters that need a value: a missing one formats as empty.</summary>
    public abstract class SingleValueNotNullFormatter : SingleValueFormatter
    {
        public override String Format(String value, String[] param) { return value ?? Core.EMPTY; }
    }

    /// <summary>A point in time, rendered in the formats the formatters name.</summary>
    public class TimeStamp
    {
        private readonly DateTime time;

        public TimeStamp(DateTime time) { this.time = time; }

        /// <summary>Now.</summary>
        public static TimeStamp Now() { return new TimeStamp(DateTime.Now); }

        /// <summary>"file" gives the Windows file time as a number; any other format is a DateTime format.</summary>
        public String Format(String format)
        {
            return format == "file" ? time.ToFileTime().ToString() : time.ToString(format);
        }
    }
}
