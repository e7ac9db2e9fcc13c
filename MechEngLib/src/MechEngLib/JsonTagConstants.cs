/*
 * Key names for reading values out of JSON configuration data, grouped by the file each set comes
 * from. The class is internal, so only this assembly can reference the keys. Each constant's value
 * is the literal key text, so the value must stay identical to the key in the JSON, including
 * case, while the constant's own name can differ from it.
 */
namespace MechEngLib
{
	using System.Linq;
	using System.Runtime.CompilerServices;

	internal static class JsonTagConstants
	{
		//Constants obtained from all JSON files
		public const string FIELDS = "fields";
		public const string CONFIGS = "configs";
		/// <summary>
		/// Constant names add POINT, which the key text front_min, rear_min, front_max and rear_max
		/// lacks.
		/// </summary>
		public const string FRONT_POINT_MIN = "front_min";
		public const string REAR_POINT_MIN = "rear_min";
		public const string FRONT_POINT_MAX = "front_max";
		public const string REAR_POINT_MAX = "rear_max";
		/// <summary>
		/// X and Y are bare coordinate keys; LIMIT is upper-case while the keys above are lower
		/// snake case.
		/// </summary>
		public const string X_CO_ORDINATE = "X";
		public const string Y_CO_ORDINATE = "Y";
		public const string LIMIT = "LIMIT";
		/// <summary>
		/// Value is "config", singular, separate from CONFIGS ("configs"); swapping the two reads a
		/// different key.
		/// </summary>
		public const string ARRAY_FRAME_CONFIG = "config";
		public const string FRAME_SUSPENSION_POINTS = "suspensionPoints";
		public const string NUM_FRAME_BAR = "num_frame_bar";
		public const string SUSPENSION_POINTS_MODE = "suspension_points_mode";
		public const string NUM_EXT_BAR = "num_ext_bar";
		public const string FRONT_SUSPENSION = "front";
		public const string REAR_SUSPENSION = "rear";
		/// <summary>
		/// CABLE_POINT and ANGLES map to the short keys CP and T.
		/// </summary>
		public const string CABLE_POINT = "CP";
		public const string ANGLES = "T";
		public const string MISC = "misc";

		//Constants obtained from UnitBase.json
		public const string TYPE = "TYPE";
		public const string ROOSTER_ANGLE = "ROOSTER_ANGLE";
		public const string FLIP_LABELS = "FLIP_LABELS";
		/// <summary>
		/// Constant names say radius, but the key text read is HOLE_SIZE_EB and HOLE_SIZE_FRAME.
		/// </summary>
		public const string RADIUS_OF_POINT_ON_EB = "HOLE_SIZE_EB";
		public const string RADIUS_OF_POINT_ON_FRAME = "HOLE_SIZE_FRAME";
		public const string SHOW_COMPRESSION_LINK = "SHOW_COMPRESSION_LINK";
		public const string SHOW_CONNECTING_POINTS = "SHOW_CONNECTING_POINTS";
		public const string SINGLE_PICK_POINT = "SINGLE_PICK_POINT";

		public const string FIRST_NON_SUB_SUSP_ANGLE_LABEL = "FIRST_NON_SUB_SUSP_ANGLE_LABEL";
		public const string FIRST_NON_SUB_GROUND_ANGLE_LABEL = "FIRST_NON_SUB_GROUND_ANGLE_LABEL";
		public const string FIRST_NON_SUB_SUSP_ANGLE_LABEL_UNDER_SUB = "FIRST_NON_SUB_SUSP_ANGLE_LABEL_UNDER_SUB";
		public const string PMD_FOR_UI = "PMD_FOR_UI";
		public const string HAS_ADDITIONAL_OBJ = "HAS_ADDITIONAL_OBJ";
		public const string EB_INTEGRATED = "EB_INTEGRATED";

		//Constants obtained from CommonUnitParams.json
		public const string CENTER_SUSPENSION = "CENTER_SUSPENSION";
		public const string OFFSET = "OFFSET";
		public const string GROND_X_OFFSET = "GROND_X_OFFSET";
		public const string GROND_Y_OFFSET = "GROND_Y_OFFSET";
		public const string GROUND_MIN_ANGLE = "GROUND_MIN_ANGLE";
		public const string GROUND_MAX_ANGLE = "GROUND_MAX_ANGLE";
		/// <summary>
		/// The _WITH_EB keys give ground angle limits kept separately from the plain
		/// GROUND_MIN_ANGLE and GROUND_MAX_ANGLE.
		/// </summary>
		public const string GROUND_MIN_ANGLE_WITH_EB = "GROUND_MIN_ANGLE_WITH_EB";
		public const string GROUND_MAX_ANGLE_WITH_EB = "GROUND_MAX_ANGLE_WITH_EB";
		public const string CONNECTION_POINT = "CONNECTION_POINT";
		public const string IS_NOT_SYMMETRIC = "IS_NOT_SYMMETRIC";
		public const string FIRST_NON_SUB_SUSP_ANGLE_LABEL_REVERSED = "FIRST_NON_SUB_SUSP_ANGLE_LABEL_REVERSED";
		public const string PULLBACK_POINT = "PULLBACK_POINT";
		public const string PULLBACK_POINT_LIMIT = "PULLBACK_POINT_LIMIT";
		public const string SINGLE_POINT_PULLBACK = "SINGLE_POINT_PULLBACK";

		//Constants obtained from CommonUnitParams JSON

		public const string Z_VAL_FOR_ONE_BAR = "Z_VAL_FOR_ONE_BAR";
		public const string Z_VAL_FOR_TWO_BARS = "Z_VAL_FOR_TWO_BARS";
		public const string WIDTH = "WIDTH";
		public const string DEPTH = "DEPTH";
		public const string MAX_BOX = "MAX_BOX";
		public const string MAX_BOX_GROUND = "MAX_BOX_GROUND"; 
		/// <summary>
		/// Separate limit key alongside MAX_BOX_GROUND, with the same _EB suffix as the angle keys.
		/// </summary>
		public const string MAX_BOX_GROUND_EB = "MAX_BOX_GROUND_EB";
		public const string SPREADER_WEIGHT = "SPREADER_WEIGHT";
		public const string MAX_LENGTH = "MAX_LENGTH";
		public const string ANGLE_OFFSET = "ANGLE_OFFSET";

		/// <summary>
		/// Four TT_POINT keys, differing only in the suffixes FT, FB, RT and RB.
		/// </summary>
		public const string TT_POINT_FT = "TT_POINT_FT";
		public const string TT_POINT_FB = "TT_POINT_FB";
		public const string TT_POINT_RT = "TT_POINT_RT";
		public const string TT_POINT_RB = "TT_POINT_RB";
		public const string RC_500 = "RC_500";

		/// <summary>
		/// angle_min and angle_max are lower snake case like the first group, unlike the upper-case
		/// keys just above.
		/// </summary>
		public const string ANGLE_MIN = "angle_min";
		public const string ANGLE_MAX = "angle_max";
	}
}
