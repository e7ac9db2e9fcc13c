/*
 * Float and double helpers for rounding, inclusive range tests, clamping, degree–radian conversion
 * and reading a number from a suspension label. The int range variants drop an end by shifting a
 * bound by one, and all range tests end in the double InRange.
 */
using System;

namespace Utilities
{
    public static class MathHelper
    {
        public static float DEG_TO_RAD = MathF.PI / 180;
        public const int PRECISION_OF_DECIMAL_DIGITS = 4;

        public static float Round(float input, int precision = PRECISION_OF_DECIMAL_DIGITS)
        {
            return (float)Math.Round(input, precision);
        }

        public static bool InRange(double min, double value, double max)
        {
            return value >= min && value <= max;
        }

        public static bool InRange(int min, int value, int max) 
        {
            // The ints go through float into the double overload, so both ends stay inclusive.
            return InRange((float)min, (float)value, (float)max);
        }

        public static bool InRangeExcludingMinMax(int min, int value, int max)
        {
            // Min 0 and max 5 test 1 through 4.
            return InRange(min + 1, value, max - 1);
        }
        public static bool InRangeExcludingMin(int min, int value, int max)
        {
            return InRange(min + 1, value, max);
        }
        public static bool InRangeExcludingMax(int min, int value, int max)
        {
            return InRange(min, value, max - 1);
        }
        /// <summary>
        /// If min exceeds max the result is max: Clamp(5, 3, 2) gives Max(5, 3) = 5, then Min(5, 2)
        /// = 2.
        /// </summary>
        public static double Clamp(double min, double value, double max)
        {
            return Math.Min(Math.Max(min, value), max);
        }

        public static int Clamp(int min, int value, int max)
        {
            return Math.Min(Math.Max(min, value), max);
        }

        public static bool InBetween(double valueToCompare, double value1, double value2)
        {
            // Bounds may come in either order: InBetween(3, 5, 1) tests 1 to 5 inclusive.
            if (value1 >= value2)
            {
                return InRange(value2, valueToCompare, value1);
            }
            else
            {
                return InRange(value1, valueToCompare, value2);
            }
        }

        public static bool IsWithin(this float valueToCompare, float value1, float value2)
        {
            return InBetween(valueToCompare,value1, value2);
        }
        public static bool IsNotWithin(this float valueToCompare, float value1, float value2)
        {
            return !InBetween(valueToCompare, value1, value2);
        }

        public static float Deg2Rad(float inputInDegrees, int precisionDigits = PRECISION_OF_DECIMAL_DIGITS)
        {
            return inputInDegrees * DEG_TO_RAD;
        }

        public static float Rad2Deg(float inputInRads, int precisionDigits = PRECISION_OF_DECIMAL_DIGITS)
        {
            // The result is rounded, so float error such as 179.99998 becomes 180.
            return Round(inputInRads / DEG_TO_RAD, precisionDigits);
        }

        public static bool GetSuspensionNumberFromString(string suspensionLabel, out int suspensionNumber) 
        {
            // Parses the trimmed text after the first 'S': "S12" gives 12; with no 'S', IndexOf
            // returns -1 and the whole label is parsed.
            if (Int64.TryParse(suspensionLabel.Substring(suspensionLabel.IndexOf('S') + 1).Trim(), out long value))
            {
                suspensionNumber = (int)value;
                return true;
            }
            suspensionNumber = -1;
            return false;
        }
    }
}
