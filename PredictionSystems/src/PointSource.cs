/*
 * Models a point-source array system whose frame-suspension and pullback-accessory data live in
 * two private helper objects, with the public properties reading and writing straight through to
 * them so JSON deserialization of those properties lands in the helpers. Most default-query
 * overrides first check ArraySuspensions for null or empty and then return an empty string, empty
 * list, null or false, rather than asking the suspension helper about the default frame. The
 * Presets dictionary holds preset IDs as keys and preset values as values, and it feeds both the
 * single preset grouping model and the reverse lookup from a value to its ID.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using PredictionSystems.Models;
using Utilities;

namespace PredictionSystems
{
    public class PointSource : ArraySystemBase
    {
        /// <summary>
        /// Keys become PossiblePresetsIds and values become PossiblePresets, and GetSpeakerPresetID
        /// searches the values. It starts empty so the Keys and Values calls below have a
        /// dictionary to read unless a setter assigns null.
        /// </summary>
        public Dictionary<string, string> Presets { get; set; } = new Dictionary<string, string>();

        public string DefaultPresetID { get; set; }
        public string AmplifierType { get; set; }
        /// <summary>
        /// Pass-through to the pullback helper; assigning replaces the helper's dictionary rather
        /// than merging into it.
        /// </summary>
        public Dictionary<string, string> PullbackAccessories
        {
            get { return _pullbackAccessories.PullbackAccessories; }
            set { _pullbackAccessories.PullbackAccessories = value; }
        }

        /// <summary>
        /// StringEnumConverter reads and writes this enum as its member name instead of its integer
        /// value.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public ArrayFrameSuspensionType DefaultSuspensionType
        {
            get { return _frameSuspension.DefaultSuspensionType; }
            set { _frameSuspension.DefaultSuspensionType = value; }
        }

        /// <summary>
        /// Shared with _frameSuspension, so the null or empty guards in the methods below test
        /// whatever dictionary the helper currently holds.
        /// </summary>
        public Dictionary<ArrayFrameSuspensionType, ArrayFrames> ArraySuspensions
        {
            get { return _frameSuspension.ArraySuspensions; }
            set { _frameSuspension.ArraySuspensions = value; }
        }

        #region Private Members

        /// <summary>
        /// Both helpers are created eagerly so the property setters never dereference null during
        /// deserialization; they are the only storage for these properties.
        /// </summary>
        private PullbackAccessoriesBase _pullbackAccessories = new PullbackAccessoriesBase();
        private ArrayFrameSuspensionBase _frameSuspension = new ArrayFrameSuspensionBase();

        #endregion

        #region Public Methods
        /// <summary>
        /// Returns the four-ohm mode description no matter which presets or frames are configured.
        /// </summary>
        public override string GetDefaultCircuitGroup()
        {
            return EnumHelper.GetEnumDescription(CommonSgfEnums.CGMode.FourOhm);
        }

        public override string GetDefaultPresetID()
        {
            return DefaultPresetID;
        }
        public override string GetDefaultHardwareID()
        {
            // Without suspension data this reports an empty ID instead of asking the helper for a
            // frame under DefaultSuspensionType.
            if (ArraySuspensions == null || ArraySuspensions.Count == 0)
                return string.Empty;
            return _frameSuspension.GetDefaultArrayFrameID(DefaultSuspensionType);
        }
        public override string GetDefaultHardwareName()
        {
            if (ArraySuspensions == null || ArraySuspensions.Count == 0)
                return string.Empty;
            return _frameSuspension.GetDefaultArrayFrameName(DefaultSuspensionType);
        }
        /// <summary>
        /// Unlike the overrides, these pass-throughs take an explicit suspension type and apply no
        /// empty-dictionary guard, so empty-data behaviour is whatever the helper does.
        /// </summary>
        public string GetDefaultArrayFrameID(ArrayFrameSuspensionType suspensionType)
        {
            return _frameSuspension.GetDefaultArrayFrameID(suspensionType);
        }
        public string GetDefaultArrayFrameName(ArrayFrameSuspensionType suspensionType)
        {
            return _frameSuspension.GetDefaultArrayFrameName(suspensionType);
        }
        public List<ArrayFrame> GetArrayFrames(ArrayFrameSuspensionType suspensionType)
        {
            return _frameSuspension.GetArrayFrames(suspensionType);
        }
        public ArrayFrame GetArrayFrame(ArrayFrameSuspensionType suspensionType, string frameName)
        {
            return _frameSuspension.GetArrayFrame(suspensionType, frameName);
        }
        public ArrayFrame GetDefaultArrayFrame()
        {
            return _frameSuspension.GetDefaultArrayFrame();
        }

        public List<string> GetArrayFramesName(ArrayFrameSuspensionType suspensionType)
        {
            return _frameSuspension.GetArrayFramesName(suspensionType);
        }

        public List<string> GetArrayFramePropertyOptions(ArrayFrame arrayFrame, ArrayFrameOptionType arrayFrameOption)
        {
            return _frameSuspension.GetArrayFramePropertyOptions(arrayFrame, arrayFrameOption);
        }
        public string GetArrayFramePropertyDefault(ArrayFrame arrayFrame, ArrayFrameOptionType arrayFrameProperty)
        {
            return _frameSuspension.GetArrayFramePropertyDefault(arrayFrame, arrayFrameProperty);
        }
        public bool HasBottomFrame(ArrayFrame arrayFrame)
        {
            return _frameSuspension.HasBottomFrame(arrayFrame);
        }
        public bool HasExtensionBar(ArrayFrame arrayFrame)
        {
            return _frameSuspension.HasExtensionBar(arrayFrame);
        }

        public override int GetDefaultExtensionBarCount()
        {
            // There is no ArraySuspensions guard here; if the default frame is null, the
            // null-conditional access and coalesce give 0.
            ArrayFrame defaultFrame = GetDefaultArrayFrame();
            return defaultFrame?.ExtBarCount ?? 0;
        }

        public override int? GetDefaultFrameBarCount()
        {
            // Returns null both when there are no suspensions and when no default frame is found,
            // so callers see one result for both cases.
            if (ArraySuspensions == null || ArraySuspensions.Count == 0)
                return null;
            return GetDefaultArrayFrame()?.FrameBarCount;
        }
        public override bool HasDefaultBottomFrame()
        {
            if (ArraySuspensions == null || ArraySuspensions.Count == 0)
                return false;
            // GetDefaultArrayFrame takes no suspension type, so the helper decides which
            // suspension's default frame is tested.
            return _frameSuspension.HasBottomFrame(GetDefaultArrayFrame());
        }
        public override bool HasDefaultExtensionBar()
        {
            if (ArraySuspensions == null || ArraySuspensions.Count == 0)
                return false;
            return _frameSuspension.HasExtensionBar(GetDefaultArrayFrame());
        }
        public override string GetDefaultExtensionBarLocation()
        {
            if (ArraySuspensions == null || ArraySuspensions.Count == 0)
                return string.Empty;

            // The frame's default for one option type comes back as a string; the position,
            // orientation and list methods below use the same call with a different
            // ArrayFrameOptionType.
            return _frameSuspension.GetArrayFramePropertyDefault(GetDefaultArrayFrame(), ArrayFrameOptionType.ExtensionBarLocation);
        }
        public override string GetDefaultExtensionBarPosition()
        {
            if (ArraySuspensions == null || ArraySuspensions.Count == 0)
                return string.Empty;

            return _frameSuspension.GetArrayFramePropertyDefault(GetDefaultArrayFrame(), ArrayFrameOptionType.ExtensionBarPosition);
        }
        public override List<string> GetDefaultHardwareNames()
        {
            if (ArraySuspensions == null || ArraySuspensions.Count == 0)
                return new List<string>();

            // Names come only from DefaultSuspensionType, not from every suspension type in
            // ArraySuspensions.
            return _frameSuspension.GetArrayFramesName(DefaultSuspensionType);
        }
        public override List<string> GetDefaultExtensionBarPostions()
        {
            if (ArraySuspensions == null || ArraySuspensions.Count == 0)
                return new List<string>();
            // Gives the selectable ExtensionBarPosition values for the default frame, while the
            // next method gives the ExtensionBarLocation values.
            return _frameSuspension.GetArrayFramePropertyOptions(GetDefaultArrayFrame(), ArrayFrameOptionType.ExtensionBarPosition);
        }
        public override List<string> GetDefaultExtensionBarLocations()
        {
            if (ArraySuspensions == null || ArraySuspensions.Count == 0)
                return new List<string>();
            return _frameSuspension.GetArrayFramePropertyOptions(GetDefaultArrayFrame(), ArrayFrameOptionType.ExtensionBarLocation);
        }
        public override List<string> GetDefaultBottomFrameOptions()
        {
            if (ArraySuspensions == null || ArraySuspensions.Count == 0)
                return new List<string>();
            return _frameSuspension.GetArrayFramePropertyOptions(GetDefaultArrayFrame(), ArrayFrameOptionType.BottomFrameType);
        }
        public override List<string> GetDefaultPullBackOptions()
        {
            if (ArraySuspensions == null || ArraySuspensions.Count == 0)
                return new List<string>();
            return _frameSuspension.GetArrayFramePropertyOptions(GetDefaultArrayFrame(), ArrayFrameOptionType.PullBack);
        }
        public override string GetDefaultFrameOrientation()
        {
            if (ArraySuspensions == null || ArraySuspensions.Count == 0)
                return string.Empty;
            return _frameSuspension.GetArrayFramePropertyDefault(GetDefaultArrayFrame(), ArrayFrameOptionType.ArrayFrameOrientation);
        }
        public override List<string> GetAllArrayFrameIDs()
        {
            if (ArraySuspensions == null || ArraySuspensions.Count == 0)
                return new List<string>();
            // IDs are gathered by the helper across its suspension data rather than for the
            // default type alone.
            return _frameSuspension.GetAllArrayFrameIDs();
        }

        public override ArrayFrameSuspensionType GetDefaultArrayFrameSuspensionType()
        {
            return DefaultSuspensionType;
        }

        public override List<PresetAndCircuitGroupingModel> GetPresetAndCircuitGroup(bool isMixedWithIdenticalSpeaker = false)
        {
            // The result always holds exactly one entry describing this array, with the default
            // preset and four-ohm circuit group as current values.
            List<PresetAndCircuitGroupingModel> presetAndCircuitGroup = new List<PresetAndCircuitGroupingModel>();
            presetAndCircuitGroup.Add(new PresetAndCircuitGroupingModel()
            {
                ProductId = this.ArrayID,
                SpeakerName = PrimaryAcousticUnitName,
                Preset = this.DefaultPresetID,
                CircuitGroup = this.GetDefaultCircuitGroup(),
                PossiblePresets = this.Presets.Values.ToList(),
                PossiblePresetsIds = this.Presets.Keys.ToList()
            });
            return presetAndCircuitGroup;
        }

        public override string GetSpeakerPresetID(string presetValue)
        {
            // An unmatched value gives a default KeyValuePair whose Key is null; the string
            // comparison is case-sensitive, and with duplicate values the first pair enumerated
            // wins.
            return Presets.FirstOrDefault(x => x.Value.Equals(presetValue)).Key;
        }

        public override string GetAmplifierType()
        {
            return AmplifierType;
        }

        public override Dictionary<string, UnitTypeProductIdModel> GetAllAcousticUnitsOfArray()
        {
            Dictionary<string, UnitTypeProductIdModel> allUnitsDict = new Dictionary<string, UnitTypeProductIdModel>();
            // The primary unit is added first, keyed by its name with this array's ID.
            allUnitsDict.Add(PrimaryAcousticUnitName, new UnitTypeProductIdModel()
            { UnitType = AcousticUnitType.PrimarySpeaker, ProductId = this.ArrayID });

            foreach (var item in SupportedModels)
            {
                // The indexer overwrites, so a supported model whose name equals
                // PrimaryAcousticUnitName replaces the primary entry. For example, an entry "K"
                // with value "N" adds key "N" with ProductId "K". Every entry gets the
                // PrimarySpeaker type.
                allUnitsDict[item.Value] = new UnitTypeProductIdModel()
                {
                    UnitType = AcousticUnitType.PrimarySpeaker,
                    ProductId = item.Key
                };
            }
            return allUnitsDict;
        }

        public override string GetPullbackFrameId(string pullbackName)
        {
            // Turning a pullback name into a frame ID is left wholly to the pullback helper.
            return _pullbackAccessories.GetPullbackFrameId(pullbackName);
        }
        public override bool GetDefaultIsRC500Compatible()
        {
            ArrayFrame defaultFrame = GetDefaultArrayFrame();
            // A missing default frame reports false instead of throwing.
            return defaultFrame != null ? defaultFrame.RC500Compatible : false;
        }
        #endregion
    }
}
