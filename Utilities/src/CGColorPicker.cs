/*
 * Hands out hex colour strings in a fixed rotating order from a static list, and exposes that list
 * plus a second one unchanged.
 */
using System.Collections.Generic;


namespace Utilities
{
    public static class CGColorPicker
    {
        // old colors
        private static List<string> OldColors; //If we need to change color on basis of zone or PDM channel then this list will store the colours of the zone/PDM channel
        
        // new colors
        private static List<string> Colors;
        private static int SelectedIndex;
        public const string Default_Circuit_Color = "#181C21";

        static CGColorPicker()
        {
            OldColors = new List<string>();
            Colors = new List<string>();
            SelectedIndex = 0;

            OldColors.AddRange(new List<string> { "#5FEB5C", "#51E5E6", "#5252F8", "#A75BFF", "#EFA5BC", "#FF4794", "#FA9836", "#F0E250", "#FFFFFF" });
            // The last three entries each hold two colours separated by a comma, and GetNextColor
            // returns them in that combined form.
            Colors.AddRange(new List<string> { "#903c0a","#f90202","#fc9c07","#fff90a","#3ac03b","#3367ff","#c89cfe","#c1c0be","#ffffff",
                "#903c0a,#000000","#903c0a,#903c0a","#903c0a,#f90202"});
        }

        /// <summary>
        /// Returns the live list, so changes a caller makes are seen by every later caller.
        /// </summary>
        public static List<string> GetOldColors()
        {
            return OldColors;
        }

        public static List<string> GetResistorColors()
        {
            return Colors;
        }

        /// <summary>
        /// Returns the current entry, then advances; after the twelfth call the order starts again
        /// from the first colour.
        /// </summary>
        public static string GetNextColor()
        {
            string currentColor = Colors[SelectedIndex];
            HandleSelectedIndex();
            return currentColor;
        }

        public static void ResetColorPicker()
        {
            SelectedIndex = 0;
        }

        private static void HandleSelectedIndex()
        {
            SelectedIndex++;
            if (SelectedIndex == Colors.Count)
            {
                SelectedIndex = 0;
            }
        }
    }
}
