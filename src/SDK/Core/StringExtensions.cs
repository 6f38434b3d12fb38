/*
 * String helpers for null-tolerant tests, ordinal comparison, repeated end trimming and literal
 * replacement with optional case folding.
 */
using System;
using System.Text.RegularExpressions;

namespace Aves.Net.Tools.SDK.Core
{
    public static class StringExtensions
    {
        public static bool IsEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsEqual(this string value, string other, bool ignoreCase)
        {
            return string.Equals(value, other, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        public static string GetNotNull(this string value)
        {
            return value ?? string.Empty;
        }

        /// <summary>
        /// Toglie dalla fine ogni ripetizione di trimString
        /// </summary>
        public static string TrimEnd(this string value, string trimString, StringComparison comparison)
        {
            // The length guard stops an endless loop, since every string ends with "". Example:
            // "a.zip.zip" with ".zip" gives "a". Both value and trimString must be non-null.
            while (trimString.Length > 0 && value.EndsWith(trimString, comparison))
                value = value.Substring(0, value.Length - trimString.Length);
            return value;
        }

        public static string Replace(this string value, string oldValue, string newValue, bool ignoreCase)
        {
            // Escape makes oldValue literal, and doubling "$" keeps newValue from being read as a
            // group reference. So "a.b" with "." to "$1" gives "a$1b". An empty oldValue matches
            // at every position: "ab" with "" to "X" gives "XaXbX".
            return Regex.Replace(value, Regex.Escape(oldValue), newValue.Replace("$", "$$"),
                ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None);
        }
    }
}
