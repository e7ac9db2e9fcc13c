/*
 * String helpers for sorting numbers naturally and for showing byte counts in readable units.
 */
using System;
using System.Text.RegularExpressions;

namespace Utilities
{
    public static class HelperMethods
    {
        /// <summary>
        /// Each run of digits is left-padded to 10 characters so that plain string comparison sorts
        /// by number. "file2" becomes "file0000000002", which sorts before "file0000000010".
        /// </summary>
        public static string PadNumbers(this string input) => Regex.Replace(input, "[0-9]+", match => match.Value.PadLeft(10, '0'));

        public static string BytesToString(long byteCount)
        {
            string[] suffix = { "B", "KB", "MB", "GB", "TB", "PB", "EB" }; // Longs run out around EB
            if (byteCount == 0)
                return "0" + suffix[0];

            // The magnitude is the floored base-1024 log. For 1536 bytes, log₁₀₂₄ ≈ 1.06, giving 1
            // and an output of "1.5 KB".
            int magnitude = Convert.ToInt32(Math.Floor(Math.Log(byteCount, 1024)));
            return $"{Math.Round(byteCount / Math.Pow(1024, magnitude), 1)} {suffix[magnitude]}";
        }
    }
}
