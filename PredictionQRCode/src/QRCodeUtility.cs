/*
 * Formatting helpers for the QR payload. Values are joined with a comma, commas inside free text
 * are replaced by #@$, and values are converted using the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PredictionQRCode
{
    internal static class QRCodeUtility
    {
        static readonly string COMMA = ",";
        static readonly string DELIMITER = "#@$";

        public static string FormString<T>(IEnumerable<T> data)
        {
            return string.Join( GetSeperator(), data);
        }

        public static string SanitizeSeperator(string input)
        {
            return ToCultureInvariant(input.Replace(GetSeperator(),GetDelimiter()));
        }

        public static string ToCultureInvariant(dynamic input)
        {
            // A null input becomes an empty string. The invariant culture keeps 1.5 as "1.5"; a
            // locale comma would split the field.
            return Convert.ToString(input ?? string.Empty, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string GetSeperator()
        {
            return COMMA;
        }

        public static string GetDelimiter()
        {
            return DELIMITER;
        }
    }
}
