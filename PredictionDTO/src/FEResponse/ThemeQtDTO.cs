/*
 * Holds a selected theme option and the current theme as two Theme values.
 */
using Utilities;

namespace PredictionDTO.FEResponse
{
    public class ThemeQtDto
    {
        public Theme ThemeOptionSelected { get; set; }
        public Theme CurrentTheme { get; set; }
    }
}
