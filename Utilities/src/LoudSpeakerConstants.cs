using System;
using System.Linq;

namespace Utilities
{
    /// <summary>
    /// Shared keys for loudspeaker array controls. Values are matched as exact, case-sensitive
    /// strings, so changing one breaks every lookup that uses the old text.
    /// </summary>
    public static class LoudSpeakerConstants
    {
        //Additions from Keystone
        /// <summary>
        /// Contants for AutoSplay
        /// </summary>
        public const string AUTOSPLAY = "AutoSplay";
        public const string OPENLACPBUTTON = "openGALNELIX";


        //Additions from Keystone

        public const string BOUNDARYPLANEPOSITION = "boundaryPlanePosition";
        /// <summary>
        /// Bare "offset" is generic and can collide with other controls that use the same key.
        /// </summary>
        public const string BOUNDARYPLANEOFFSET = "offset";
        //Depricated variable (Not in use in the assets definition/structure)
        public const string NAME = "arrayName";
        /// <summary>
        /// Array top and bottom coordinates are separate keys per axis, so all six have to stay
        /// distinct.
        /// </summary>
        public const string TOPX = "ArrayTopPosX";
        public const string TOPY = "ArrayTopPosY";
        public const string TOPZ = "ArrayTopPosZ";
        public const string BOTTOMX = "ArrayBottomPosX";
        public const string BOTTOMY = "ArrayBottomPosY";
        public const string BOTTOMZ = "ArrayBottomPosZ";

        public const string CABINETHIDDENBULLET = "hiddenBullet";
        public const string CABINETHIDDENCOLORBAR = "hiddenColorBar";
        /// <summary>
        /// Same text as SystemGroupConstants.SYSTEMGROUPCOLORHIDDENLABEL; the two stay
        /// interchangeable only while both read "hiddenLabel".
        /// </summary>
        public const string CABINETHIDDENLABEL = "hiddenLabel";
        public const string CABINETLABELMODEL = "cabinetLabelModel";
        public const string CABINETLABELANGLE = "cabinetLabelAngle";
        public const string CABINETLABELGAIN = "cabinetLabelGain";
        public const string CABINETSUBSECTION = "cabinetsSubsection";
        public const string CABINETINDEXLABEL = "cabinetIndexLabel";
        public const string SPEAKERTYPE = "SpeakerType";
        public const string SPEAKERANGLE = "SpeakerAngle";
        public const string CABINETGAIN = "CabinetGain";
        public const string COLORBARCONTROL = "colorBar";
        public const string BULLETCONTROL = "bullet";
        public const string CABINETSECTION = "SectionCabinets";


        /// <summary>
        /// Same text as SystemGroupConstants.SYSTEMGROUPNAMEPROPERTY; keep the two in step.
        /// </summary>
        public const string SYSTEMGROUPNAME = "systemGroupName";
        /// <summary>
        /// Contains a space, unlike the other camelCase keys.
        /// </summary>
        public const string SPEAKERNAME = "Speaker Name";
        public const string TOTALCABINETS = "totalCabinets";
        public const string SYMMETRYSTATELABEL = "symmetryStateLabel";
        public const string MODELNAME = "speakerModel";
        public const string HORNORIENTATION = "hornOrientation";
        public const string REARCASTER = "rearCaster";
        /// <summary>
        /// Appended to a name to mark the rear-caster variant, e.g. "Main" becomes "Main_RC".
        /// </summary>
        public const string REARCASTER_SUFFIX = "_RC";
        /// <summary>
        /// One-letter placeholders for the coordinate, angle, gain and delay columns. Each letter
        /// has to stay unique within the set.
        /// </summary>
        public const string PLACEHOLDERX = "X";
        public const string PLACEHOLDERY = "Y";
        public const string PLACEHOLDERZ = "Z";
        public const string PLACEHOLDERHANGLE = "H";
        public const string PLACEHOLDERVANGLE = "V";
        public const string PLACEHOLDERRANGLE = "R";
        public const string PLACEHOLDERGAIN = "G";
        public const string PLACEHOLDERDELAY = "D";
        /// <summary>
        /// Values needed for Position subsection 
        /// </summary>
        public const string POSITIONSUBSECTION = "PositionSubsection";
        /// <summary>
        /// posX/posY/posZ together with the angle, gain and delay keys below are the per-speaker
        /// field names in the Position subsection.
        /// </summary>
        public const string POSXPROPERTY = "posX";
        public const string POSYPROPERTY = "posY";
        public const string POSZPROPERTY = "posZ";
        public const string HANGLE = "hAngle";
        public const string VANGLE = "vAngle";
        public const string RANGLE = "rAngle";
        public const string GAIN = "gain";
        public const string DELAY = "delay";
        public const string LOCKDELAY = "lockDelay";
        /// <summary>
        ///  Values needed for PositionPlusMinus subsection 
        /// </summary>
        public const string POSITIONPLUSMINUSSUBSECTION = "positionPlusMinusSubSection";
        public const string POSITIONPLUSMINUSROW = "positionplusminusRow";
        /// <summary>
        /// Values needed for Aiming PlusMinus subsection 
        /// </summary>
        public const string AIMINGPLUSMINUSSUBSECTION = "aimingPlusMinusSubSection";
        public const string AIMINGPLUSMINUSROW = "aimingplusminusRow";
        /// <summary>
        /// Values needed for Dsp PlusMinus subsection 
        /// </summary>
        public const string DSPPLUSMINUSSUBSECTION = "dspPlusMinusSubSection";
        public const string DSPPLUSMINUSROW = "dspplusminusRow";
        /// <summary>
        /// The leading space lets this be appended straight to a label, e.g. "Array 1" + " position
        /// row".
        /// </summary>
        public const string POSITIONROWFORFE = " position row";
        public const string ROTATIONROWFORFE = " rotation row";
        public const string DSPROWFORFE = " dsp row";
        public const string PLUSMINUSROWINDEXPOSITION = "plusMinusIndexLabelPosition";
        /// <summary>
        /// Plus/minus variants of the position, angle, gain and delay keys, one per field of the
        /// rows above.
        /// </summary>
        public const string POSXPLUSMINUS = "posXPlusMinus";
        public const string POSYPLUSMINUS = "posYPlusMinus";
        public const string POSZPLUSMINUS = "posZPlusMinus";
        public const string PLUSMINUSROWINDEXAIMING = "plusMinusIndexLabelAiming";
        public const string HANGLEPLUSMINUS = "hAnglePlusMinus";
        public const string VANGLEPLUSMINUS = "vAnglePlusMinus";
        public const string RANGLEPLUSMINUS = "rAnglePlusMinus";
        public const string PICKPOINTDUMMYPLUSMINUS = "pickPointDummyPlusMinus";
        public const string PLUSMINUSROWINDEXDSP = "plusMinusIndexLabelDSP";
        public const string GAINPLUSMINUS = "gainPlusMinus";
        public const string DELAYPLUSMINUS = "delayPlusMinus";
        /// <summary>
        /// Keystone constants
        /// </summary>
        //Asset type name for Amplifier Control
        public const string AmplifierTypeAsset = "Amplifier";
        //Control variable for Primary Speaker Preset Picker
        public const string PRIMARYSPEAKERPRESET = "PrimarySpeakerPreset";
        //Control variable for Subwoofer Speaker Preset Picker
        public const string SUBWOOFERSPEAKERPRESET = "SubwooferSpeakerPreset";
        //Control variable for Secondary Speaker Preset Picker
        public const string SECONDARYSPEAKERPRESET = "SecondarySpeakerPreset";
        //Control variable for Primary Speaker Circuit Grouping
        public const string PRIMARYSPEAKERCIRCUITGROUPING = "PrimarySpeakerCircuitGrouping";
        //Control variable for Subwoofer Speaker Circuit Grouping
        public const string SUBWOOFERCIRCUITGROUPING = "SubwooferCircuitGrouping";
        //Control variable for Secondary Speaker Circuit Grouping
        public const string SECONDARYSPEAKERCIRCUITGROUPING = "SecondarySpeakerCircuitGrouping";
        //Control variable for Secondary Speaker Amp Mode
        public const string SECONDARYSPEAKERAMPLIFICATIONMODE = "SecondarySpeakerAmplificationMode";
        //Control variable for Primary Speaker Amp Mode
        public const string PRIMARYSPEAKERAMPLIFICATIONMODE = "PrimarySpeakerAmplificationMode";
        //Control variable for Subwoofer Speaker Amp Mode
        public const string SUBWOOFERAMPLIFICATIONMODE = "SubwooferAmplificationMode";
        //Control variable for Identical Primary Speaker Picker
        public const string IDENTICALPRIMARYSPEAKERPRESET = "IdenticalPrimarySpeakerPreset";

        /// <summary>
        /// Shared ending of the three *CircuitGrouping keys above, e.g. "Primary" + "Speaker" +
        /// this gives PRIMARYSPEAKERCIRCUITGROUPING.
        /// </summary>
        public const string CIRCUITGROUPINGSUFFIX = "CircuitGrouping";

        /// <summary>
        /// A boundary-plane offset of zero pairs with position "None"; MELDAVEL groups start at "Below"
        /// instead.
        /// </summary>
        public const double DEFAULT_OFFSET = 0.0;
        public const string DEFAULT_BOUNDARY_POSITION = "None";
        public const string DEFAULT_BOUNDARY_POSITION_MELDAVEL = "Below";

        //Constants for MoveAction
        public const string ROTATE_ACTION = "Rotate";
        public const string MOVE_ACTION = "Move";

        /// <summary>
        /// Constants for eliminating magic index numbers for adding a Speaker from ME Array 
        /// </summary>
        public const int SB_AngleLabelForMESuggestion = 999;

        /// <summary>
        /// The two booleans below name the meaning of literal true/false arguments at call sites.
        /// </summary>
        public const bool NoAngleSuggestionFromME = false;

        public const bool IsCabineCountUpdateWorkflow = true;
    }
}
