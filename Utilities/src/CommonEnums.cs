/*
 * Hands out display colors from a fixed twelve-entry palette in rotation, using static state
 * shared by every caller. Also defines enums for import grouping, import length units, and venue
 * shape and mode choices. Nullable reference warnings are turned off for this file.
 */
#nullable disable
namespace Utilities
{
    using System;

    public static class TagColorPicker
    {
        /// <summary>
        /// Filled once by the static constructor; HandleSelectedIndex relies on its count to wrap
        /// around.
        /// </summary>
        private static System.Collections.Generic.List<string> Colors;
        private static int SelectedIndex;

        static TagColorPicker()
        {
            TagColorPicker.Colors = new System.Collections.Generic.List<string>();
            TagColorPicker.SelectedIndex = 0;
            TagColorPicker.Colors.AddRange(new System.Collections.Generic.List<string>()
            {
                "#E3371E",
                "#00B3AD",
                "#A75BFF",
                "#005E54",
                "#C2BB00",
                "#B33F00",
                "#00BBC9",
                "#FF6B1A",
                "#A3AB78",
                "#9C3E00",
                "#89D99D",
                "#FF5F5D"
            });
        }

        /// <summary>
        /// This color is not in the palette, so the rotation never returns it.
        /// </summary>
        public static string GetUntaggedColor() => "#717476";

        public static string GetNextColor()
        {
            // Reads first and then advances, so a fresh or reset picker returns the first palette
            // entry, and the thirteenth call returns the first entry again.
            var color = TagColorPicker.Colors[TagColorPicker.SelectedIndex];
            TagColorPicker.HandleSelectedIndex();
            return color;
        }

        private static void HandleSelectedIndex()
        {
            ++TagColorPicker.SelectedIndex;
            if (TagColorPicker.SelectedIndex != TagColorPicker.Colors.Count)
                return;
            TagColorPicker.SelectedIndex = 0;
        }

        public static void ResetColorPicker() => TagColorPicker.SelectedIndex = 0;

        /// <summary>
        /// There is no range check: any value outside 0 to 11 makes the next GetNextColor throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static void SetSelectedIndex(int selectedIndex) => TagColorPicker.SelectedIndex = selectedIndex;

        public static int GetSelectedIndex() => TagColorPicker.SelectedIndex;
    }

    public enum ImportGroupBy
    {
        NoGroup,
        PlaneColor,
        LayerName,
    }

    public enum ImportUnits
    {
        /// <summary>
        /// UNKNOWN is -1, so Inches starts at 0 and Meters is 5.
        /// </summary>
        UNKNOWN = -1,
        Inches,
        Feet,
        Yards,
        Millimeters,
        Centimeters,
        Meters,
    }
    public class VenueEnums
    {
        public enum VenueShapes
        {
            Unknown = -1,
            Shape = 0,
            TopDownRectangle = 1,
            BottomUpRectangle = 2,
            Polygon = 3
        }

        public enum SocMode
        {
            Unknown = -1,
            Depth_Height = 0,
            Distance_Angle = 1
        }
    }


}
