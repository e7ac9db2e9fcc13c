/*
 * Joins integers with commas and no spaces, so [1, 2, 3] becomes "1,2,3".
 */
using System.Collections.Generic;

namespace Utilities
{
    public static class ListExtensions
    {
        public static string ToCommaSeparatedString(this IList<int> values)
        {
            return string.Join(",", values);
        }
    }
}
