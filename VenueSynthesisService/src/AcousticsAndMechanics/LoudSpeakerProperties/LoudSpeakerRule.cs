/*
 * Answers rule questions about the loudspeaker arrays in a system group, and turns one property
 * edit into follow-up flags for the caller. Mirror pairing is the main idea. Arrays are sorted by
 * Position, and the i-th from the start pairs with the i-th from the end. Acoustic units inside a
 * mechanical element pair the same way by their number. Symmetry ("inside out") and placement
 * method are read through the generic data access each time they are needed.
 * GetPropertyUpdateOutParam starts from a default result, and each recognised key overrides only
 * the flags it needs, sometimes through private refresh helpers that reuse IsInsideOut and
 * IsMethodAuto.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;
using VenueSynthesisService.Interfaces;
using PredictionDTO.ArrayTemplate;
using static Utilities.SystemGroupConstants;
using PredictionSystems;
using CommonSgfEnums;
using PredictionDTO.AcousticsDTO;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using PredictionDTO.Property;

namespace VenueSynthesisService.AcousticsAndMechanics.LoudspeakerProperties
{
    /// <summary>
    /// Holds no mutable state of its own. The two data-access dependencies and the three
    /// configuration lists are set once and only read afterwards, so queries can be made repeatedly
    /// and in any order.
    /// </summary>
    public class LoudSpeakerRule : ILoudSpeakerRule
    {
        #region construction

        /// <summary>
        /// Both dependencies are stored exactly as given. No null check is made here, so a missing
        /// dependency only shows up when a method first uses it.
        /// </summary>
        public LoudSpeakerRule(ILoudspeakerGenericDataAccess loudSpeakerGenericData, ILoudspeakersDataAccess loudspeakersDataAccess)
        {
            _loudSpeakerGenericData = loudSpeakerGenericData;
            _loudspeakersDataAccess = loudspeakersDataAccess;
        }

        #endregion construction

        #region private Variable

        /// <summary>
        /// Source of array layout (positions, group membership), symmetry state, placement method,
        /// names and MELDAVEL facts. Nearly every method in this class reads from it.
        /// </summary>
        private readonly ILoudspeakerGenericDataAccess _loudSpeakerGenericData;
        /// <summary>
        /// Used only by GetPairedUnitPosition, to count the acoustic units of a mechanical element
        /// when mirroring a unit id.
        /// </summary>
        private readonly ILoudspeakersDataAccess _loudspeakersDataAccess;
        /// <summary>
        /// S60-family configurations support a top position and a V angle, and S60, S70 and
        /// suspended arrays support DSP. Lists are compared by enum value.
        /// </summary>
        private readonly List<Configuration> SystemsWithTopPosition = new() { Configuration.S60, Configuration.S60L, Configuration.S60C };
        /// <summary>
        /// Holds the same members as SystemsWithTopPosition but is a separate list, so changing one
        /// support rule leaves the other unchanged.
        /// </summary>
        private readonly List<Configuration> VAngleSupportedSystem = new() { Configuration.S60, Configuration.S60L, Configuration.S60C };
        private readonly List<Configuration> ArrayConfigsWithDspSupport = new() { Configuration.S60, Configuration.S70, Configuration.SuspendedArray };

        #endregion private Variable

        #region public Method

        /// <summary>
        /// Delegates to the data access. GetOnlyLinkedArrayId, GetLinkedArrayIdsBasedOnSymmetry,
        /// IsArrayUpdateAllowed and the refresh helpers all base their symmetry handling on this
        /// result.
        /// </summary>
        public bool IsInsideOut(string assetId)
        {
            return _loudSpeakerGenericData.IsInsideOut(assetId);
        }

        /// <summary>
        /// Compares the stored method text with the description string of Method.Auto using
        /// ordinal, case-sensitive string equality. Any other stored value, including null, counts
        /// as not automatic.
        /// </summary>
        public bool IsMethodAuto(string assetId)
        {
            var method = _loudSpeakerGenericData.GetMethod(assetId);
            return method == Utilities.EnumHelper.GetEnumDescription(Method.Auto);
        }

        /// <summary>
        /// Finds the array mirrored to this one in its group. Positions are sorted ascending, and
        /// index i pairs with index Count - 1 - i. With positions 1,2,3,4,5, the array at position
        /// 2 has index 1 and pairs with index 3 (position 4). The array at position 3 has index 2,
        /// pairs with itself, and gets an empty string. An even count never has a self-paired
        /// index, so every array then has a partner. Symmetry state is not checked here;
        /// GetOnlyLinkedArrayId and GetLinkedArrayIdsBasedOnSymmetry test IsInsideOut first.
        /// </summary>
        public string GetLinkedArrayId(string systemGroupArrayId)
        {
            var loudspeaker = _loudSpeakerGenericData.GetLoudspeaker(systemGroupArrayId);
            var systemGroupArrays = _loudSpeakerGenericData.GetArraysInGroup(loudspeaker.SystemGroupId);
            var arrayPositionInOrder = systemGroupArrays.OrderBy(x => x.Position).Select(x => x.Position).ToList();
            int pairedIndex = (arrayPositionInOrder.Count - (arrayPositionInOrder.IndexOf(loudspeaker.Position) + 1));
            // Self-pairing happens only for the middle array of an odd count.
            // GetLinkedArrayIdsBasedOnSymmetry relies on the empty result to skip adding a
            // partner.
            if (arrayPositionInOrder.IndexOf(loudspeaker.Position) == pairedIndex)
            {
                return string.Empty;
            }
            // The partner is looked up by its position value in the unsorted group list, and its
            // generated loudspeaker id is returned rather than the position.
            return systemGroupArrays.First(x => x.Position.Equals(arrayPositionInOrder[pairedIndex]))?.GeneratedLoudSpeakerId;
        }

        /// <summary>
        /// Returns the mirror partner only when the array is inside out. Otherwise, and also for
        /// the middle array of an odd group, the result is the empty string.
        /// </summary>
        public string GetOnlyLinkedArrayId(string systemGroupArrayId)
        {
            string linkArrayId = string.Empty;
            if (IsInsideOut(systemGroupArrayId))
            {
                linkArrayId = GetLinkedArrayId(systemGroupArrayId);
            }
            return linkArrayId;
        }

        /// <summary>
        /// Maps an acoustic unit to its mirror unit within the same mechanical element and returns
        /// it as "acousticunit_N". When the element's stored orientation is Column, the unit id
        /// comes back unchanged. Otherwise, with 8 units, "acousticunit_3" becomes
        /// "acousticunit_6". The output prefix is fixed, so a "uRel_" input comes back with the
        /// "acousticunit_" prefix.
        /// </summary>
        public string GetSymmetricalUnitForMeldavel(string uniqueMechanicalId, string unitId)
        {
            // A forward-oriented MELDAVEL has no mirrored counterpart, so the unit id is returned
            // unchanged.
            if (_loudSpeakerGenericData.GetMeldavelOrientation(uniqueMechanicalId).Equals(SubWooferOrientation.Column))
            {
                return unitId;
            }
            var pairedUnitPosition = GetPairedUnitPosition(uniqueMechanicalId, unitId);
            return "acousticunit_" + pairedUnitPosition.ToString();
        }

        /// <summary>
        /// Uses the same mirroring as GetSymmetricalUnitForMeldavel, but returns the relative
        /// "uRel_N" form. That matches the uRel_ segment GetPropertyUpdateOutParam recognises in
        /// cabinet keys.
        /// </summary>
        public string GetSymmetricalUnitRelativeForMeldavel(string uniqueMechanicalId, string unitId)
        {
            // A Column orientation returns the input unchanged, so the caller gets back whatever
            // prefix it passed in.
            if (_loudSpeakerGenericData.GetMeldavelOrientation(uniqueMechanicalId).Equals(SubWooferOrientation.Column))
            {
                return unitId;
            }
            var pairedUnitPosition = GetPairedUnitPosition(uniqueMechanicalId, unitId);
            return "uRel_" + pairedUnitPosition.ToString();
        }

        /// <summary>
        /// Computes the mirror unit number as total - n + 1, where total is the number of units
        /// reported for the mechanical element. Unit 1 pairs with the last unit, and for an odd
        /// total the middle unit pairs with itself (7 units: unit 4 gives 4).
        /// </summary>
        private int GetPairedUnitPosition(string uniqueMechanicalId, string unitId)
        {
            var allUnitsTagNames = _loudspeakersDataAccess.GetAcousticsUnitInputToME(uniqueMechanicalId);
            int totalUnits = allUnitsTagNames.Count;
            // Only the segment right after the first underscore is read, so "acousticunit_3" and
            // "uRel_3" both give 3. Convert.ToInt16 throws if that segment is not a number or is
            // outside the Int16 range, and an id with no underscore throws on the index.
            int currentUnitPosition = Convert.ToInt16(unitId.Split('_')[1]);
            // Example: 10 units and unit 2 give 10 - 2 + 1 = 9.
            int pairedUnitPosition = totalUnits - currentUnitPosition + 1;
            return pairedUnitPosition;
        }

        /// <summary>
        /// Builds an id-to-partner map by calling GetLinkedArrayId for each id, whatever the
        /// symmetry state, so middle arrays map to the empty string. Dictionary.Add throws an
        /// ArgumentException if the input list repeats an id.
        /// </summary>
        public Dictionary<string, string> GetLinkedArrayIds(List<string> systemGroupArrayIds)
        {
            Dictionary<string, string> linkedIds = new Dictionary<string, string>();
            foreach (var id in systemGroupArrayIds)
            {
                string linkedId = GetLinkedArrayId(id);
                linkedIds.Add(id, linkedId);
            }
            return linkedIds;
        }

        /// <summary>
        /// The requested id is always first in the result. The partner follows only for an
        /// inside-out array that has one, so the list holds one or two entries.
        /// </summary>
        public List<string> GetLinkedArrayIdsBasedOnSymmetry(string systemGroupArrayId)
        {
            List<string> linkedIds = new List<string>() { systemGroupArrayId };
            if (IsInsideOut(systemGroupArrayId))
            {
                string linkedId = GetLinkedArrayId(systemGroupArrayId);
                if (!string.IsNullOrEmpty(linkedId))
                {
                    linkedIds.Add(linkedId);
                }
            }
            return linkedIds;
        }

        /// <summary>
        /// Decides whether an edit to the given subsection may be applied to this array. In an
        /// inside-out group only one side of each mirrored pair is editable. With positions
        /// 1,2,3,4, the array at 1 pairs with 4 and is allowed because 1 &lt; 4; the array at 4
        /// pairs with 1 and is refused. The middle array of an odd group is always allowed.
        /// Separately from symmetry, an automatic placement method blocks "positionSubSection"
        /// edits.
        /// </summary>
        public bool IsArrayUpdateAllowed(string subSection, string systemGroupArrayId)
        {
            bool isAllowed = true;
            if (IsInsideOut(systemGroupArrayId))
            {
                LoudSpeakerDTO systemGroupArray = _loudSpeakerGenericData.GetLoudspeaker(systemGroupArrayId);
                var systemGroupArrays = _loudSpeakerGenericData.GetArraysInGroup(systemGroupArray.SystemGroupId);
                var systemGroupAllArrays = _loudSpeakerGenericData.GetArraysInGroup(systemGroupArray.SystemGroupId);
                var arrayPositionInOrder = systemGroupAllArrays.OrderBy(x => x.Position).Select(x => x.Position).ToList();
                // Same mirror index as GetLinkedArrayId: Count minus one minus the index of this
                // array's position.
                int pairedIndex = (arrayPositionInOrder.Count - (arrayPositionInOrder.IndexOf(systemGroupArray.Position) + 1));
                if (arrayPositionInOrder.IndexOf(systemGroupArray.Position) == pairedIndex)
                {
                    isAllowed = true;
                }
                else
                {
                    // Allowed only if some array sits at the mirror position and this array's
                    // position is lower, that is, it lies in the first half of the sorted order.
                    isAllowed = systemGroupArrays.Any(x => x.Position.Equals(arrayPositionInOrder[pairedIndex]) && systemGroupArray.Position < arrayPositionInOrder[pairedIndex]);
                }
                // Runs after the pairing decision, so an automatic method blocks position edits
                // even for an array that pairing alone would allow.
                if (IsMethodAuto(systemGroupArrayId) && subSection.Equals("positionSubSection"))
                {
                    isAllowed = false;
                }
            }
            else if (IsMethodAuto(systemGroupArrayId) && subSection.Equals("positionSubSection"))
            {
                // Outside inside-out symmetry, every subsection is allowed except position edits
                // while the method is automatic.
                isAllowed = false;
            }
            return isAllowed;
        }

        /// <summary>
        /// Delegates entirely to the data access. GetFirstHalfOfSystemGroupArrays, by contrast,
        /// works out its half here from positions.
        /// </summary>
        public List<string> GetFirstHalfOfSystemGroupArrayIds(string systemGroupId)
        {
            return _loudSpeakerGenericData.GetFirstHalfOfLoudspeakerIds(systemGroupId);
        }
        public string GetFirstArrayIdInSystemGroup(string systemGroupId)
        {
            var loudspeakers = _loudSpeakerGenericData.GetArraysInGroup(systemGroupId);
            // Orders by the PadNumbers form of each generated id, not by Position, so the chosen
            // array need not be the lowest-positioned one.
            return loudspeakers.OrderBy(x => x.GeneratedLoudSpeakerId.PadNumbers()).FirstOrDefault().GeneratedLoudSpeakerId;
        }

        /// <summary>
        /// Returns the arrays sorted by Position, cut to the first half and rounded up, so an odd
        /// group keeps its middle array: 4 arrays give 2, 5 give 3, and 1 gives 1. These are the
        /// arrays whose ids GetInsideOutSystemGroupArrayIds uses as dictionary keys.
        /// </summary>
        public List<LoudSpeakerDTO> GetFirstHalfOfSystemGroupArrays(string systemGroupId)
        {
            var arrays = _loudSpeakerGenericData.GetArraysInGroup(systemGroupId).OrderBy(x => x.Position).ToList();
            int totalArrays = arrays.Count();
            if (totalArrays == 1)
            {
                return arrays;
            }
            else if (totalArrays % 2 == 0)
            {
                // IndexOf(arrays[0]) finds the first element, so the range starts at index 0 and
                // spans Count / 2 items; 6 arrays give 3.
                return arrays.GetRange(arrays.IndexOf(arrays[0]), (totalArrays / 2));
            }
            else
            {
                // (Count + 1) / 2 uses integer division, so 7 arrays give 4, the last of which is
                // the middle array.
                return arrays.GetRange(arrays.IndexOf(arrays[0]), ((totalArrays + 1) / 2));
            }
        }

        /// <summary>
        /// Turns one edited property into follow-up instructions in the out parameter: the
        /// IsSplRequired, IsDelayResetRequired, IsMEDataRequired and Acoustic2DData follow-ups,
        /// which event to raise, whether the property panel refreshes, and the undo/redo label.
        /// Keys naming single cabinets or units take the first branch; every other key is matched
        /// exactly in the switch. A key the switch does not list still returns the defaults with
        /// PropertyKey set.
        /// </summary>
        public void GetPropertyUpdateOutParam(string assetId, KeyValuePair<string, string> property, out LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam)
        {
            // The defaults describe a full group-level change: SPL and delay reset on, the
            // group-changed event, panel refresh on, and no 2D redraw. Each case below overrides
            // only what differs, so a new case inherits these unless it sets them.
            // ImpactedSystemGroupArrayIds is never filled in this method.
            loudSpeakerPropertyUpdateOutParam = new LoudSpeakerPropertyUpdateOutParam
            {
                ImpactedSystemGroupArrayIds = new List<string>() { },
                IsSplRequired = true,
                IsDelayResetRequired = true,
                IsLoadArrayRequired = false,
                IsMEDataRequired = false,
                Acoustic2DData = Acoustic2DData.NoRedraw,
                PropertyKey = string.Empty,
                UserActionNameForUndoRedo = string.Empty,
                EventType = "prediction.geometry.systemgroupchanged",
                IsSystemGroupChanged = true,
                IsPropertyRefreshRequired = true,
                ViewPointsChanged = false,
                partialViewUpdateDTO = null
            };

            // && binds tighter than ||. So this matches keys starting "acousticunit_" or
            // "mechunit_", or keys starting "a_" whose last comma-separated part starts "uRel_".
            // Example: "a_1,uRel_2 SpeakerAngle" splits on commas into "a_1" and "uRel_2
            // SpeakerAngle" and takes this branch. "a_1 gain" has no "uRel_" part and goes to the
            // array switch.
            if (property.Key.StartsWith("acousticunit_") || property.Key.StartsWith("mechunit_") || property.Key.StartsWith("a_") && property.Key.Split(",").Last().StartsWith("uRel_"))
            {
                // Maps cabinet property names to undo labels. MeldavelCabinetGain shares the
                // "Cabinet Gain" label, and a name not listed is used as it stands.
                Dictionary<string, string> propertyKeys = new Dictionary<string, string>()
                {
                    {"CabinetGain","Cabinet Gain" },
                    {"CabinetDelay","Cabinet Delay" },
                    {"SpeakerAngle","Speaker Angle" },
                    {"SpeakerType","Speaker Type" },
                    {"CabinetDirection","Cabinet Direction" },
                    {"MeldavelCabinetGain", "Cabinet Gain" }
                };
                // The key is space-separated, with the property name in the second part; a key
                // without a space makes splitting[1] throw. PropertyKey takes the last part, which
                // equals the property name when the key has exactly one space.
                var splitting = property.Key.Split(' ');
                loudSpeakerPropertyUpdateOutParam.PropertyKey = splitting.LastOrDefault();
                // Gain and delay are the only cabinet edits that do not request IsMEDataRequired,
                // and they raise no event.
                bool isGainOrDelay = (splitting[1].Equals("CabinetGain") || splitting[1].Equals("CabinetDelay") || splitting[1].Equals("MeldavelCabinetGain"));
                bool isAngle = (splitting[1].Equals("SpeakerAngle"));
                if (!isGainOrDelay)
                {
                    loudSpeakerPropertyUpdateOutParam.IsMEDataRequired = true;
                }
                // A cabinet edit is never reported as a group change, and it always asks for a
                // full 2D redraw.
                loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged = false;
                loudSpeakerPropertyUpdateOutParam.Acoustic2DData = Acoustic2DData.DrawAll;
                // For "a_" keys the array id is the part before the first comma ("a_1" in the
                // example above). For unit keys, the asset id itself is used for the name lookup.
                string arrayId = property.Key.StartsWith("a_") ? property.Key.Split(",")[0] : assetId;
                string translatedTitle = propertyKeys.TryGetValue(splitting[1], out string matchedValue) ? matchedValue : splitting[1];
                // The label is the array name, the translated title, a colon and the new value;
                // for a SpeakerAngle of 12 it ends in " Speaker Angle: 12".
                loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetNameFromId(arrayId) + " " + translatedTitle + ": " + property.Value;
                // Angle edits raise their own cabinet-angle event, gain and delay raise none, and
                // every other cabinet edit reports an array change.
                loudSpeakerPropertyUpdateOutParam.EventType = isAngle ? "prediction.geometry.cabinetanglechanged" : isGainOrDelay ? string.Empty : "prediction.geometry.systemgrouparraychanged";
                // Passes assetId, not the comma-derived array id, so the MELDAVEL check is made on
                // the asset.
                HandlePropertyRefreshParamForCabinetSection(splitting[1], loudSpeakerPropertyUpdateOutParam, assetId);
                // Among cabinet edits, only CabinetDirection turns off the delay reset; the rest
                // keep the default.
                if (splitting[1].Equals("CabinetDirection"))
                {
                    loudSpeakerPropertyUpdateOutParam.IsDelayResetRequired = false;
                }
                // Angle edits also report a partial view update with only the cabinet-angle flag
                // set.
                if (isAngle)
                {
                    loudSpeakerPropertyUpdateOutParam.partialViewUpdateDTO = new PartialViewUpdateDTO()
                    {
                        CabinetAngleChanged = true,
                    };
                }
            }
            else// array
            {
                // For "a_" keys, the space-separated key yields an array id and a property name:
                // "a_2 hAngle" gives array "a_2" and key "hAngle". Plain keys are used whole, with
                // assetId as the array. Only the second part is read, so any further
                // space-separated parts are ignored.
                var key = property.Key.StartsWith("a_") ? property.Key.Split(' ')[1] : property.Key;
                var arrayId = property.Key.StartsWith("a_") ? property.Key.Split(' ')[0] : assetId;
                // Set before the switch, so keys the switch does not list still report their
                // PropertyKey.
                loudSpeakerPropertyUpdateOutParam.PropertyKey = key;
                switch (key)
                {
                    // Group-level cases label the undo entry with the system group name from
                    // assetId. Array-level cases further down use GetNameFromId(arrayId), so for
                    // "a_" keys they name the specific array.
                    case "axisAlignmentTabSwitch":
                        // Mechanical data is reloaded only for MELDAVEL groups.
                        loudSpeakerPropertyUpdateOutParam.IsMEDataRequired = _loudSpeakerGenericData.IsMeldavel(assetId);
                        loudSpeakerPropertyUpdateOutParam.Acoustic2DData = Acoustic2DData.SoundField;
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetSystemGroupNameFromId(assetId) + " Alignment changed: " + property.Value.ToString();
                        break;
                    // Follows the same pattern as the alignment switch: MELDAVEL-only mechanical
                    // data, a SoundField redraw, and the group-change defaults kept.
                    case "OrientationAngle":
                        loudSpeakerPropertyUpdateOutParam.IsMEDataRequired = _loudSpeakerGenericData.IsMeldavel(assetId);
                        loudSpeakerPropertyUpdateOutParam.Acoustic2DData = Acoustic2DData.SoundField;
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetSystemGroupNameFromId(assetId) + " Group Horizontal Rotation changed: " + property.Value.ToString();
                        break;
                    // Spacing, spacing method and length share one shape: a SoundField redraw, an
                    // ArrayPositionChanged partial update, and the default group-changed event and
                    // delay reset.
                    case "spacingProperty":
                        loudSpeakerPropertyUpdateOutParam.Acoustic2DData = Acoustic2DData.SoundField;
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetSystemGroupNameFromId(assetId) + " Spacing changed: " + property.Value.ToString();
                        loudSpeakerPropertyUpdateOutParam.partialViewUpdateDTO = new PartialViewUpdateDTO()
                        {
                            ArrayPositionChanged = true,
                        };
                        break;
                    case "SpacingMethod":
                        loudSpeakerPropertyUpdateOutParam.Acoustic2DData = Acoustic2DData.SoundField;
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetSystemGroupNameFromId(assetId) + " Spacing method changed: " + property.Value.ToString();
                        loudSpeakerPropertyUpdateOutParam.partialViewUpdateDTO = new PartialViewUpdateDTO()
                        {
                            ArrayPositionChanged = true,
                        };
                        break;
                    case "length":
                        loudSpeakerPropertyUpdateOutParam.Acoustic2DData = Acoustic2DData.SoundField;
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetSystemGroupNameFromId(assetId) + " Length changed: " + property.Value.ToString();
                        loudSpeakerPropertyUpdateOutParam.partialViewUpdateDTO = new PartialViewUpdateDTO()
                        {
                            ArrayPositionChanged = true,
                        };
                        break;
                    // A speaker count change raises its own arrayCount event instead of the
                    // default, and also sets IsRefreshOffAxis.
                    case "totalArrays":
                        loudSpeakerPropertyUpdateOutParam.IsMEDataRequired = _loudSpeakerGenericData.IsMeldavel(assetId);
                        loudSpeakerPropertyUpdateOutParam.Acoustic2DData = Acoustic2DData.SoundField;
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetSystemGroupNameFromId(assetId) + " Speaker count changed: " + property.Value.ToString();
                        loudSpeakerPropertyUpdateOutParam.EventType = "prediction.geometry.arrayCount";
                        loudSpeakerPropertyUpdateOutParam.IsRefreshOffAxis = true;
                        break;
                    // Turning symmetry to inside out keeps the full default recalculation and adds
                    // view points and an off-axis refresh. Any other state turns off SPL, the
                    // delay reset, the group-change flag and the event.
                    case "symmetryState":
                        var symmetryState = property.Value;
                        // Compares against the description text of
                        // SystemGroupSymmetryState.InsideOut with ordinal equality. Any other
                        // text, including a different letter case, takes the else branch.
                        if (symmetryState == Utilities.EnumHelper.GetEnumDescription(SystemGroupSymmetryState.InsideOut))
                        {
                            loudSpeakerPropertyUpdateOutParam.IsMEDataRequired = _loudSpeakerGenericData.IsMeldavel(assetId);
                            loudSpeakerPropertyUpdateOutParam.ViewPointsChanged = true;
                            loudSpeakerPropertyUpdateOutParam.Acoustic2DData = Acoustic2DData.SoundField;
                            loudSpeakerPropertyUpdateOutParam.IsRefreshOffAxis = true;
                        }
                        else
                        {
                            loudSpeakerPropertyUpdateOutParam.IsSplRequired = false;
                            loudSpeakerPropertyUpdateOutParam.IsDelayResetRequired = false;
                            loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged = false;
                            loudSpeakerPropertyUpdateOutParam.EventType = string.Empty;
                        }
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetSystemGroupNameFromId(assetId) + " Symmetry changed: " + property.Value.ToString();
                        break;
                    // Same split as symmetry. Switching to Auto keeps the recalculation and flags
                    // view points and array positions. Any other method turns off SPL, the delay
                    // reset, the group-change flag and the event.
                    case "methodTabSwitch":
                        var method = property.Value;
                        if (method == Utilities.EnumHelper.GetEnumDescription(Method.Auto))
                        {
                            loudSpeakerPropertyUpdateOutParam.ViewPointsChanged = true;
                            loudSpeakerPropertyUpdateOutParam.Acoustic2DData = Acoustic2DData.SoundField;
                            loudSpeakerPropertyUpdateOutParam.partialViewUpdateDTO = new PartialViewUpdateDTO()
                            {
                                ArrayPositionChanged = true,
                            };
                        }
                        else
                        {
                            loudSpeakerPropertyUpdateOutParam.IsSplRequired = false;
                            loudSpeakerPropertyUpdateOutParam.IsDelayResetRequired = false;
                            loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged = false;
                            loudSpeakerPropertyUpdateOutParam.EventType = string.Empty;
                        }
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetSystemGroupNameFromId(assetId) + " Method changed: " + property.Value.ToString();
                        break;
                    // Group X and Y moves redraw only the sound field and turn off the delay
                    // reset, while keeping the group-changed event.
                    case "groupPositionX":
                        loudSpeakerPropertyUpdateOutParam.Acoustic2DData = Acoustic2DData.SoundField;
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetSystemGroupNameFromId(assetId) + " Group position X changed: " + property.Value.ToString();
                        loudSpeakerPropertyUpdateOutParam.partialViewUpdateDTO = new PartialViewUpdateDTO()
                        {
                            ArrayPositionChanged = true,
                        };
                        loudSpeakerPropertyUpdateOutParam.IsDelayResetRequired = false;
                        break;
                    case "groupPositionY":
                        loudSpeakerPropertyUpdateOutParam.Acoustic2DData = Acoustic2DData.SoundField;
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetSystemGroupNameFromId(assetId) + " Group position Y changed: " + property.Value.ToString();
                        loudSpeakerPropertyUpdateOutParam.partialViewUpdateDTO = new PartialViewUpdateDTO()
                        {
                            ArrayPositionChanged = true,
                        };
                        loudSpeakerPropertyUpdateOutParam.IsDelayResetRequired = false;
                        break;
                    // Unlike X and Y, a Z move uses DrawAll instead of a SoundField-only redraw.
                    case "groupPositionZ":
                        loudSpeakerPropertyUpdateOutParam.Acoustic2DData = Acoustic2DData.DrawAll;
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetSystemGroupNameFromId(assetId) + " Group position Z changed: " + property.Value.ToString();
                        loudSpeakerPropertyUpdateOutParam.partialViewUpdateDTO = new PartialViewUpdateDTO()
                        {
                            ArrayPositionChanged = true,
                        };
                        loudSpeakerPropertyUpdateOutParam.IsDelayResetRequired = false;
                        break;
                    // Array-level angle edits clear the group-changed flag and report an array
                    // change instead. hAngle keeps the panel refresh only for inside-out assets,
                    // through HandlePropertyRefreshParamDependingOnSymmetry.
                    case "hAngle":
                        loudSpeakerPropertyUpdateOutParam.IsMEDataRequired = _loudSpeakerGenericData.IsMeldavel(assetId);
                        loudSpeakerPropertyUpdateOutParam.ViewPointsChanged = true;
                        loudSpeakerPropertyUpdateOutParam.Acoustic2DData = Acoustic2DData.SoundField;
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetNameFromId(arrayId) + " H Angle changed: " + property.Value.ToString();
                        loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged = false;
                        loudSpeakerPropertyUpdateOutParam.EventType = "prediction.geometry.systemgrouparraychanged";
                        HandlePropertyRefreshParamDependingOnSymmetry(assetId, loudSpeakerPropertyUpdateOutParam);
                        loudSpeakerPropertyUpdateOutParam.partialViewUpdateDTO = new PartialViewUpdateDTO()
                        {
                            HAngleChanged = true
                        };
                        break;
                    // vAngle and PickPoint set the same flags, both report VAngleChanged in the
                    // partial update, and neither touches the refresh default.
                    case "vAngle":
                        loudSpeakerPropertyUpdateOutParam.Acoustic2DData = Acoustic2DData.DrawAll;
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetNameFromId(arrayId) + " V Angle changed: " + property.Value.ToString();
                        loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged = false;
                        loudSpeakerPropertyUpdateOutParam.IsMEDataRequired = true;
                        loudSpeakerPropertyUpdateOutParam.EventType = "prediction.geometry.systemgrouparraychanged";
                        loudSpeakerPropertyUpdateOutParam.partialViewUpdateDTO = new PartialViewUpdateDTO()
                        {
                            VAngleChanged = true
                        };
                        break;
                    case "PickPoint":
                        loudSpeakerPropertyUpdateOutParam.Acoustic2DData = Acoustic2DData.DrawAll;
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetNameFromId(arrayId) + " Pick point changed: " + property.Value.ToString();
                        loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged = false;
                        loudSpeakerPropertyUpdateOutParam.IsMEDataRequired = true;
                        loudSpeakerPropertyUpdateOutParam.EventType = "prediction.geometry.systemgrouparraychanged";
                        loudSpeakerPropertyUpdateOutParam.partialViewUpdateDTO = new PartialViewUpdateDTO()
                        {
                            VAngleChanged = true
                        };
                        break;
                    // Combines the hAngle pattern (symmetry-dependent refresh) with a forced
                    // IsMEDataRequired and an off-axis refresh.
                    case "rAngle":
                        loudSpeakerPropertyUpdateOutParam.IsMEDataRequired = true;
                        loudSpeakerPropertyUpdateOutParam.Acoustic2DData = Acoustic2DData.SoundField;
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetNameFromId(arrayId) + " R Angle changed: " + property.Value.ToString();
                        loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged = false;
                        loudSpeakerPropertyUpdateOutParam.EventType = "prediction.geometry.systemgrouparraychanged";
                        HandlePropertyRefreshParamDependingOnSymmetry(assetId, loudSpeakerPropertyUpdateOutParam);
                        loudSpeakerPropertyUpdateOutParam.partialViewUpdateDTO = new PartialViewUpdateDTO()
                        {
                            RAngleChanged = true
                        };
                        loudSpeakerPropertyUpdateOutParam.IsRefreshOffAxis = true;
                        break;
                    // Gain and delay relabel, drop the event and, outside inside-out symmetry,
                    // drop the panel refresh. SPL and delay reset stay on from the defaults.
                    case "gain":
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetNameFromId(arrayId) + " Gain changed: " + property.Value.ToString();
                        loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged = false;
                        loudSpeakerPropertyUpdateOutParam.EventType = string.Empty;
                        HandlePropertyRefreshParamDependingOnSymmetry(assetId, loudSpeakerPropertyUpdateOutParam);
                        break;
                    case "delay":
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetNameFromId(arrayId) + " Delay changed: " + property.Value.ToString();
                        loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged = false;
                        loudSpeakerPropertyUpdateOutParam.EventType = string.Empty;
                        HandlePropertyRefreshParamDependingOnSymmetry(assetId, loudSpeakerPropertyUpdateOutParam);
                        break;
                    // posX and posY flag view points, a SoundField redraw and an array position
                    // change, and keep the panel refresh whatever the method or symmetry.
                    case "posX":
                        loudSpeakerPropertyUpdateOutParam.ViewPointsChanged = true;
                        loudSpeakerPropertyUpdateOutParam.Acoustic2DData = Acoustic2DData.SoundField;
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetNameFromId(arrayId) + " Position X changed: " + property.Value.ToString();
                        loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged = false;
                        loudSpeakerPropertyUpdateOutParam.EventType = "prediction.geometry.systemgrouparraychanged";
                        loudSpeakerPropertyUpdateOutParam.partialViewUpdateDTO = new PartialViewUpdateDTO()
                        {
                            ArrayPositionChanged = true,
                        };
                        break;
                    case "posY":
                        loudSpeakerPropertyUpdateOutParam.ViewPointsChanged = true;
                        loudSpeakerPropertyUpdateOutParam.Acoustic2DData = Acoustic2DData.SoundField;
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetNameFromId(arrayId) + " Position Y changed: " + property.Value.ToString();
                        loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged = false;
                        loudSpeakerPropertyUpdateOutParam.EventType = "prediction.geometry.systemgrouparraychanged";
                        loudSpeakerPropertyUpdateOutParam.partialViewUpdateDTO = new PartialViewUpdateDTO()
                        {
                            ArrayPositionChanged = true,
                        };
                        break;
                    // Of the three position axes, only posZ goes through
                    // HandlePropertyRefreshParam, which keeps the refresh when the method is
                    // automatic or the asset is inside out.
                    case "posZ":
                        loudSpeakerPropertyUpdateOutParam.ViewPointsChanged = true;
                        loudSpeakerPropertyUpdateOutParam.Acoustic2DData = Acoustic2DData.DrawAll;
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetNameFromId(arrayId) + " Position Z changed: " + property.Value.ToString();
                        loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged = false;
                        loudSpeakerPropertyUpdateOutParam.EventType = "prediction.geometry.systemgrouparraychanged";
                        HandlePropertyRefreshParam(assetId, loudSpeakerPropertyUpdateOutParam);
                        loudSpeakerPropertyUpdateOutParam.partialViewUpdateDTO = new PartialViewUpdateDTO()
                        {
                            ArrayPositionChanged = true,
                        };
                        break;
                    // Boundary plane position keeps the panel refresh on while offset turns it
                    // off; both raise no event and keep the SPL and delay defaults.
                    case "boundaryPlanePosition":
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetNameFromId(arrayId) + " Boundary Plane position changed: " + property.Value.ToString();
                        loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged = false;
                        loudSpeakerPropertyUpdateOutParam.EventType = string.Empty;
                        loudSpeakerPropertyUpdateOutParam.IsPropertyRefreshRequired = true;
                        break;
                    case "offset":
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetNameFromId(arrayId) + " Boundary Plane offset changed: " + property.Value.ToString();
                        loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged = false;
                        loudSpeakerPropertyUpdateOutParam.EventType = string.Empty;
                        loudSpeakerPropertyUpdateOutParam.IsPropertyRefreshRequired = false;
                        break;
                    // Renames and colour changes request no SPL, delay reset, panel refresh or
                    // event. The two rename labels carry no group or array name prefix.
                    case "systemGroupName":
                        loudSpeakerPropertyUpdateOutParam.IsSplRequired = false;
                        loudSpeakerPropertyUpdateOutParam.IsDelayResetRequired = false;
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = "Rename System Group: " + property.Value.ToString();
                        loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged = false;
                        loudSpeakerPropertyUpdateOutParam.IsPropertyRefreshRequired = false;
                        loudSpeakerPropertyUpdateOutParam.EventType = string.Empty;
                        break;
                    case "systemGroupColor":
                        loudSpeakerPropertyUpdateOutParam.IsSplRequired = false;
                        loudSpeakerPropertyUpdateOutParam.IsDelayResetRequired = false;
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetSystemGroupNameFromId(assetId) + " System Group color changed: " + property.Value.ToString();
                        loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged = false;
                        loudSpeakerPropertyUpdateOutParam.IsPropertyRefreshRequired = false;
                        loudSpeakerPropertyUpdateOutParam.EventType = string.Empty;
                        break;
                    case "arrayName":
                        loudSpeakerPropertyUpdateOutParam.IsSplRequired = false;
                        loudSpeakerPropertyUpdateOutParam.IsDelayResetRequired = false;
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = "Rename Array: " + property.Value.ToString();
                        loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged = false;
                        loudSpeakerPropertyUpdateOutParam.IsPropertyRefreshRequired = false;
                        loudSpeakerPropertyUpdateOutParam.EventType = string.Empty;
                        break;
                    // Both cabinet-count keys share one body, labelled with the array name even
                    // for the group-level key.
                    case "totalCabinets":
                    case "totalCabinetsGroupLevel":
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetNameFromId(arrayId) + " Cabinet count changed: " + property.Value.ToString();
                        loudSpeakerPropertyUpdateOutParam.IsMEDataRequired = true;
                        loudSpeakerPropertyUpdateOutParam.Acoustic2DData = Acoustic2DData.DrawAll;
                        loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged = false;
                        loudSpeakerPropertyUpdateOutParam.EventType = "prediction.geometry.systemgrouparraychanged";
                        loudSpeakerPropertyUpdateOutParam.ViewPointsChanged = true;
                        break;
                    // The preset, circuit grouping and amplification mode cases for primary,
                    // secondary and subwoofer speakers only relabel and drop the event. The three
                    // amplification mode cases also turn off the panel refresh.
                    case "PrimarySpeakerPreset":
                        loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged = false;
                        loudSpeakerPropertyUpdateOutParam.EventType = string.Empty;
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetNameFromId(arrayId) + " Primary Preset changed: " + property.Value.ToString();
                        break;
                    case "IdenticalPrimarySpeakerPreset":
                        loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged = false;
                        loudSpeakerPropertyUpdateOutParam.EventType = string.Empty;
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetNameFromId(arrayId) + " Identical Primary Preset changed: " + property.Value.ToString();
                        break;
                    case "PrimarySpeakerCircuitGrouping":
                        loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged = false;
                        loudSpeakerPropertyUpdateOutParam.EventType = string.Empty;
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetNameFromId(arrayId) + " Primary Speaker Circuit Grouping changed: " + property.Value.ToString();
                        break;
                    case "PrimarySpeakerAmplificationMode":
                        loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged = false;
                        loudSpeakerPropertyUpdateOutParam.EventType = string.Empty;
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetNameFromId(arrayId) + " Primary Speaker Amplification Mode changed: " + property.Value.ToString();
                        loudSpeakerPropertyUpdateOutParam.IsPropertyRefreshRequired = false;
                        break;
                    case "SecondarySpeakerPreset":
                        loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged = false;
                        loudSpeakerPropertyUpdateOutParam.EventType = string.Empty;
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetNameFromId(arrayId) + " Secondary Speaker Preset changed: " + property.Value.ToString();
                        break;
                    case "SecondarySpeakerCircuitGrouping":
                        loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged = false;
                        loudSpeakerPropertyUpdateOutParam.EventType = string.Empty;
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetNameFromId(arrayId) + " Secondary Speaker Circuit Grouping changed: " + property.Value.ToString();
                        break;
                    case "SecondarySpeakerAmplificationMode":
                        loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged = false;
                        loudSpeakerPropertyUpdateOutParam.EventType = string.Empty;
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetNameFromId(arrayId) + " Secondary Speaker Amplification Mode changed: " + property.Value.ToString();
                        loudSpeakerPropertyUpdateOutParam.IsPropertyRefreshRequired = false;
                        break;
                    case "SubwooferSpeakerPreset":
                        loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged = false;
                        loudSpeakerPropertyUpdateOutParam.EventType = string.Empty;
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetNameFromId(arrayId) + " Subwoofer Speaker Preset changed: " + property.Value.ToString();
                        break;
                    case "SubwooferCircuitGrouping":
                        loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged = false;
                        loudSpeakerPropertyUpdateOutParam.EventType = string.Empty;
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetNameFromId(arrayId) + " Subwoofer Speaker Circuit Grouping changed: " + property.Value.ToString();
                        break;
                    case "SubwooferAmplificationMode":
                        loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged = false;
                        loudSpeakerPropertyUpdateOutParam.EventType = string.Empty;
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetNameFromId(arrayId) + " Subwoofer Speaker Amplification Mode changed: " + property.Value.ToString();
                        loudSpeakerPropertyUpdateOutParam.IsPropertyRefreshRequired = false;
                        break;
                    // Group gain and group delay keep SPL on but turn off the delay reset, the
                    // panel refresh and the event.
                    case "GroupGain":
                        loudSpeakerPropertyUpdateOutParam.IsDelayResetRequired = false;
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetSystemGroupNameFromId(assetId) + " Group Gain changed: " + property.Value.ToString();
                        loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged = false;
                        loudSpeakerPropertyUpdateOutParam.EventType = string.Empty;
                        loudSpeakerPropertyUpdateOutParam.IsPropertyRefreshRequired = false;
                        break;
                    case "GroupDelay":
                        loudSpeakerPropertyUpdateOutParam.IsDelayResetRequired = false;
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetSystemGroupNameFromId(assetId) + " Group Delay changed: " + property.Value.ToString();
                        loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged = false;
                        loudSpeakerPropertyUpdateOutParam.EventType = string.Empty;
                        loudSpeakerPropertyUpdateOutParam.IsPropertyRefreshRequired = false;
                        break;
                    // Orientation edits at group level and at array level request mechanical data
                    // and view points, but no delay reset.
                    case "MeldavelOrientation":
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetSystemGroupNameFromId(assetId) + " Group Orientation changed: " + property.Value.ToString();
                        loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged = false;
                        loudSpeakerPropertyUpdateOutParam.EventType = "prediction.geometry.systemgrouparraychanged";
                        loudSpeakerPropertyUpdateOutParam.IsMEDataRequired = true;
                        loudSpeakerPropertyUpdateOutParam.ViewPointsChanged = true;
                        loudSpeakerPropertyUpdateOutParam.IsDelayResetRequired = false;
                        break;
                    case "PositionOrientation":
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetNameFromId(arrayId) + " Orientation changed: " + property.Value.ToString();
                        loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged = false;
                        loudSpeakerPropertyUpdateOutParam.EventType = "prediction.geometry.systemgrouparraychanged";
                        loudSpeakerPropertyUpdateOutParam.IsMEDataRequired = true;
                        loudSpeakerPropertyUpdateOutParam.ViewPointsChanged = true;
                        loudSpeakerPropertyUpdateOutParam.IsDelayResetRequired = false;
                        break;
                    // Convert.ToBoolean reads "True" or "False" regardless of case, treats null as
                    // false, and throws a FormatException for other text. Allowing mixed types
                    // asks for a SoundField redraw and mechanical data. Disallowing turns off SPL,
                    // the delay reset, the group flag and the event, but still flags view points.
                    case "AllowMixedSubwoofers":
                        if (Convert.ToBoolean(property.Value))
                        {
                            loudSpeakerPropertyUpdateOutParam.Acoustic2DData = Acoustic2DData.SoundField;
                            loudSpeakerPropertyUpdateOutParam.IsMEDataRequired = true;
                        }
                        else
                        {
                            loudSpeakerPropertyUpdateOutParam.IsSplRequired = false;
                            loudSpeakerPropertyUpdateOutParam.IsDelayResetRequired = false;
                            loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged = false;
                            loudSpeakerPropertyUpdateOutParam.EventType = string.Empty;
                            loudSpeakerPropertyUpdateOutParam.ViewPointsChanged = true;

                        }

                        // The value is parsed a second time for the label, which ends in "
                        // Allowed" or " Not Allowed".
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetSystemGroupNameFromId(assetId) + " Mixed Subwoofer Types are: " + (!Convert.ToBoolean(property.Value) ? " Not Allowed" : " Allowed");
                        break;
                    // A subwoofer type change asks for a SoundField redraw, mechanical data, view
                    // points and an array-change event.
                    case "SubwooferType":
                        loudSpeakerPropertyUpdateOutParam.Acoustic2DData = Acoustic2DData.SoundField;
                        loudSpeakerPropertyUpdateOutParam.IsMEDataRequired = true;
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetSystemGroupNameFromId(assetId) + " Subwoofer Type changed: " + property.Value.ToString();
                        loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged = false;
                        loudSpeakerPropertyUpdateOutParam.EventType = "prediction.geometry.systemgrouparraychanged";
                        loudSpeakerPropertyUpdateOutParam.ViewPointsChanged = true;
                        break;
                    // The group name is looked up with arrayId, which equals assetId unless the
                    // key carried an "a_" prefix.
                    case "MeldavelPreset":
                        loudSpeakerPropertyUpdateOutParam.IsDelayResetRequired = false;
                        loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged = false;
                        loudSpeakerPropertyUpdateOutParam.EventType = "prediction.geometry.systemgrouparraychanged";
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetSystemGroupNameFromId(arrayId) + " Preset changed: " + property.Value.ToString();
                        break;
                    // The copy action's label has no value appended, only the group name and the
                    // action text.
                    case "copyFirstPosition":
                        loudSpeakerPropertyUpdateOutParam.Acoustic2DData = Acoustic2DData.SoundField;
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetSystemGroupNameFromId(assetId) + " Copy first position";
                        loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged = false;
                        loudSpeakerPropertyUpdateOutParam.EventType = "prediction.geometry.systemgrouparraychanged";
                        loudSpeakerPropertyUpdateOutParam.ViewPointsChanged = true;
                        break;
                    // speakerModel, hornOrientation and rearCaster redraw the BeamWidth view and
                    // refresh off-axis data. hornOrientation clears IsSystemGroupChanged but
                    // leaves EventType at its default group-changed value.
                    case "speakerModel":
                        loudSpeakerPropertyUpdateOutParam.Acoustic2DData = Acoustic2DData.BeamWidth;
                        loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged = false;
                        loudSpeakerPropertyUpdateOutParam.EventType = "prediction.geometry.systemgrouparraychanged";
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetSystemGroupNameFromId(assetId) + " Model changed: " + property.Value.ToString();
                        loudSpeakerPropertyUpdateOutParam.IsRefreshOffAxis = true;
                        break;
                    case "hornOrientation":
                        loudSpeakerPropertyUpdateOutParam.Acoustic2DData = Acoustic2DData.BeamWidth;
                        loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged = false;
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetSystemGroupNameFromId(assetId) + " Horn Orientation changed: " + property.Value.ToString();
                        loudSpeakerPropertyUpdateOutParam.IsRefreshOffAxis = true;
                        break;
                    // rearCaster is the only one of the three that also requests IsMEDataRequired.
                    case "rearCaster":
                        loudSpeakerPropertyUpdateOutParam.Acoustic2DData = Acoustic2DData.BeamWidth;
                        loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged = false;
                        loudSpeakerPropertyUpdateOutParam.EventType = "prediction.geometry.systemgrouparraychanged";
                        loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo = _loudSpeakerGenericData.GetSystemGroupNameFromId(assetId) + " Rear Casters changed: " + property.Value.ToString();
                        loudSpeakerPropertyUpdateOutParam.IsRefreshOffAxis = true;
                        loudSpeakerPropertyUpdateOutParam.IsMEDataRequired = true;
                        break;
                }

            }
        }

        /// <summary>
        /// Keeps the panel refresh on when the method is automatic or the asset is inside out; only
        /// a non-automatic, non-inside-out asset turns it off. It never sets the flag to true, so
        /// an earlier false stays false.
        /// </summary>
        private void HandlePropertyRefreshParam(string assetId, LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam)
        {
            if (!IsMethodAuto(assetId) && !IsInsideOut(assetId))
            {
                loudSpeakerPropertyUpdateOutParam.IsPropertyRefreshRequired = false;
            }
        }

        /// <summary>
        /// A stricter variant of HandlePropertyRefreshParam: only inside-out symmetry keeps the
        /// refresh, and the placement method is not considered. It also only ever clears the flag.
        /// </summary>
        private void HandlePropertyRefreshParamDependingOnSymmetry(string assetId, LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam)
        {
            if (!IsInsideOut(assetId))
            {
                loudSpeakerPropertyUpdateOutParam.IsPropertyRefreshRequired = false;
            }
        }

        /// <summary>
        /// Speaker angle edits, and cabinet gain edits on non-MELDAVEL assets, skip the panel refresh. A
        /// MELDAVEL cabinet gain keeps it.
        /// </summary>
        private void HandlePropertyRefreshParamForCabinetSection(string propertyName, LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam, string arrayOrModelId)
        {
            // && binds tighter than ||. SpeakerAngle clears the refresh with no lookup, and the
            // MELDAVEL lookup runs only for CabinetGain. MeldavelCabinetGain, CabinetDelay and all
            // other names leave the flag unchanged.
            if (propertyName.Equals("SpeakerAngle")
                || propertyName.Equals("CabinetGain") && !_loudSpeakerGenericData.IsMeldavel(arrayOrModelId))
            {
                loudSpeakerPropertyUpdateOutParam.IsPropertyRefreshRequired = false;
            }

        }

        /// <summary>
        /// Get InsideOut SystemGroupArrayIds base on Symmetry.
        /// </summary>
        /// <param name="systemGroupId"></param>    
        /// <returns>array id key dictionary </returns>
        public Dictionary<string, string> GetInsideOutSystemGroupArrayIds(string systemGroupId)
        {
            var linkedInsideOutArrayIds = new Dictionary<string, string>();
            // Ids are ordered by Position and consumed from both ends, pairing the outermost
            // arrays inward. A,B,C,D,E gives A→E, B→D and C→C; A,B,C,D gives A→D and B→C. An empty
            // group returns an empty dictionary.
            var systemGroupArrays = _loudSpeakerGenericData.GetArraysInGroup(systemGroupId).OrderBy(x => x.Position).Select(x => x.GeneratedLoudSpeakerId).ToList();
            while (systemGroupArrays.Count > 0)
            {
                var firstArray = systemGroupArrays[0];
                var lastArray = systemGroupArrays.Last();
                linkedInsideOutArrayIds.Add(firstArray, lastArray);
                // With one id left, first and last are the same. The first Remove empties the
                // list, and the second finds nothing and returns false, which ends the loop.
                systemGroupArrays.Remove(firstArray);
                systemGroupArrays.Remove(lastArray);
            }
            return linkedInsideOutArrayIds;
        }

        /// <summary>
        /// Is top position supported
        /// </summary>
        /// <param name="configuration">system configuration</param>
        public bool UseTopPosition(Configuration configuration)
        {
            // Any value not in the list, including an integer cast to Configuration that names no
            // member, returns false.
            return SystemsWithTopPosition.Contains(configuration);
        }

        /// <summary>
        /// Is VAngle supported
        /// </summary>
        /// <param name="configuration">system configuration</param>
        public bool IsVAngleSupportedSystem(Configuration configuration)
        {
            // Gives the same answer as UseTopPosition for every value, since both lists hold the
            // same members.
            return VAngleSupportedSystem.Contains(configuration);
        }

        /// <summary>
        /// Is system configuration supports DSP
        /// </summary>
        /// <param name="configuration">system configuration</param>
        public bool IsDspSupported(Configuration configuration)
        {
            // S70 and SuspendedArray pass this check but not the top position or V angle checks.
            // S60L and S60C are the other way round, and S60 passes all three.
            return ArrayConfigsWithDspSupport.Contains(configuration);
        }
        #endregion public Method
    }
}
