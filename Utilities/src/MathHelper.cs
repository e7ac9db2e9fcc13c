/*
 * Static numeric helpers: range tests built on one inclusive InRange check, clamping, degree and
 * radian conversion, and linear mapping between a min..max range and 0..1. Also holds snapping to
 * the nearest multiple of a step and a recursive nearest-value search in an ordered array.
 */
using System;

public static class MathHelper
{   
    public const int PRECISION_OF_DECIMAL_DIGITS = 4;
    public static float Round(float input, int precision = 3)
    {
        return (float)Math.Round(input, precision);
    }
    /// <summary>
    /// Settable, so assigning it changes every later Deg2Rad and Rad2Deg result.
    /// </summary>
    public static float DEG_TO_RAD { get; set; } = (float) Math.PI / 180.0f;

    public static bool InRange(double min,double value, double max)
    {
        return min <= value && value <= max;
    }
    /// <summary>
    /// Forwards to the inclusive double overload.
    /// </summary>
    public static bool InRange(int min, int value, int max)
    {
        return InRange(min, value, (float)max);
    }

    /// <summary>
    /// Example: min 0 and max 10 accept 1 through 9.
    /// </summary>
    public static bool InRangeExcludingMinMax(int min, int value, int max)
    {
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
    /// If min exceeds max the result is always max.
    /// </summary>
    public static double Clamp(double min, double value, double max)
    {
        return Math.Min(Math.Max(min, value), max);
    }

    public static int Clamp(int min, int value , int max)
    {
        return Math.Min(Math.Max(min, value), max);
    }

    /// <summary>
    /// Below Method accepts value to compare and 2 values. Order of passing values 2 value combined can be maximum or minimum.
    /// </summary>
    /// <param name="valueToCompare">double</param>
    /// <param name="value1">double</param>
    /// <param name="value2">double</param>
    /// <returns>true if valueToCompare between value1 and value2</returns>
    public static bool InBetween(double valueToCompare, double value1, double value2)
    {
        // Orders the two bounds first, so 5 lies between 10 and 0 as well as between 0 and 10,
        // both ends included.
        if(value1 >= value2)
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
        return InBetween(valueToCompare, value1, value2);
    }

    public static bool IsNotWithin(this float valueToCompare, float value1, float value2)
    {
        return !InBetween(valueToCompare, value1, value2);
    }

    public static float Deg2Rad(float inputInDegrees, int precisionDigits = PRECISION_OF_DECIMAL_DIGITS)
    {
        return inputInDegrees * DEG_TO_RAD;
    }

    /// <summary>
    /// Rounds to precisionDigits, while Deg2Rad returns the unrounded product; π radians gives 180.
    /// </summary>
    public static float Rad2Deg(float inputInRads, int precisionDigits = PRECISION_OF_DECIMAL_DIGITS)
    {
        return Round(inputInRads / DEG_TO_RAD, precisionDigits);
    }

    public static bool GetSuspensionNumberFromString(string suspensionLabel, out int suspensionNumber)
    {
        // Parses the text after the first 'S', or the whole label when there is none: "S12" gives
        // 12 and "Bay S 3" gives 3. Failure sets -1 and returns false; a null label throws.
        if (Int64.TryParse(suspensionLabel.Substring(suspensionLabel.IndexOf('S') + 1).Trim(), out long value))
        {
            suspensionNumber = (int)value;
            return true;
        }
        suspensionNumber = -1;
        return false;
    }

    /// <summary>
    /// Return the DeNormlized value for the given normalized value
    /// </summary>
    public static double GetDeNormalizedValue(double valueToBeDeNormalized, double min, double max,int? decimalPrecision = null)
    {
        // Example: 0.25 with range 20..100 gives 40; input outside 0..1 is not clamped, so 1.5
        // gives 140.
        double value = min + (max - min) * valueToBeDeNormalized;
        return decimalPrecision == null ? value : Math.Round(value, (int)decimalPrecision);
    }

    /// <summary>
    /// Return the NormlizedValue for the given deNormalized value
    /// </summary>
    public static double GetNormalizedValue(double valueToBeNormalized, double min, double max, int? decimalPrecision = null)
    {
        // Clamps first, so 10 with range 20..100 gives 0; when min equals max the division is 0/0
        // and the result is NaN.
        double value = (MathHelper.Clamp(min, valueToBeNormalized, max) - min) / (max - min);
        return decimalPrecision == null ? value : Math.Round(value, (int)decimalPrecision);
    }

    /// <summary>
    /// Gets the nearest multiple value from the given input value.
    /// For example: close to 464f - will shift to 465f
    /// Similarly close to 461f will be shift to 460 f 
    /// </summary>
    /// <param name="input">input value to nearest multiple value</param>
    /// <param name="stepSize">the common difference between two muliples</param>
    public static float GetValueToNearestMultiple(float input, float stepSize)
    {
        // The int cast truncates toward zero, so for negative input the lower multiple lies above
        // it and difference is negative. Examples with step 5: 464 gives 465, 461 gives 460, 462.5
        // ties up to 465, and -462.5 ties toward zero to -460.
        var quotient = (int)(input / stepSize);
        var lowerMultiple = quotient * stepSize;
        if (lowerMultiple == input)
        {
            return input;
        }

        var difference = input - lowerMultiple;
        if (difference > 0)
        {
            if (difference * 2 >= stepSize)
            {
                return lowerMultiple + stepSize;
            }
            return lowerMultiple;
        }
        else
        {
            if (Math.Abs(difference)* 2 > stepSize)
            {
                return lowerMultiple - stepSize;
            }
            return lowerMultiple;
        }
        
    }

    /// <summary>
    /// Binary search over an ordered array, ascending or descending: returns false when value lies
    /// outside the two end elements, otherwise sets adjustedValue to the nearer of the two
    /// neighbours around it, ties going to the later index. Example: [0, 10, 20, 30] searched from
    /// 0 to 3 for 12 narrows to 1..2 and picks 10.
    /// </summary>
    public static bool GetAdjustedValueWithinDataSet(in float[] existingDataSet, float value, int startIndex, int endIndex, ref float adjustedValue)
    {
        bool isBetween = InBetween(value, existingDataSet[startIndex], existingDataSet[endIndex]);
        if (isBetween)
        {
            if (Math.Abs(startIndex - endIndex) <= 1)
            {
                if (value < (existingDataSet[startIndex] + existingDataSet[endIndex]) / 2)
                {
                    adjustedValue = existingDataSet[startIndex];
                }
                else
                {
                    adjustedValue = existingDataSet[endIndex];
                }
                return true;
            }
            else
            {
                if (!MathHelper.GetAdjustedValueWithinDataSet(in existingDataSet, value, startIndex, (startIndex + endIndex) / 2, ref adjustedValue))
                {
                    MathHelper.GetAdjustedValueWithinDataSet(in existingDataSet, value, (startIndex + endIndex) / 2, endIndex, ref adjustedValue);
                }

                // Reports true even when neither half matched, which can only happen for unordered
                // data, and then adjustedValue is left unchanged.
                return true;
            }

        }
        return false;
    }
}
