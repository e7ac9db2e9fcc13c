/*
 * Unit conversions between metric and imperial lengths, masses and temperatures, plus rounding
 * helpers that fix values to 0, 2 or 4 decimal places. The float overloads widen their input to
 * double before converting or rounding.
 */
using System;

namespace Utilities
{
	public static class DoubleExtensions
	{
		public static double ConvertMetersToFeet(this double meters)
		{
			// There are exactly 0.3048 metres in a foot, so dividing gives feet: 1 m → about
			// 3.2808 ft.
			return meters / 0.3048;
		}

		public static double ConvertMetersToFeet(this float meters)
		{
			return meters / 0.3048;
		}

		public static double ConvertFeetToMeters(this double feet)
		{
			return feet * 0.3048;
		}

		public static double ConvertPoundsToKg(this double pound)
		{
			return pound / 2.20462;
		}

		public static double ConvertKgToPounds(this double kg)
		{
			return kg * 2.20462;
		}

        public static double ConvertCelsiusToFahrenheit(this double c)
        {
            return (1.8 * c + 32);
        }
        public static double ConvertFahrenheitToCelsius(this double f)
        {
            // The constant is 5/9 written as a decimal: 212 °F → 180 × 5/9 = 100 °C.
            return 0.5555555555555556 * (f - 32);
        }

        /// <summary>
        /// This rounds rather than truncates, and Math.Round's default midpoint rule is to-even:
        /// 0.125 → 0.12, not 0.13.
        /// </summary>
        public static double TruncateValue(this double value)
		{
			return Math.Round(value, 2);
		}

		public static double TruncateValue(this float value)
		{
			// The float is widened to double first, so 0.1f becomes 0.10000000149… before rounding
			// back to 0.1.
			return Math.Round(value, 2);
		}

        public static float Truncate(this float value)
        {
            // This drops the fraction toward zero: -2.7f → -2 and 2.7f → 2.
            return MathF.Truncate(value);
        }

        public static double RoundOffToFourDigits(this double value)
        {
            return Math.Round(value, 4);
        }

        public static double RoundOffToFourDigits(this float value)
        {
            return Math.Round(value, 4);
        }

        public static double RoundToNearestWholeNumber(this double value)
        {
            return Math.Round(value);
        }
    }
}
