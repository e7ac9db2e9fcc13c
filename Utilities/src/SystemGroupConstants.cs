/*
 * Gathers the property keys, labels, layout strings and default values for a system group's
 * editing panel, including its Position, Aiming and DSP subsections. The nested enums carry
 * Description attributes that supply their display text, such as "Inside Out" for InsideOut. Some
 * keys share strings with LoudSpeakerConstants, such as "systemGroupName" and "hiddenLabel".
 */
using System.ComponentModel;

namespace Utilities
{
    public static class SystemGroupConstants
    {
        /// <summary>
        /// Members have no explicit values, so XAxis is 0 and is the default.
        /// </summary>
        public enum SymmetryAxis
        {
            [Description("X Axis")]
            XAxis,
            [Description("Y Axis")]
            YAxis
        }

        /// <summary>
        /// Off is 0, so an unset symmetry state reads as Off.
        /// </summary>
        public enum SystemGroupSymmetryState
        {
            [Description("Off")]
            Off = 0,
            [Description("Inside Out")]
            InsideOut = 1
        }

        // Constant that defines the label name
        public const string DEFAULT_POINT_SOURCE_FRAME = "NO_FRAME";
        /// <summary>
        /// Angle 0 goes with the "NO_FRAME" default frame name above.
        /// </summary>
        public const int DEFAULT_POINT_SOURCE_FRAME_ANGLE = 0;

        public const string MULTIPLELABLEPROPERTY = "MultipleLabel";
        public const string SYSTEMGROUPNAMELABELPROPERTY = "systemGroupNameLabel";
        public const string SYSTEMGROUPNAMEPROPERTY = "systemGroupName";
        public const string SYSTEMTYPEPROPERTY = "systemType";
        public const string TOTALARRAYSPROPERTY = "totalArrays";
        public const string SYSTEMGROUPCOLORPROPERTY = "systemGroupColor";
        /// <summary>
        /// Same string as LoudSpeakerConstants.CABINETHIDDENLABEL.
        /// </summary>
        public const string SYSTEMGROUPCOLORHIDDENLABEL = "hiddenLabel";
        public const string SYMMETRYSTATEPROPERTY = "symmetryState";
        public const string AXISALIGNMENTTABSWITCHPROPERTY = "axisAlignmentTabSwitch";
        public const string ORIENTATIONANGLEPROPERTY = "OrientationAngle";
        public const string METHODTABSWITCHPROPERTY = "methodTabSwitch";
        public const string SPACINGPROPERTY = "spacingProperty";
        public const string LENGTHPROPERTY = "length";
        public const string GROUPPOSLABELPROPERTY = "groupPositionLabel";
        public const string GROUPPOSXPROPERTY = "groupPositionX";
        public const string GROUPPOSYPROPERTY = "groupPositionY";
        public const string GROUPPOSZPROPERTY = "groupPositionZ";
        public const string PARAMETERTABSWITCHPROPERTY = "parameterTabSwitch";
        public const string POSITION = "Position";
        public const string AIMING = "Aiming";
        public const string DSP = "DSP";
        public const string GROUPPOSITIONSUBSECTION = "GroupPositionSubsection";
        /// <summary>
        /// Spelled "positionSubSection", unlike LoudSpeakerConstants.POSITIONSUBSECTION
        /// ("PositionSubsection"). The two keys are distinct, and string comparison in .NET is case
        /// sensitive by default.
        /// </summary>
        public const string POSITIONSUBSECTION = "positionSubSection";
        public const string AIMINGSUBSECTION = "aimingSubSection";
        public const string DSPSUBSECTION = "dspSubSection";
        public const string EMPTYLABELDSP = "emptyLabelDsp";
        public const string DSPSUBSECTIONLABELGAIN = "dspLabelGain";
        public const string DSPSUBSECTIONLABELDELAY = "dspLabelDelay";
        public const string SPEAKERINDEXLABELPOSITION = "speakerIndexLabelPosition";
        public const string SPEAKERINDEXLABELAIMING = "speakerIndexLabelAiming";
        public const string SPEAKERINDEXLABELGAINDELAY = "speakerIndexLabelGainDelay";
        public const string SPEAKERRANGLETITLE = "RollAngle";
        public const string SPEAKERGAINTITLEPROPERTY = "Gain";
        public const string SPEAKERDELAYTITLEPROPERTY = "Delay";
        /// <summary>
        /// Each suffix starts with a space, so appending one to POSITION gives "Position (Top)" or
        /// "Position (Bottom)".
        /// </summary>
        public const string POSITIONSUFFIX_SUSPENDED = " (Top)";
        public const string POSITIONSUFFIX_ZBOTTOM_ON_SUSPENDED = " (X, Y Top / Z Bottom)";
        public const string POSITIONSUFFIX_GROUND = " (Bottom)";
        public const string AIMINGROW = "aimingRow";
        /// <summary>
        /// AIMINGROWLAYOUT and the pick-point variant below hold the same layout string. The
        /// variant without a pick point has one segment fewer.
        /// </summary>
        public const string AIMINGROWLAYOUT = "layout-0.6-3.13-3.13-3.13";
        public const string NONPOINTSOURCESYSTEMAIMINGROWLAYOUT = "layout-0.6-4.7-4.7";
        public const string NONPOINTSOURCESYSTEMAIMINGROWLAYOUT_WITHPICKPOINT = "layout-0.6-3.13-3.13-3.13";

        /// <summary>
        /// Default spacing between arrays; MELDAVEL groups use half of it.
        /// </summary>
        public const double ARRAYSPACING = 5.0;
        public const double ARRAYSPACING_MELDAVEL = 2.5;
        public const bool DEFAULT_MUTE_STATE = false;
        /// <summary>
        /// The group-level mute default is a ButtonState, rather than the bool used by
        /// DEFAULT_MUTE_STATE.
        /// </summary>
        public const ButtonState DEFAULT_MUTE_STATE_SYSTEMGROUP = ButtonState.Off;
        public const int HANGLE_CORRECTION = 90;
        public const string TOTALSPEAKERDISPLAYNAME = "Total Speakers";
        public const double SYSTEMGROUPVANGLE = 0.0;

        /// <summary>
        /// Plane names are lowercase pairs of axis letters.
        /// </summary>
        public const string XY_AXIS = "xy";
        public const string YZ_AXIS = "yz";
        public const string XZ_AXIS = "xz";

        public const string SPACING_CENTER_TO_CENTER = "Center to Center";
        public const string SPACING_EDGE_TO_EDGE = "Edge to Edge";

        /// <summary>
        /// Manual is 0, so it is the default method.
        /// </summary>
        public enum Method
        {
            [Description("Manual")]
            Manual,
            [Description("Auto")]
            Auto
        }
    } 
}
