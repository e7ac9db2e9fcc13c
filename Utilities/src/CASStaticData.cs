/*
 * Holds one shared lookup table that maps each integer key from -15 to 15 to a pair of an integer
 * and a float.
 */
using System;
using System.Collections.Generic;

namespace Utilities
{
    public class CASStaticData
    {
        /// <summary>
        /// Item1 never decreases as the key rises, while Item2 peaks at 6 for key 0 and falls
        /// symmetrically to 4 at both ends. Keys outside -15..15 throw KeyNotFoundException through
        /// the indexer, so such lookups need TryGetValue.
        /// </summary>
        public static Dictionary<int, Tuple<int, float>> I_TECH_ASC_MAP = new Dictionary<int, Tuple<int, float>>()
        {
            {-15, new Tuple<int, float>(230,4) }, {-14, new Tuple<int, float>(250,4 ) }, {-13, new Tuple<int, float>(272, 4) }, {-12, new Tuple<int, float>(300, 4)},
            {-11, new Tuple<int, float>(335, 4.1f) }, {-10, new Tuple<int, float>(375, 4.2f) }, {-9, new Tuple<int, float>(412, 4.3f) },
            {-8, new Tuple<int, float>(462, 4.4f) }, {-7, new Tuple<int, float>(515, 4.5f) }, {-6, new Tuple<int, float>(580, 4.6f) },
            {-5, new Tuple<int, float>(650, 4.7f) }, {-4, new Tuple<int, float>(730, 4.8f) }, {-3, new Tuple<int, float>(825, 5) },
            {-2, new Tuple<int, float>(925, 5.2f) }, {-1, new Tuple<int, float>(1000, 5.4f) }, {0, new Tuple<int, float>(1000, 6) },
            {1, new Tuple<int, float>(1150, 5.4f) }, {2, new Tuple<int, float>(1280, 5.2f) }, {3, new Tuple<int, float>(1450, 5) },
            {4, new Tuple<int, float>(1650, 4.8f) }, {5, new Tuple<int, float>(1850, 4.7f) }, {6, new Tuple<int, float>(2060, 4.6f) },
            {7, new Tuple<int, float>(2300, 4.5f) }, {8, new Tuple<int, float>(2580, 4.4f) }, {9, new Tuple<int, float>(2900, 4.3f) },
            {10, new Tuple<int, float>(3250, 4.2f) }, {11, new Tuple<int, float>(3650, 4.1f) }, {12, new Tuple<int, float>(4120, 4) },
            {13, new Tuple<int, float>(4620, 4) }, {14, new Tuple<int, float>(5150, 4) }, {15, new Tuple<int, float>(5800, 4) }
        };
    }
}
