/*
 * Cycles through nine fixed hex colours, one per GetNextColor call, with the position shared by
 * all callers and settable so a sequence can resume from a known colour.
 */
namespace Utilities
{
    public static class ColorPicker
    {
        static System.Collections.Generic.List<string> Colors;
        static int SelectedIndex;

        static ColorPicker()
        {
            Colors = new System.Collections.Generic.List<string>();
            SelectedIndex = 0;

            Colors.AddRange(new System.Collections.Generic.List<string> { "#FFBE7B", "#51E5E6", "#5252F8", "#A75BFF", "#EFA5BC", "#FF4794", "#9D3D0B", "#F0E250", "#2A9D8F" });
        }
        
        public static string GetNextColor()
        {
            string currentColor = Colors[SelectedIndex];
            HandleSelectedIndex();
            return currentColor;
        }

        private static void HandleSelectedIndex()
        {
            SelectedIndex++;
            if (SelectedIndex == Colors.Count)
            {
                SelectedIndex = 0;
            }
        }
        public static void ResetColorPicker()
        {
            SelectedIndex = 0;
        }
        /// <summary>
        /// The value must be 0 to 8; anything else, including the -1 that GetIndexOfColor returns
        /// for an unlisted colour, makes the next GetNextColor throw ArgumentOutOfRangeException.
        /// </summary>
        public static void SetSelectedIndex(int selectedIndex)
        {
            SelectedIndex = selectedIndex;
        }
        public static int GetSelectedIndex()
        {
            return SelectedIndex;
        }

        /// <summary>
        /// Exact, case-sensitive string match against the nine entries.
        /// </summary>
        public static int GetIndexOfColor(string color)
        {
            return Colors.IndexOf(color);
        }
    }
}
