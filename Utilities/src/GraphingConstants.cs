/*
 * Defines enums for coverage display, direct SPL triggers and three-state buttons. Also holds
 * groups of constant text: action-name fragments, parameter command names, units and defaults for
 * filter values, and identifiers and keys for the MELDAVEL area. Most action-name fragments have a
 * leading space and a trailing colon and space, so they read as a sentence when placed between a
 * subject name and a new value. All are compile-time constants, so referencing assemblies embed
 * the text and must be rebuilt to pick up a change.
 */
#nullable disable
namespace Utilities
{
    /// <summary>
    /// Off is 0, so a default-initialized value means Off.
    /// </summary>
    public enum CoverageOption
    {
        Off = 0,
        Absolute = 1,
        RelativeToMaximumPerArray = 2,
        RelativeToMaximumInVenue = 3,
    }

    public enum DirectSPLTrigger
    {
        DirectSpl = 0,
        DelaySpread = 1,
        MeldavelMapping = 2,
    }

    /// <summary>
    /// Mixed is a third state beyond On and Off, so a plain bool cannot hold this enum.
    /// </summary>
    public enum ButtonState
    {
        Off = 0,
        On = 1,
        Mixed = 2,
    }

    public static class ActionNameConstants
    {
        /// <summary>
        /// The _SOC variants differ from their plain twins only by a leading space, which separates
        /// the text from whatever comes before it when joined.
        /// </summary>
        public const string UPDATE_PLANE_TYPE_SOC = " Updated Plane Type: ";
        public const string UPDATE_LISTENING_HEIGHT_SOC = " Updated Listening Height: ";
        public const string UPDATE_PLANE_TYPE = "Updated Plane Type: ";
        public const string UPDATE_LISTENING_HEIGHT = "Updated Listening Height: ";
        /// <summary>
        /// These start with a colon, so they follow a name directly: the name, then this text,
        /// reads as the name followed by a colon and the phrase.
        /// </summary>
        public const string INCLUDED_IN_MAPPING = ": included in mapping";
        public const string EXCLUDED_FROM_MAPPING = ": excluded from mapping";
        public const string DISABLED_ORBIT_TRANSPARENCY = ": disabled orbit transparency";
        public const string ENABLED_ORBIT_TRANSPARENCY = ": enabled orbit transparency";
        /// <summary>
        /// Ends with a space but no colon, unlike most fragments here.
        /// </summary>
        public const string SPACING_UPDATED = "Spacing updated ";
        /// <summary>
        /// No leading space, so this text opens the label, with the new name placed after the
        /// colon.
        /// </summary>
        public const string RENAME_SYSTEM_GROUP =       "Rename System Group: ";
        public const string RENAME_ARRAY =              "Rename Array: ";
        /// <summary>
        /// Joining a name, this text and a value, for example Main and Red, gives Main System Group
        /// color changed: Red.
        /// </summary>
        public const string SYSTEM_GROUP_COLOR_CHANGED = " System Group color changed: ";
        public const string CABINET_COUNT_CHANGED = " Cabinet count changed: ";
        
        // Primary
        public const string PRIMARY_PRESET_CHANGED = " Primary Preset changed: ";
        public const string IDENTICAL_PRIMARY_PRESET_CHANGED = " Identical Primary Preset changed: ";
        public const string PRIMARY_SPEAKER_CIRCUIT_GROUPING_CHANGED = " Primary Speaker Circuit Grouping changed: ";
        public const string PRIMARY_SPEAKER_AMPLIFICATION_MODE_CHANGED = " Primary Speaker Amplification Mode changed: ";

        // Secondary Speaker
        public const string SECONDARY_SPEAKER_PRESET_CHANGED = " Secondary Speaker Preset changed: ";
        public const string SECONDARY_SPEAKER_CIRCUIT_GROUPING_CHANGED = " Secondary Speaker Circuit Grouping changed: ";
        public const string SECONDARY_SPEAKER_AMPLIFICATION_MODE_CHANGED = " Secondary Speaker Amplification Mode changed: ";

        // Subwoofer Speaker
        public const string SUBWOOFER_SPEAKER_PRESET_CHANGED = " Subwoofer Speaker Preset changed: ";
        public const string SUBWOOFER_SPEAKER_CIRCUIT_GROUPING_CHANGED = " Subwoofer Speaker Circuit Grouping changed: ";
        public const string SUBWOOFER_SPEAKER_AMPLIFICATION_MODE_CHANGED = " Subwoofer Speaker Amplification Mode changed: ";


        //Group
        public const string GROUP_GAIN_CHANGED = " Group Gain changed: ";
        public const string GROUP_DELAY_CHANGED = " Group Delay changed: ";
        public const string GROUP_ORIENTATION_CHANGED = " Group Orientation changed: ";
        public const string ORIENTATION_CHANGED = " Orientation changed: ";
        public const string MIXED_SUBWOOFER_TYPES = " Mixed Subwoofer Types are: ";
        public const string SUBWOOFER_TYPE_CHANGED = " Subwoofer Type changed: ";
        public const string PRESET_CHANGED = " Preset changed: ";
        // Cabinet Level
        public const string COPY_FIRST_POSITION = " Copy first position";
        public const string MODEL_CHANGED = " Model changed: ";
        public const string HORN_ORIENTATION_CHANGED = " Horn Orientation changed: ";
        public const string REAR_CASTERS_CHANGED = " Rear Casters changed: ";
        public const string ALIGNMENT_CHANGED = " Alignment changed: ";
        public const string GROUP_HORIZONTAL_ROTATION_CHANGED = " Group Horizontal Rotation changed: ";

        // Spacing
        public const string SPACING_CHANGED = " Spacing changed: ";
        public const string SPACING_METHOD_CHANGED = " Spacing method changed: ";
        public const string LENGTH_CHANGED = " Length changed: ";
        public const string SPEAKER_COUNT_CHANGED = " Speaker count changed: ";
        public const string SYMMETRY_CHANGED = " Symmetry changed: ";
        public const string METHOD_CHANGED = " Method changed: ";

        // Position Coordinates
        public const string GROUP_POSITION_X_CHANGED = " Group position X changed: ";
        public const string GROUP_POSITION_Y_CHANGED = " Group position Y changed: ";
        public const string GROUP_POSITION_Z_CHANGED = " Group position Z changed: ";
        
        // Angles
        public const string H_ANGLE_CHANGED = " H Angle changed: ";
        public const string V_ANGLE_CHANGED = " V Angle changed: ";
        public const string R_ANGLE_CHANGED = " R Angle changed: ";

        // Pick point
        public const string PICK_POINT_CHANGED = " Pick point changed: ";
        public const string GAIN_CHANGED = " Gain changed: ";
        public const string DELAY_CHANGED = " Delay changed: ";
        
        // Other actions
        public const string POSITION_X_CHANGED = " Position X changed: ";
        public const string POSITION_Y_CHANGED = " Position Y changed: ";
        public const string POSITION_Z_CHANGED = " Position Z changed: ";
        public const string BOUNDARY_PLANE_POSITION_CHANGED = " Boundary Plane position changed: ";
        public const string BOUNDARY_PLANE_OFFSET_CHANGED = " Boundary Plane offset changed: ";
        /// <summary>
        /// These three are whole messages, with neither a leading space nor a colon.
        /// </summary>
        public const string UPDATED_DIRECTSPL_PARAMS = "Updated Direct SPL parameters";
        public const string UPDATED_DELAYSPREAD_PARAMS = "Updated Delay Spread parameters";
        public const string UPDATED_DSWMAPPING_PARAMS = "Updated MELDAVEL Mapping parameters";
    }

    public static class CACConstants
    {
        /// <summary>
        /// The command values equal their identifiers, so the text sent and the constant name read
        /// the same.
        /// </summary>
        public const string GET_PARAMETER_INFO = "GET_PARAMETER_INFO";
        public const string SUBSCRIBE_PARAMETER = "SUBSCRIBE_PARAMETER";
        public const string SET_PARAMETER = "SET_PARAMETER";
        public const string EXEC_PARAMETER = "EXEC_PARAMETER";
        public const string UNSUBSCRIBE_PARAMETER = "UNSUBSCRIBE_PARAMETER";
        /// <summary>
        /// Tag values are short lowercase words, unlike the command names above.
        /// </summary>
        public const string TAG_BUMP = "bump";
        public const string TAG_MULTIPLIER = "mult";
    }

    public static class CASConstants
    {
        // Constants
        public const int DEFAULT_PRECISION = 1;
        /// <summary>
        /// Six matches the 6 dB per octave slope named by the constant, in the UNIT_FOR_SLOPE unit
        /// below.
        /// </summary>
        public const int DEFAULT_SLOPE_FOR_6_DB_OCTAVE = 6;
        /// <summary>
        /// Unit strings have no leading space, unlike PRESET_SUFFIX below, so joining 60 and Hz
        /// directly gives 60Hz.
        /// </summary>
        public const string UNIT_FOR_FREQUENCY="Hz";
        public const string UNIT_FOR_GAIN="dB";
        public const string UNIT_FOR_SLOPE="dB/Oct";
        public const string UNIT_FOR_Q = "Q";
    }

    public static class MeldavelConstants
    {
        public const string MELDAVEL_ASSET_TYPE = "MELDAVEL";
        /// <summary>
        /// New MELDAVEL identifiers start with this prefix, so "meldavel_" followed by a name or number.
        /// </summary>
        public const string MELDAVEL_ID_PREFIX = "meldavel_";

        /// <summary>
        /// Key strings mix camelCase and PascalCase, and default .NET string comparison is
        /// case-sensitive, so each key must be used with exactly this spelling.
        /// </summary>
        public const string ROWSPACINGMETHOD ="rowSpacingMethod";
        public const string SPACINGMETHOD = "SpacingMethod";
        /// <summary>
        /// The value does not follow the constant name, which lacks the Sub and SubSection parts,
        /// so search by the value shown here.
        /// </summary>
        public const string ROWCABINETSECTIONLABELS = "rowSubCabinetSubSectionLabels";
        public const string ROWCABINETSTYPE = "rowSubwooferCabinetsType";
        public const string ROWSUBWOOFERTYPE = "rowSubwooferType";
        public const string ROW2SUBWOOFERSECTION = "row2Subwoofer";
        public const string SUBSECTIONSUBWOOFERS = "subsectionsubwoofers";
        public const string SECTIONSUBWOOFERS = "sectionsubwoofers";

        public const string AMPLIFIER = "MeldavelAmplifier";
        public const string MELDAVEL_PRESET = "MeldavelPreset";
        /// <summary>
        /// The leading space lets it follow a number directly: 60 plus this suffix gives 60 Hz.
        /// </summary>
        public const string PRESET_SUFFIX = " Hz";

        public const string GROUPGAIN = "GroupGain";
        public const string GROUPDELAY = "GroupDelay";
        /// <summary>
        /// Constants named with DSW hold values spelled Meldavel, so the constant name and its text
        /// differ.
        /// </summary>
        public const string DSWORIENTATION = "MeldavelOrientation";
        public const string TOTALCABINETSGROUPLEVEL = "totalCabinetsGroupLevel";
        public const string ALLOWMIXEDSUBWOOFERS = "AllowMixedSubwoofers";
        public const string SUBWOOFERTYPEPROPERTY = "SubwooferType";
        public const string POSITIONORIENTATIONPROPERTY = "PositionOrientation";
        public const string EMPTYLABELSUBWOOFER = "emptyLabelsubwooferHeader";
        public const string LABELSUBWOOFERDIRECTION = "subwooferLabelDirection";
        public const string LABELSUBWOOFERGAIN = "subwooferLabelGain";
        public const string LABELSUBWOOFERDELAY = "subwooferLabelDelay";
        public const string BULLETSUBWOOFER = "bulletSubwoofer";
        public const string LABELSUBWOOFERINDEX = "SubwooferIndexLabel";
        public const string CABINETDIRECTION = "CabinetDirection";
        public const string DSWCABINETGAIN = "MeldavelCabinetGain";
        public const string CABINETDELAY = "CabinetDelay";
        public const string REARLABEL = "R";
        public const string FRONTLABEL = "F";
        public const string COPYFIRSTPOSITION = "copyFirstPosition";
        /// <summary>
        /// View keys are upper case with an underscore, unlike the other keys in this class.
        /// </summary>
        public const string FRONTVIEW_KEY = "FRONT_VIEW";
        public const string TOPVIEW_KEY = "TOP_VIEW";
        /// <summary>
        /// The only non-string member here, a double.
        /// </summary>
        public const double VERTICALOFFSET = 0.5;
    }   
}
