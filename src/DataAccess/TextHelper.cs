/*
 * Substring and comparison helpers of the SQL engine and the database operations.
 */
namespace DataAccess
{
    using System;

    public static class TextHelper
    {
        /// <summary>The text from start up to, not including, end.</summary>
        public static String Substring(String text, int start, int end) { return text.Substring(start, end - start); }

        /// <summary>The text from start to its end.</summary>
        public static String Substring(String text, int start) { return text.Substring(start); }
        public static bool EqualsIgnoreCase(String a, String b) { return StringUtil.EqualsIgnoreCase(a, b); }

        public static bool AreEqual(String a, String b) { return String.Equals(a, b); }

        /// <summary>The pieces of the text between the separators.</summary>
        public static String[] split(String text, String separator) { return text.Split(new[] { separator }, StringSplitOptions.None); }
    }
}
