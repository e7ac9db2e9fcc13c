/*
 * Text constants for load and configuration errors and warnings, plus short token and key strings.
 * Several messages stop mid-sentence with a trailing space, such as SUSPENSION_LOAD ending in "for
 * ", so the text is incomplete on its own.
 */
using System;
using System.Collections.Generic;

namespace MechEngLib
{
    public static class ErrorMessages
    {
        /// <summary>
        /// %S is a placeholder marker; none of the messages here contain it.
        /// </summary>
        public const string ERROR_MSG_TOKEN_ID = "%S";

		/// <summary>
		/// Single-letter token ids for weight, length and temperature values.
		/// </summary>
		public const string TOKEN_ID_METRIC_WEIGHT = "W";
		public const string TOKEN_ID_METRIC_LENGTH = "M";
		public const string TOKEN_ID_METRIC_TEMP = "C";
        /// <summary>
        /// COG and TOTAL_WEIGHT are plain keys whose text equals their names.
        /// </summary>
        public const string COG = "COG";
		public const string TOTAL_WEIGHT = "TOTAL_WEIGHT";

		public const string INVALID_CG_LOCATION = "Invalid CG Location";
		public const string INVALID_POINT_LOCATION = "Invalid Point Location";
		public const string SUSPENSION_LOAD = "Total Weight Exceeds Load Limit for ";
		/// <summary>
		/// Ends in "for the " with a trailing space, like PULLBACK_LOAD below.
		/// </summary>
		public const string WARNINGCADNUMBERLIMIT = "The number of cabinets exceeds the maximum limit for the ";
		public const string FRAME_LOAD = "Frame Load Exceeds Load Limit!";
		public const string ARRAY_LOAD = "Array weight/configuration exceeds load limit conditions for 4:1 Safety Factor.";
		public const string INVALID_CONFIG = "Array Configuration Exceeds Safe Load Conditions";
		public const string ERRORMXNUMBER = "Configuration exceeds the maximum number of boxes allowed";//for AC15/16 two units pull back error
		public const string ERRORMXNUMBERB16 = "The number of cabinets exceeds the Working Load Limit";//for B1.5.6 two units pull back error
		public const string ERRORARRAYLENGTH = "Array is not long enough for compression mode";//for disabling Use Compression Linkage.. message box
		/// <summary>
		/// Holds a no-break space (U+00A0) between "exceeds" and "load", so an exact comparison
		/// against text typed with a normal space fails.
		/// </summary>
		public const string PULLBACK_LOAD = "Compression Mode weight exceeds\u00A0load limit conditions for the ";
		public const string ERROR_MAX_NUMBER_FRAME = "The number of cabinets exceeds the maximum limit for the array frame";
		public const string ERROR_MAX_NUMBER_PULLBACK = "The load on the rear motor exceeds the maximum limit for the pull back";
		public const string PULLBACK_LOAD_LIMIT = "Pullback Load Exceeds Load Limit!";
		public const string CABLEPOINT_LOAD_LIMIT = "Cable Point Load Exceeds Load Limit!";
        public const string GS_ARRAY_STABILITY = "WARNING: Stability Hazard! - Stack could become unstable - Secure to ground";
    }
}
