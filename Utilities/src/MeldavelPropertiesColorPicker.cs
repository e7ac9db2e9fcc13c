using System.Collections.Generic;

namespace Utilities
{
    /// <summary>
    /// State is static and unsynchronized, so all callers share one position in the cycle.
    /// </summary>
    public static class MeldavelPropertiesColorPicker
    {
        private static List<string> Colors;
        private static int SelectedIndex;

        static MeldavelPropertiesColorPicker()
        {
            Colors = new List<string>();
            SelectedIndex = 0;
            // The list order is the hand-out order. After the ninth color the sequence wraps back
            // to the first.
            Colors.AddRange(new List<string>() { "#5FEB5C", "#51E5E6", "#5252F8", "#A75BFF", "#EFA5BC", "#FF4794", "#FA9836", "#F0E250", "#FFFFFF" });
        }

        public static string GetDefaultCircuitColor()
        {
            // The default circuit color is not part of the cycle, so GetNextColor never returns
            // it.
            return "#181C21"; //black
        }

        /// <summary>
        /// Returns next color from the list and marks the selected index
        /// </summary>
        public static string GetNextColor()
        {
            string color = Colors[SelectedIndex];
            HandleSelectedIndex();
            return color;
        }

        public static void ResetColorPicker()
        {
            SelectedIndex = 0;
        }

        /// <summary>
        /// increments index and resets it to 0 for out of bound case
        /// </summary>
        private static void HandleSelectedIndex()
        {
            SelectedIndex++;
            // An equality check is enough here, because the index only ever grows by one.
            if (SelectedIndex == Colors.Count)
            {
                SelectedIndex = 0;
            }
        }
    }
}
