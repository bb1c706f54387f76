/*
 * String helpers shared by the formatters, the operations and the SQL engine: empty and blank
 * tests, boolean inputs, integer parsing with a default, file existence and the names the host
 * shows for a formatter or an error.
 */
namespace DataAccess
{
    using System;
    using System.Globalization;
    using System.IO;

    public static class StringHelper
    {
        /// <summary>Line separator used in messages.</summary>
        public static readonly String NewLine = Environment.NewLine;

        /// <summary>True for null or the empty string.</summary>
        public static bool IsEmpty(String value) { return String.IsNullOrEmpty(value); }

        /// <summary>True for a value made only of white space.</summary>
        public static bool IsBlank(String value) { return value != null && value.Trim().Length == 0; }

        /// <summary>True when a file exists at the path.</summary>
        public static bool FileExists(String path) { return File.Exists(path); }

        /// <summary>The integer in the text, or the default when there is none.</summary>
        public static int ParseInt(String text, int defaultValue)
        {
            int value;
            return text != null && Int32.TryParse(text.Trim(), out value) ? value : defaultValue;
        }

        /// <summary>The number in the text, read the invariant way, or the default when there is none.</summary>
        public static double ParseDouble(String text, double defaultValue)
        {
            double value;
            return text != null && Double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        /// <summary>A value as invariant text; null stays null.</summary>
        public static String ToText(Object value) { return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture); }

        /// <summary>A number as the shortest text that reads back the same, without a trailing ".0".</summary>
        public static String FormatDouble(double number)
        {
            if (number == Math.Floor(number) && Math.Abs(number) < 1e15) return ((long)number).ToString(CultureInfo.InvariantCulture);
            String text = number.ToString("R", CultureInfo.InvariantCulture);
            for (int digits = 1; digits < 17; digits++)
            {
                String shorter = number.ToString("G" + digits, CultureInfo.InvariantCulture);
                if (Double.Parse(shorter, CultureInfo.InvariantCulture) == number) return shorter;
            }
            return text;
        }

        /// <summary>An input value as the operations use it: trimmed.</summary>
        public static String DecodePass(String value) { return value == null ? null : value.Trim(); }

        /// <summary>Reads a date and time written in exactly the given format.</summary>
        public static DateTime ParseExactDateTime(String text, String format) { return DateTime.ParseExact(text, format, CultureInfo.InvariantCulture); }

        /// <summary>Reads a date and time in any form the invariant culture knows.</summary>
        public static DateTime ParseDateTime(String text) { return DateTime.Parse(text, CultureInfo.InvariantCulture); }

        /// <summary>Writes a date and time in the given format.</summary>
        public static String FormatDateTime(DateTime value, String format) { return value.ToString(format, CultureInfo.InvariantCulture); }

        /// <summary>A column name made fit to be an output attribute name.</summary>
        public static String ToAttributeName(String name) { return System.Text.RegularExpressions.Regex.Replace(name, "[^A-Za-z0-9_:.-]", "_"); }

        /// <summary>The name the host knows an operation or formatter by: its class name.</summary>
        public static String GetName(Object obj) { return obj.GetType().Name; }

        /// <summary>The message of an exception.</summary>
        public static String GetMessage(Exception e) { return e.Message; }

        public static bool IsTrue(String value)
        {
            if (IsEmpty(value)) return false;
            String v = value.Trim().ToLowerInvariant();
            return v == "true" || v == "yes" || v == "1" || v == "on";
        }

        public static bool IsFalse(String value) { return !IsTrue(value); }
    }
}
