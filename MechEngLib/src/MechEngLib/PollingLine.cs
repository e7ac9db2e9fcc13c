namespace MechEngLib
{
	/// <summary>
	/// INVALID is -1 and END_OF_ENUM counts the valid keys starting from 0; new keys go before
	/// END_OF_ENUM.
	/// </summary>
	public enum _ConfigKeys { INVALID = -1, EXT_BAR_ORIENTATION = 0, EXT_BAR_POSITION, NUM_EXT_BAR, ORIENTATION, UNIT_POSITION, ANGLE, MODE_TYPE, USE_DF, USE_SIDES, END_OF_ENUM };

	/// <summary>
	/// UNKNOWN is -1 so BASE_UNIT_TYPE can be 0; later members are implicit, so append new types at
	/// the end.
	/// </summary>
	public enum _UnitType { UNKNOWN = -1, BASE_UNIT_TYPE = 0, ACOUSTICAL_NON_SUB, MECHANICAL_FRAME, MECHANICAL_ADAPTER, MECHANICAL_SUSPENSION_BAR, MECHANICAL_BASEPLATE, MECHANICAL_PULLBACK, MECHANICAL_GROUND, NO_FRAME, ACOUSTICAL_SUB, ACOUSTICAL_POINT_SOURCE, ACOUSTICAL_SUB_GROUND_ONLY };

	public enum _Position { UNKNOWN = -1, TOP = 0, BOTTOM, EXTENSION_BARS_CROSSED };
	/// <summary>
	/// REAR is 0, so an unset orientation reads as rear.
	/// </summary>
	public enum _Orientation { NOT_DEFINED = -1, REAR = 0, FRONT };

	/// <summary>
	/// DUAL_POINT_FRONT_BACK = default mode (e.g. LA Ext Bar) = SPF config
	/// DUAL_POINT_SIDE_BY_SIDE = alternative mode (e.g. HD Ext Bar) = SPS config
	/// </summary>
	public enum _SuspensionPointsMode { UNKNOWN = 0, SINGLE_POINT, DUAL_POINT_FRONT_BACK, DUAL_POINT_SIDE_BY_SIDE, QUAD_POINT };
	public enum _View { TOP_VIEW = 0, FRONT_VIEW, SIDE_VIEW };
}
