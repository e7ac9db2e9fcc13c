/*
 * Builds a lookup from each _FormatControl description to its value, once, so GetFormatEnum can
 * turn text into the enum; calling GetFormatEnum before init or with unknown text throws
 * KeyNotFoundException.
 */
using System.Collections.Generic;

namespace Utilities
{
    public static class InMemoryEnumDescriptor
    {
        static private Dictionary<string, _FormatControl> FormatMapper = new Dictionary<string, _FormatControl>();
        static private bool isInitialized = false;

        public static void init()
        {
            if (isInitialized == false)
            {
                // Covers the values 0 to 5 only.
                for (int formatControl = 0; formatControl < 6; formatControl++)
                {
                    FormatMapper.Add(((_FormatControl)formatControl).GetEnumDescription(),(_FormatControl)formatControl);

                }   isInitialized=true;
            }
        }

        public static _FormatControl GetFormatEnum(string formatControl)
        {
            return FormatMapper[formatControl];
        }
    }
}
