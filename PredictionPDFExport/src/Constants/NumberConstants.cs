/*
 * Integer layout values for the PDF pages, each named after the number it holds, so a changed
 * value needs a new name to keep name and value in step; which coordinate or size each one sets is
 * decided where the layouts use it.
 */
namespace PredictionPDFExport.Constants
{
    /// <summary>
    /// Template coordinates and sizes shared by the page layouts, in template units.
    /// </summary>
    public static class NumberConstants
    {
        public const int ZERO = 0;
        public const int FOUR = 4;
        public const int FIFTEEN = 15;
        public const int TWENTY = 20;
        public const int THIRTY = 30;
        public const int SIXTY = 60;
        public const int EIGHTY_FIVE = 85;
        public const int ONE_HUNDRED = 100;
        public const int ONE_HUNDRED_FIVE = 105;
        public const int ONE_HUNDRED_THIRTY_FIVE = 135;
        public const int FOUR_HUNDRED = 400;
        public const int SEVEN_FIFTY = 750;
        public const int NINE_FIFTY_FOUR = 954;
        public const int THIRTEEN_ELEVEN = 1311;
    }
}
