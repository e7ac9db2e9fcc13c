/*
 * Applies property edits to loudspeaker system groups and the arrays inside them. A key/value pair
 * is parsed into a group id, an array id and a property key, then routed by key to a handler. Each
 * handler loads the group through the data-access layer and changes positions, angles, spacing,
 * gain, delay, orientation or mechanical data, then reports the ids of the arrays it touched.
 * Every array keeps a top and a bottom absolute position, and the group keeps matching centre
 * positions. Most moves shift both ends by one offset and then push the array into the load-arrays
 * data from its top or bottom end. Layout steps first rotate the group to angle 0 and afterwards
 * rotate it back.
 */
namespace VenueSynthesisService.AcousticsAndMechanics.LoudspeakerProperties
{
    #region USING DIRECTIVES
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Common;
    using Infrastructure.Interfaces;
    using PredictionDTO;
    using PredictionDTO.AcousticsDTO;
    using PredictionDTO.ArrayTemplate;
    using PredictionDTO.Mechanics;
    using PredictionDTO.Property;
    using PredictionMechanicalConfiguration;
    using PredictionSystems;
    using Utilities;
    using EnumHelper = global::Utilities.EnumHelper;
    using VenueSynthesisDataAccess.Interfaces.Acoustics;
    using VenueSynthesisService.Interfaces;
    #endregion

    /// <summary>
    /// Keeps no state of its own beyond the injected services, which are assigned once in the
    /// constructor and never replaced. All group and array state is read from and written to the
    /// DTOs the data-access services hand back, so each handler starts by fetching the group or
    /// arrays it needs.
    /// </summary>
    public class LoudSpeakerPositionPropertyService : ILoudSpeakerPositionPropertyService, ILoudSpeakerGroupPropertyProcessor
    {
        #region FIELDS
        /// <summary>
        /// Rule service that supplies symmetry links between arrays, the choice of top or bottom
        /// reference for a configuration, DSP support and the output parameter built after an
        /// update.
        /// </summary>
        private readonly ILoudSpeakerRule _loudSpeakerRule;
        /// <summary>
        /// Position data access: ordered array lists, top/bottom swaps, angle and gain writes, and
        /// the many copy operations used when one array's data is cloned into another.
        /// </summary>
        private readonly ILoudspeakerPositionDataAccess _loudSpeakerPositionDataAccess;
        /// <summary>
        /// Supplies the two settings read here: whether entered lengths are in feet and must be
        /// turned into metres, and whether array Z is shown from the bottom.
        /// </summary>
        private readonly IAppSettingsService _appSettingsService;
        private readonly IMechanicsService _mechanicsService;
        /// <summary>
        /// Local array collection that is kept in step with gain, delay, lock-delay and bypass
        /// changes after they are stored.
        /// </summary>
        private readonly INewArrayLoaderService _newArrayLoaderService;
        /// <summary>
        /// Event hub; only delay changes raise an event from this class.
        /// </summary>
        private readonly IPredictionEvents _predictionEvents;
        private readonly ILoudspeakerGeneralDataAccess _loudSpeakerGeneralDataAccess;
        private readonly ILoudspeakersDataAccess _loudspeakersDataAccess;
        /// <summary>
        /// Spacing service that lays arrays out for the edge-to-edge spacing method and for
        /// spacing-method changes.
        /// </summary>
        private readonly ILoudSpeakerSpacingPropertyService _loudSpeakerSpacingPropertyService;
        #endregion

        #region CONSTRUCTORS
        /// <summary>
        /// Assigns the injected collaborators without checking them, so a null argument surfaces
        /// only when a handler that uses it runs.
        /// </summary>
        public LoudSpeakerPositionPropertyService(ILoudSpeakerRule loudSpeakerRule, ILoudspeakerPositionDataAccess loudSpeakerPositionDataAccess, IAppSettingsService appSettingsService, IMechanicsService mechanicsService, INewArrayLoaderService newArrayLoaderService, IPredictionEvents predictionEvents, ILoudspeakerGeneralDataAccess loudSpeakerGeneralDataAccess, ILoudspeakersDataAccess loudspeakersDataAccess, ILoudSpeakerSpacingPropertyService loudSpeakerSpacingPropertyService)
        {
            _loudSpeakerRule = loudSpeakerRule;
            _loudSpeakerPositionDataAccess = loudSpeakerPositionDataAccess;
            _appSettingsService = appSettingsService;
            _mechanicsService = mechanicsService;
            _newArrayLoaderService = newArrayLoaderService;
            _predictionEvents = predictionEvents;
            _loudSpeakerGeneralDataAccess = loudSpeakerGeneralDataAccess;
            _loudspeakersDataAccess = loudspeakersDataAccess;
            _loudSpeakerSpacingPropertyService = loudSpeakerSpacingPropertyService;
        }
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Public entry point for a single property edit. The change is applied first and the rule
        /// service builds the out parameter afterwards, so that parameter is built after the data
        /// has been changed. Its impacted-id list is then replaced with this method's own result.
        /// </summary>
        public void UpdateProperty(string assetId, KeyValuePair<string, string> property, out LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam)
        {
            List<string> impactedSystemGroupArrayIds = HandlePropertyChange(assetId, property);
            _loudSpeakerRule.GetPropertyUpdateOutParam(assetId, property, out loudSpeakerPropertyUpdateOutParam);
            // Distinct is needed because some paths report an id twice. For example, turning
            // symmetry on adds each primary and partner id during the copy step, then adds every
            // array again from the repositioning step.
            loudSpeakerPropertyUpdateOutParam.ImpactedSystemGroupArrayIds = impactedSystemGroupArrayIds.Distinct().ToList();
        }

        /// <summary>
        /// Z edit for a single array, passed on with the paste flag set. The paste flag means the
        /// show-Z-bottom setting is ignored, so the configuration alone decides whether top or
        /// bottom Z receives the value. The asset id and key are parsed the same way as in
        /// HandlePropertyChange.
        /// </summary>
        public void HandleZPosition(string assetId, KeyValuePair<string, string> property)
        {
            // An asset id that starts with "sg_" is already the group id. Any other id is treated
            // as an array id, and its group is looked up through the mechanics service.
            string systemGroupId = assetId.StartsWith("sg_") ? assetId : _mechanicsService.GetSystemGroupId(assetId);
            // A key that starts with "a_" carries the array id as its first space-separated token,
            // so a key shaped like "a_x posZ" yields the array id "a_x". Otherwise the asset id
            // itself is used as the array id.
            string systemGroupArrayId = property.Key.StartsWith("a_") ? property.Key.Split(' ')[0] : assetId;
            HandlePositionZChange(systemGroupId, property.Value, systemGroupArrayId, true);
        }

        /// <summary>
        /// Group Z edit with the paste flag set, so the show-Z-bottom setting is ignored. The list
        /// of impacted ids goes into a throwaway list and is dropped.
        /// </summary>
        public void HandleGroupZPosition(string systemGroupId, KeyValuePair<string, string> property)
        {
            HandleGroupPostionZChange(systemGroupId, property.Value, new List<string>(), true);
        }

        /// <summary>
        /// Splits the raw property into group id, array id and bare key. For a key of the form "a_x
        /// posX", the array id is "a_x" and the key is the last token, "posX". For a plain key such
        /// as "posX", the asset id is taken as the array id and the key is used unchanged.
        /// </summary>
        private List<string> HandlePropertyChange(string assetId, KeyValuePair<string, string> property)
        {
            string systemGroupId = assetId.StartsWith("sg_") ? assetId : _mechanicsService.GetSystemGroupId(assetId);
            string systemGroupArrayId = property.Key.StartsWith("a_") ? property.Key.Split(' ')[0] : assetId;
            string key = property.Key.StartsWith("a_") ? property.Key.Split(' ').Last() : property.Key;
            return HandlePropertyChange(systemGroupId, systemGroupArrayId, key, property.Value);
        }
        #endregion

        #region ONRECEIVE

        /// <summary>
        /// Dispatches on the exact, case-sensitive key. Some handlers append to the list created
        /// here, while others return a fresh list that replaces it. A key that matches no case
        /// leaves the list empty, and nothing is changed.
        /// </summary>
        private List<string> HandlePropertyChange(string systemGroupId, string systemGroupArrayId, string propertyKey, string propertyValue)
        {
            List<string> impactedSystemGroupArrayIds = new List<string>();
            switch (propertyKey)
            {
                case "symmetryState":
                    HandleSymmetryStateChange(systemGroupId, propertyValue, impactedSystemGroupArrayIds);
                    break;
                case "axisAlignmentTabSwitch":
                    HandleAxisAlignmentChange(systemGroupId, propertyValue, impactedSystemGroupArrayIds);
                    break;
                case "OrientationAngle":
                    HandleOrientationAngleChange(systemGroupId, propertyValue, impactedSystemGroupArrayIds);
                    break;
                case "methodTabSwitch":
                    impactedSystemGroupArrayIds = HandleMethodTabSwitch(systemGroupId, propertyValue);
                    break;
                case "groupPositionX":
                    HandleGroupPostionXChange(systemGroupId, propertyValue, impactedSystemGroupArrayIds);
                    break;
                case "groupPositionY":
                    HandleGroupPostionYChange(systemGroupId, propertyValue, impactedSystemGroupArrayIds);
                    break;
                case "groupPositionZ":
                    HandleGroupPostionZChange(systemGroupId, propertyValue, impactedSystemGroupArrayIds);
                    break;
                case "spacingProperty":
                    HandleSystemGroupSpacingChange(systemGroupId, propertyValue, impactedSystemGroupArrayIds);
                    break;
                case "length":
                    HandleSystemGroupLengthChange(systemGroupId, propertyValue, impactedSystemGroupArrayIds);
                    break;
                case "GroupGain":
                    impactedSystemGroupArrayIds = HandleGroupGainChange(systemGroupId, propertyValue);
                    break;
                case "GroupDelay":
                    impactedSystemGroupArrayIds = HandleGroupDelayChange(systemGroupId, propertyValue);
                    break;
                case "MeldavelOrientation":
                    impactedSystemGroupArrayIds = HandleGroupOrientationChange(systemGroupId, propertyValue);
                    break;
                case "posX":
                    impactedSystemGroupArrayIds = HandlePositionXChange(systemGroupId, propertyValue, systemGroupArrayId);
                    break;
                case "posY":
                    impactedSystemGroupArrayIds = HandlePositionYChange(systemGroupId, propertyValue, systemGroupArrayId);
                    break;
                case "posZ":
                    impactedSystemGroupArrayIds = HandlePositionZChange(systemGroupId, propertyValue, systemGroupArrayId);
                    break;
                case "hAngle":
                    impactedSystemGroupArrayIds = HandleHAngleChange(systemGroupId, propertyValue, systemGroupArrayId);
                    break;
                case "vAngle":
                    impactedSystemGroupArrayIds = HandleVAngleChange(systemGroupId, systemGroupArrayId, propertyValue);
                    break;
                case "rAngle":
                    impactedSystemGroupArrayIds = HandleRAngleChange(systemGroupId, systemGroupArrayId, propertyValue);
                    break;
                case "gain":
                    impactedSystemGroupArrayIds = HandleGainChange(systemGroupArrayId, propertyValue);
                    break;
                case "delay":
                    impactedSystemGroupArrayIds = HandleDelayChange(systemGroupArrayId, propertyValue);
                    break;
                case "lockDelay":
                    impactedSystemGroupArrayIds = HandleLockDelayChange(systemGroupArrayId, propertyValue);
                    break;
                case "PositionOrientation":
                    impactedSystemGroupArrayIds = HandleSpeakerOrientationChange(systemGroupArrayId, propertyValue);
                    break;
                case "SpacingMethod":
                    impactedSystemGroupArrayIds = HandleSpacingMethodUpdate(systemGroupId, propertyValue);
                    break;
            }

            return impactedSystemGroupArrayIds;
        }

        /// <summary>
        /// Stores the new spacing method on the group DTO and flattens the group's rotation. The
        /// spacing service then recomputes every array position, after which the original rotation
        /// is restored. The result lists every array in the group.
        /// </summary>
        private List<string> HandleSpacingMethodUpdate(string systemGroupId, string propertyValue)
        {
            SystemGroupDTO systemGroup = _loudspeakersDataAccess.GetSystemGroup(systemGroupId);
            systemGroup.SpacingMethod = propertyValue;
            HandleOrientationPreProcessing(systemGroup, out int orientationAngle, out bool isOrientationUpdateRequired);
            _loudSpeakerSpacingPropertyService.UpdateLoudspeakerPositions(systemGroup);
            HandleOrientationPostProcessing(systemGroup, orientationAngle, isOrientationUpdateRequired);
            return systemGroup.LoudSpeakerDTO.Select(x => x.GeneratedLoudSpeakerId).ToList();
        }

        /// <summary>
        /// Any value other than the Manual description is stored as Auto. Arrays are laid out again
        /// only when the value is exactly the Auto description. Switching to Manual leaves
        /// positions as they are and just reports every array in the group.
        /// </summary>
        private List<string> HandleMethodTabSwitch(string systemGroupId, string propertyValue)
        {
            SystemGroupDTO systemGroup = _loudspeakersDataAccess.GetSystemGroup(systemGroupId);
            systemGroup.Method = propertyValue.Equals(EnumHelper.GetEnumDescription(SystemGroupConstants.Method.Manual)) ? EnumHelper.GetEnumDescription(SystemGroupConstants.Method.Manual) : EnumHelper.GetEnumDescription(SystemGroupConstants.Method.Auto);
            bool useTopPosition = _loudSpeakerRule.UseTopPosition(EnumHelper.GetValueFromDescription<Configuration>(systemGroup.Configuration));
            // This compares the raw value, not the stored one. A value that matches neither
            // description is saved as Auto but does not start the re-layout below.
            if (propertyValue.Equals(Utilities.EnumHelper.GetEnumDescription(SystemGroupConstants.Method.Auto)))
            {
                HandleOrientationPreProcessing(systemGroup, out int orientationAngle, out bool isOrientationUpdateRequired);
                List<string> impactedSystemGroupArrayIds;
                // The "Center to Center" method uses the index-based centre layout. Every other
                // spacing method goes through the spacing service's edge-to-edge layout.
                if (systemGroup.SpacingMethod.Equals("Center to Center"))
                {
                    impactedSystemGroupArrayIds = HandleManualToAutoSwitch(systemGroup, useTopPosition);
                }
                else
                {
                    impactedSystemGroupArrayIds = HandleManualToAutoSwitchWithEdgeToEdgeSpacing(systemGroup, useTopPosition);
                }
                HandleOrientationPostProcessing(systemGroup, orientationAngle, isOrientationUpdateRequired); 
                return impactedSystemGroupArrayIds;
            }

            return systemGroup.LoudSpeakerDTO.Select(x => x.GeneratedLoudSpeakerId).ToList();
        }


        /// <summary>
        /// Lays the group out along X with the spacing service, then gives every array the first
        /// array's Y and Z, and finally recomputes the group centre. Arrays are taken in reverse
        /// order, so "first" means the first element of that reversed list. The ids come back in
        /// the same order.
        /// </summary>
        public List<string> HandleManualToAutoSwitchWithEdgeToEdgeSpacing(SystemGroupDTO systemGroup, bool useTopPosition)
        {
            List<LoudSpeakerDTO> systemGroupArrays = _loudSpeakerPositionDataAccess.GetSystemGroupArraysInReverseOrder(systemGroup);
            LoudSpeakerDTO systemGroupArray = systemGroupArrays[0];
            // The Z value is read before the layout so that it reflects the position before the
            // switch. Top Z is used only when the configuration uses the top reference and the
            // show-Z-bottom setting is off.
            double posOfFirstArray = useTopPosition && !_appSettingsService.GetShowZBottomForArrays() ? systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ : systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ;
            // The bottom centre X is cleared before the spacing service runs, so the layout it
            // produces starts from a group centre of zero on that end.
            systemGroup.CenterPositions.BottomX = 0;
            _loudSpeakerSpacingPropertyService.UpdateLoudspeakerPositions(systemGroup);
            // Y is read after the layout from the same first array. Only the configuration's
            // top-or-bottom choice decides which end is used, and the Z display setting plays no
            // part here.
            double bottomPosition = useTopPosition ? systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY : systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY;
            HandlePositionYChangeAlongXAxis(bottomPosition, systemGroupArrays, useTopPosition, systemGroup.OrientationAngle);
            bool useBottomZPos = _appSettingsService.GetShowZBottomForArrays();
            UpdatePositionZIfInsideOut(posOfFirstArray, systemGroupArrays, useTopPosition, useBottomZPos);
            // The centre is rebuilt from the moved arrays, so it equals the mean of their new
            // coordinates.
            UpdateGroupPosition(systemGroup);
            return systemGroupArrays.Select(x => x.GeneratedLoudSpeakerId).ToList();
        }

        /// <summary>
        /// Symmetry is on only when the value equals the InsideOut description. Turning it off just
        /// stores false, with no repositioning and no impacted ids. Turning it on wraps the
        /// copy-and-reposition step in the rotation flatten and restore.
        /// </summary>
        private void HandleSymmetryStateChange(string systemGroupId, string propertyValue, List<string> impactedSystemGroupArrayIds)
        {
            bool symmetryState = propertyValue.Equals(Utilities.EnumHelper.GetEnumDescription(SystemGroupConstants.SystemGroupSymmetryState.InsideOut)) ? true : false;
            SystemGroupDTO systemGroup = _loudspeakersDataAccess.GetSystemGroup(systemGroupId);
            systemGroup.SymmetryState = symmetryState;
            if (symmetryState == true)
            {
                HandleOrientationPreProcessing(systemGroup, out int orientationAngle, out bool isOrientationUpdateRequired);
                HandleSymmetryOffToInsideOut(systemGroupId, impactedSystemGroupArrayIds);
                HandleOrientationPostProcessing(systemGroup, orientationAngle, isOrientationUpdateRequired);
            }
        }

        /// <summary>
        /// Stores the new axis alignment, then asks the data access to swap top and bottom X/Y for
        /// each ordered array and to recompute its horizontal angle for the new alignment. Each
        /// array is pushed into the load-arrays data, and the centre is then recomputed from the
        /// moved arrays.
        /// </summary>
        private void HandleAxisAlignmentChange(string systemGroupId, string propertyValue, List<string> impactedSystemGroupArrayIds)
        {
            SystemGroupDTO systemGroup = _loudspeakersDataAccess.GetSystemGroup(systemGroupId);
            string configuration = systemGroup.Configuration;
            bool useTopPosition = _loudSpeakerRule.UseTopPosition(EnumHelper.GetValueFromDescription<Configuration>(configuration));
            systemGroup.AxisAlignment = propertyValue;
            List<LoudSpeakerDTO> systemGroupArrays = _loudSpeakerPositionDataAccess.GetSystemGroupArraysInOrder(systemGroupId);
            int index = 0;
            foreach (LoudSpeakerDTO systemGroupArray in systemGroupArrays)
            {
                _loudSpeakerPositionDataAccess.SwapTopBottomXYPosition(systemGroupArray, index);
                _loudSpeakerPositionDataAccess.UpdateHAngleOnAxisAlignmentChange(propertyValue, systemGroupArray);
                UpdateLoadArraysPosition(systemGroupArray, useTopPosition);
            }
            UpdateGroupPosition(systemGroupId);
            impactedSystemGroupArrayIds.AddRange(systemGroupArrays.Select(x => x.GeneratedLoudSpeakerId).ToList());
        }

        /// <summary>
        /// Pass-through to the data access, which repositions one array for the given group
        /// orientation angle.
        /// </summary>
        public void UpdateXYZPositionOnZeroGroupRotation(int orientationAngle, LoudSpeakerDTO systemGroupArray)
        {
            _loudSpeakerPositionDataAccess.UpdateXYZPositionOnZeroGroupRotation(orientationAngle, systemGroupArray);
        }

        /// <summary>
        /// Public form used by the rotation flatten and restore steps; the list of impacted ids is
        /// discarded.
        /// </summary>
        public void HandleOrientationAngleChange(string systemGroupId, string angle)
        {
            HandleOrientationAngleChange(systemGroupId, angle, new List<string>());
        }

        /// <summary>
        /// Rotates every array of the group from the stored orientation angle to the new one. The
        /// group's top centre is passed along with both angles. The stored angle is written only
        /// after the loop, so every per-array call still sees the old angle. Writing it earlier
        /// would make the data access rotate from the new angle to itself.
        /// </summary>
        private void HandleOrientationAngleChange(string systemGroupId, string propertyValue, List<string> impactedSystemGroupArrayIds)
        {
            // Convert.ToInt16 parses a whole number with the current culture. A fractional string
            // such as "12.5", or a value outside the Int16 range, throws instead of being rounded.
            int orientationAngle = Convert.ToInt16(propertyValue);
            SystemGroupDTO systemGroup = _loudspeakersDataAccess.GetSystemGroup(systemGroupId);
            string configuration = systemGroup.Configuration;
            bool useTopPosition = _loudSpeakerRule.UseTopPosition(EnumHelper.GetValueFromDescription<Configuration>(configuration));
            List<LoudSpeakerDTO> systemGroupArrays = _loudSpeakerPositionDataAccess.GetSystemGroupArraysInOrder(systemGroupId);
            foreach (LoudSpeakerDTO systemGroupArray in systemGroupArrays)
            {
                // The top centre is the pivot here whatever reference the configuration uses. Only
                // the load-arrays update below follows useTopPosition.
                _loudSpeakerPositionDataAccess.UpdateXYPositionOnOrientationAngleChange(systemGroup.OrientationAngle, systemGroupArray, orientationAngle, useTopPosition, systemGroup.CenterPositions.TopX, systemGroup.CenterPositions.TopY);
                UpdateLoadArraysPosition(systemGroupArray, useTopPosition);
            }
            systemGroup.OrientationAngle = orientationAngle;
            // The centre is recomputed from the rotated arrays, so it stays the mean of their
            // coordinates.
            UpdateGroupPosition(systemGroupId);
            impactedSystemGroupArrayIds.AddRange(systemGroupArrays.Select(x => x.GeneratedLoudSpeakerId).ToList());
        }

        /// <summary>
        /// Moves the whole group so that its reference centre X equals the given value. Auto-mode
        /// array moves pass false for conversion, because the value they pass is a centre already
        /// computed in metres and must not be converted twice.
        /// </summary>
        private void HandleGroupPostionXChange(string systemGroupId, string propertyValue, List<string> impactedSystemGroupArrayIds, bool isConversionRequired = true)
        {
            SystemGroupDTO systemGroup = _loudspeakersDataAccess.GetSystemGroup(systemGroupId);
            string configuration = systemGroup.Configuration;
            bool useTopPosition = _loudSpeakerRule.UseTopPosition(EnumHelper.GetValueFromDescription<Configuration>(configuration));
            double newPosition = isConversionRequired && _appSettingsService.UnitConversionRequired() ? Convert.ToDouble(propertyValue).ConvertFeetToMeters() : Convert.ToDouble(propertyValue);
            PlaceSystemGroupAtGroupPosX(systemGroup, useTopPosition, newPosition);
            impactedSystemGroupArrayIds.AddRange(systemGroup.LoudSpeakerDTO.Select(x => x.GeneratedLoudSpeakerId).ToList());
        }

        /// <summary>
        /// Moves the group centre first, then adds the same X offset to both ends of every array,
        /// so the arrays keep their layout relative to each other. For example, a reference centre
        /// X of 2 moved to 5 gives an offset of 3, and an array with top X 1 ends at 4.
        /// </summary>
        private void PlaceSystemGroupAtGroupPosX(SystemGroupDTO systemGroup, bool useTopPosition, double newPosition)
        {
            double offset = UpdateGroupCenterX(systemGroup, newPosition, useTopPosition);
            foreach (LoudSpeakerDTO arrayData in systemGroup.LoudSpeakerDTO)
            {
                arrayData.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX += offset;
                arrayData.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX += offset;
                UpdateLoadArraysPosition(arrayData, useTopPosition);
            }
        }

        /// <summary>
        /// Sets the reference centre (top or bottom) to the new X and shifts the other centre by
        /// the same amount. The value returned, despite its variable name, is that shift. For
        /// example, with TopX 2, BottomX 2.5, a new value of 5 and the top reference, the shift is
        /// 3, TopX becomes 5 and BottomX becomes 5.5.
        /// </summary>
        private double UpdateGroupCenterX(SystemGroupDTO systemGroup, double newPosition, bool useTopPosition)
        {
            double oldPosition;
            if (useTopPosition)
            {
                oldPosition = newPosition - systemGroup.CenterPositions.TopX;
                systemGroup.CenterPositions.TopX = newPosition;
                systemGroup.CenterPositions.BottomX += oldPosition;
            }
            else
            {
                oldPosition = newPosition - systemGroup.CenterPositions.BottomX;
                systemGroup.CenterPositions.BottomX = newPosition;
                systemGroup.CenterPositions.TopX += oldPosition;
            }

            return oldPosition;
        }

        /// <summary>
        /// Y counterpart of the group X move, with the same conversion flag and the same reason for
        /// auto-mode callers to pass false.
        /// </summary>
        private void HandleGroupPostionYChange(string systemGroupId, string propertyValue, List<string> impactedSystemGroupArrayIds, bool isConversionRequired = true)
        {
            SystemGroupDTO systemGroup = _loudspeakersDataAccess.GetSystemGroup(systemGroupId);
            string configuration = systemGroup.Configuration;
            bool useTopPosition = _loudSpeakerRule.UseTopPosition(EnumHelper.GetValueFromDescription<Configuration>(configuration));
            double newPosition = isConversionRequired && _appSettingsService.UnitConversionRequired() ? Convert.ToDouble(propertyValue).ConvertFeetToMeters() : Convert.ToDouble(propertyValue);
            PlaceSystemGroupAtGroupPosY(systemGroup, useTopPosition, newPosition);
            impactedSystemGroupArrayIds.AddRange(systemGroup.LoudSpeakerDTO.Select(x => x.GeneratedLoudSpeakerId).ToList());
        }

        /// <summary>
        /// Restores the angle captured by HandleOrientationPreProcessing. It must be given the
        /// values that call produced, and it does nothing when the group was already at 0.
        /// </summary>
        public void HandleOrientationPostProcessing(SystemGroupDTO systemGroup, int orientationAngle, bool isOrientationUpdateRequired)
        {
            if (isOrientationUpdateRequired)
            {
                HandleOrientationAngleChange(systemGroup.SystemGroupId, Convert.ToString(orientationAngle));
            }
        }

        /// <summary>
        /// Records the group's orientation angle and, if it is not 0, rotates the group to 0 so
        /// that the layout steps that follow, which set X or Y directly, work on an unrotated
        /// group. For example, at 30 degrees the group is rotated to 0 and the flag is set; the
        /// matching post-processing call then rotates it back to 30. At 0 nothing happens, and the
        /// flag stays false.
        /// </summary>
        public void HandleOrientationPreProcessing(SystemGroupDTO systemGroup, out int orientationAngle, out bool isOrientationUpdateRequired)
        {
            orientationAngle = systemGroup.OrientationAngle;
            isOrientationUpdateRequired = orientationAngle != 0;
            if (isOrientationUpdateRequired)
            {
                HandleOrientationAngleChange(systemGroup.SystemGroupId, Convert.ToString(0));
            }
        }

        /// <summary>
        /// Same as the X placement: the centre Y moves first, then each array's top and bottom Y
        /// get the same offset before being pushed into the load-arrays data.
        /// </summary>
        private void PlaceSystemGroupAtGroupPosY(SystemGroupDTO systemGroup, bool useTopPosition, double newPosition)
        {
            double offset = UpdateGroupCenterY(systemGroup, newPosition, useTopPosition);
            foreach (LoudSpeakerDTO loudSpeakerDTO in systemGroup.LoudSpeakerDTO)
            {
                loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY += offset;
                loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY += offset;
                UpdateLoadArraysPosition(loudSpeakerDTO, useTopPosition);
            }
        }

        /// <summary>
        /// Y version of UpdateGroupCenterX: the reference centre takes the new value, the other
        /// centre follows by the same shift, and the shift is returned.
        /// </summary>
        private double UpdateGroupCenterY(SystemGroupDTO systemGroup, double newPosition, bool useTopPosition)
        {
            double oldPosition;
            if (useTopPosition)
            {
                oldPosition = newPosition - systemGroup.CenterPositions.TopY;
                systemGroup.CenterPositions.TopY = newPosition;
                systemGroup.CenterPositions.BottomY += oldPosition;
            }
            else
            {
                oldPosition = newPosition - systemGroup.CenterPositions.BottomY;
                systemGroup.CenterPositions.BottomY = newPosition;
                systemGroup.CenterPositions.TopY += oldPosition;
            }

            return oldPosition;
        }

        /// <summary>
        /// Moves every array of the group by the same Z offset. Unlike X and Y, the value is always
        /// converted when the settings ask for it, because there is no bypass flag. The arrays are
        /// still pushed into the load-arrays data by the configuration's top-or-bottom choice, not
        /// by the Z reference chosen here.
        /// </summary>
        private void HandleGroupPostionZChange(string systemGroupId, string propertyValue, List<string> impactedSystemGroupArrayIds, bool isPasteGroupPositionsCall = false)
        {
            SystemGroupDTO systemGroup = _loudspeakersDataAccess.GetSystemGroup(systemGroupId);
            double newPosition = _appSettingsService.UnitConversionRequired() ? Convert.ToDouble(propertyValue).ConvertFeetToMeters() : Convert.ToDouble(propertyValue);
            List<LoudSpeakerDTO> systemGroupArrays = _loudSpeakerPositionDataAccess.GetSystemGroupArraysInOrder(systemGroupId);
            string configuration = systemGroup.Configuration;
            bool useTopPosition = _loudSpeakerRule.UseTopPosition(EnumHelper.GetValueFromDescription<Configuration>(configuration));
            // Paste calls ignore the show-Z-bottom setting. For them, the configuration alone
            // picks the Z reference.
            bool useBottomZPos = _appSettingsService.GetShowZBottomForArrays() && !isPasteGroupPositionsCall;
            // Top Z is the reference only when the configuration uses the top and bottom-Z display
            // is not in effect. Otherwise the bottom centre Z takes the new value.
            double offset = UpdateGroupCenterZ(systemGroup, newPosition, useTopPosition && !useBottomZPos);
            foreach (LoudSpeakerDTO loudSpeakerDTO in systemGroupArrays)
            {
                loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ += offset;
                loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ += offset;
                UpdateLoadArraysPosition(loudSpeakerDTO, useTopPosition);
            }
            impactedSystemGroupArrayIds.AddRange(systemGroupArrays.Select(x => x.GeneratedLoudSpeakerId).ToList());
        }

        /// <summary>
        /// Z version of the centre update: the reference centre Z is set, the other follows by the
        /// same shift, and the shift is returned for the caller to apply to the arrays.
        /// </summary>
        private double UpdateGroupCenterZ(SystemGroupDTO systemGroup, double newPosition, bool useTopPosition)
        {
            double oldPosition;
            if (useTopPosition)
            {
                oldPosition = newPosition - systemGroup.CenterPositions.TopZ;
                systemGroup.CenterPositions.TopZ = newPosition;
                systemGroup.CenterPositions.BottomZ += oldPosition;
            }
            else
            {
                oldPosition = newPosition - systemGroup.CenterPositions.BottomZ;
                systemGroup.CenterPositions.BottomZ = newPosition;
                systemGroup.CenterPositions.TopZ += oldPosition;
            }

            return oldPosition;
        }

        /// <summary>
        /// The group's array list is replaced with the reverse-ordered list before the spacing
        /// update. The index-based spacing routines walk the arrays by position, so this order
        /// decides which end counts as left.
        /// </summary>
        private void HandleSystemGroupSpacingChange(string systemGroupId, string propertyValue, List<string> impactedSystemGroupArrayIds)
        {
            SystemGroupDTO systemGroup = _loudspeakersDataAccess.GetSystemGroup(systemGroupId);
            systemGroup.LoudSpeakerDTO = _loudSpeakerPositionDataAccess.GetSystemGroupArraysInReverseOrder(systemGroup);
            double newSpacing = _appSettingsService.UnitConversionRequired() ? Convert.ToDouble(propertyValue).ConvertFeetToMeters() : Convert.ToDouble(propertyValue);
            HandleSystemGroupSpacingUpdate(systemGroup, newSpacing);
            impactedSystemGroupArrayIds.AddRange(systemGroup.LoudSpeakerDTO.Select(x => x.GeneratedLoudSpeakerId).ToList());
        }

        /// <summary>
        /// Applies a new spacing inside a rotation flatten/restore pair. The old spacing is read
        /// before it is overwritten, because the centre-to-centre routines move arrays by the
        /// difference between new and old spacing. Every array is pushed into the load-arrays data
        /// before the rotation is restored.
        /// </summary>
        private void HandleSystemGroupSpacingUpdate(SystemGroupDTO systemGroup, double newSpacing)
        {
            HandleOrientationPreProcessing(systemGroup, out int orientationAngle, out bool isOrientationUpdateRequired);
            string configuration = systemGroup.Configuration;
            bool useTopPosition = _loudSpeakerRule.UseTopPosition(EnumHelper.GetValueFromDescription<Configuration>(configuration));
            double oldSpacing = systemGroup.LoudSpeakerSpacing;
            systemGroup.LoudSpeakerSpacing = newSpacing;
            HandleSpacingUpdateOnSymmetryOn(oldSpacing, systemGroup);
            foreach (LoudSpeakerDTO loudSpeakerDTO in systemGroup.LoudSpeakerDTO)
            {
                UpdateLoadArraysPosition(loudSpeakerDTO, useTopPosition);
            }
            HandleOrientationPostProcessing(systemGroup, orientationAngle, isOrientationUpdateRequired);
        }

        /// <summary>
        /// Turns a requested overall length into a spacing: the array widths are subtracted from
        /// the length and the rest is divided by the number of gaps, which is the count minus one.
        /// For example, a length of 10 m over three arrays whose widths sum to 1.5 gives (10 − 1.5)
        /// / 2 = 4.25. The resulting spacing is then applied through the normal spacing update.
        /// </summary>
        private void HandleSystemGroupLengthChange(string systemGroupId, string propertyValue, List<string> impactedSystemGroupArrayIds)
        {
            double newLength = _appSettingsService.UnitConversionRequired() ? Convert.ToDouble(propertyValue).ConvertFeetToMeters() : Convert.ToDouble(propertyValue);
            SystemGroupDTO systemGroup = _loudspeakersDataAccess.GetSystemGroup(systemGroupId);
            systemGroup.LoudSpeakerDTO = _loudSpeakerPositionDataAccess.GetSystemGroupArraysInReverseOrder(systemGroup);
            double newSpacing = 0.0;
            if (systemGroup.SpacingMethod == "Center to Center")
            {
                // For centre-to-centre spacing, the width to subtract comes from the mechanics
                // service as one figure for the whole list.
                float arrayWidth = _mechanicsService.GetWidthForLengthProperty(systemGroup.LoudSpeakerDTO);
                newSpacing = (newLength - arrayWidth) / (systemGroup.LoudSpeakerDTO.Count - 1);
            }
            else
            {
                double totalWidth = 0.0;
                foreach (LoudSpeakerDTO loudSpeakerDTO in systemGroup.LoudSpeakerDTO)
                {
                    // For any other spacing method, each array's own width is added up from its
                    // id.
                    totalWidth += ArrayInfoCalc.GetWidthOfArray(loudSpeakerDTO.GeneratedLoudSpeakerId);
                }
                newSpacing = (newLength - totalWidth) / (systemGroup.LoudSpeakerDTO.Count - 1);
            }
            HandleSystemGroupSpacingUpdate(systemGroup, newSpacing);
            impactedSystemGroupArrayIds.AddRange(systemGroup.LoudSpeakerDTO.Select(x => x.GeneratedLoudSpeakerId).ToList());
        }

        /// <summary>
        /// In Auto mode, moving one array moves the whole group so that the edited array lands on
        /// the new X. In Manual mode, only the array and its symmetric partner move, and the group
        /// centre is then recomputed from all arrays.
        /// </summary>
        private List<string> HandlePositionXChange(string systemGroupId, string propertyValue, string systemGroupArrayId)
        {
            double newPositionX = _appSettingsService.UnitConversionRequired() ? Convert.ToDouble(propertyValue).ConvertFeetToMeters() : Convert.ToDouble(propertyValue);
            SystemGroupDTO systemGroup = _loudspeakersDataAccess.GetSystemGroup(systemGroupId);
            bool useTopPosition = _loudSpeakerRule.UseTopPosition(EnumHelper.GetValueFromDescription<Configuration>(systemGroup.Configuration));
            if (systemGroup.Method == EnumHelper.GetEnumDescription(SystemGroupConstants.Method.Auto))
            {
                return UpdateXPositionWhenInAuto(systemGroup, systemGroupArrayId, newPositionX);
            }
            else
            {
                var updatedArrayIds = HandlePositionXChangeAlongXAxis(systemGroup, systemGroupArrayId, newPositionX, useTopPosition, systemGroup.OrientationAngle);
                UpdateGroupPosition(systemGroupId);
                return updatedArrayIds;
            }
        }

        /// <summary>
        /// Y counterpart of HandlePositionXChange: Auto moves the whole group, while Manual moves
        /// the array (and partner) and then recomputes the centre.
        /// </summary>
        private List<string> HandlePositionYChange(string systemGroupId, string propertyValue, string systemGroupArrayId)
        {
            SystemGroupDTO systemGroup = _loudspeakersDataAccess.GetSystemGroup(systemGroupId);
            double newPositionY = _appSettingsService.UnitConversionRequired() ? Convert.ToDouble(propertyValue).ConvertFeetToMeters() : Convert.ToDouble(propertyValue);
            bool useTopPosition = _loudSpeakerRule.UseTopPosition(EnumHelper.GetValueFromDescription<Configuration>(systemGroup.Configuration));
            if (systemGroup.Method == EnumHelper.GetEnumDescription(SystemGroupConstants.Method.Auto))
            {
                return UpdateYPositionWhenInAuto(systemGroup, systemGroupArrayId, newPositionY);
            }
            else
            {
                var updatedArrayIds = HandlePositionYChangeAlongYAxis(systemGroup, systemGroupArrayId, newPositionY, useTopPosition);
                UpdateGroupPosition(systemGroupId);
                return updatedArrayIds;
            }
        }

        /// <summary>
        /// Works out the group centre Y that puts the edited array at the requested Y: the array's
        /// current Y is subtracted from the new value and the difference is added to the current
        /// centre. For example, an array top Y of 3, a centre top Y of 1 and a new value of 4 give
        /// a centre of 2, moving the group by +1. First throws if the array id is not in the group.
        /// </summary>
        private List<string> UpdateYPositionWhenInAuto(SystemGroupDTO systemGroup, string systemGroupArrayId, double newPosYValue)
        {
            List<string> impactedArrayIds = new List<string>();
            var systemGroupArray = systemGroup.LoudSpeakerDTO.First(x => x.GeneratedLoudSpeakerId.Equals(systemGroupArrayId));
            double offset = _loudSpeakerRule.UseTopPosition(EnumHelper.GetValueFromDescription<Configuration>(systemGroup.Configuration)) ?
                    (newPosYValue - systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY + systemGroup.CenterPositions.TopY) :
                    (newPosYValue - systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY + systemGroup.CenterPositions.BottomY);
            // Conversion is switched off because the value passed is a centre already in metres.
            // It goes through a string because the group handler parses its input.
            HandleGroupPostionYChange(systemGroup.SystemGroupId, Convert.ToString(offset), impactedArrayIds, false);
            return impactedArrayIds;
        }

        /// <summary>
        /// X version of the auto-mode move: the required group centre X is derived from the edited
        /// array's current X and passed on unconverted.
        /// </summary>
        private List<string> UpdateXPositionWhenInAuto(SystemGroupDTO systemGroup, string systemGroupArrayId, double newPosXValue)
        {
            List<string> impactedArrayIds = new List<string>();
            var systemGroupArray = systemGroup.LoudSpeakerDTO.First(x => x.GeneratedLoudSpeakerId == systemGroupArrayId);
            double offset = _loudSpeakerRule.UseTopPosition(EnumHelper.GetValueFromDescription<Configuration>(systemGroup.Configuration)) ?
                    (newPosXValue - systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX + systemGroup.CenterPositions.TopX) :
                    (newPosXValue - systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX + systemGroup.CenterPositions.BottomX);
            HandleGroupPostionXChange(systemGroup.SystemGroupId, Convert.ToString(offset), impactedArrayIds, false);
            return impactedArrayIds;
        }

        /// <summary>
        /// Sets Z for one or more arrays. A Manual group that is not inside-out changes only the
        /// named array. An Auto group changes every array in the group. A Manual inside-out group
        /// changes the array and its linked partners. In every case, each array gets the same
        /// absolute Z value.
        /// </summary>
        private List<string> HandlePositionZChange(string systemGroupId, string propertyValue, string systemGroupArrayId, bool isPasteArrayPositionsCall = false)
        {
            SystemGroupDTO systemGroup = _loudspeakersDataAccess.GetSystemGroup(systemGroupId);
            double newPosZValue = _appSettingsService.UnitConversionRequired() ? Convert.ToDouble(propertyValue).ConvertFeetToMeters() : Convert.ToDouble(propertyValue);
            string configuration = Utilities.EnumHelper.GetEnumDescription(EnumHelper.GetValueFromDescription<Configuration>(systemGroup.Configuration));
            bool useTopPosition = _loudSpeakerRule.UseTopPosition(EnumHelper.GetValueFromDescription<Configuration>(configuration));
            bool useBottomZPos = _appSettingsService.GetShowZBottomForArrays() && !isPasteArrayPositionsCall;
            // The single-array path is taken only for a Manual group with no inside-out symmetry.
            // Any other combination falls through to the multi-array path below.
            if (!_loudSpeakerRule.IsInsideOut(systemGroupId) && systemGroup.Method == EnumHelper.GetEnumDescription(SystemGroupConstants.Method.Manual))
            {
                var systemGroupArray = systemGroup.LoudSpeakerDTO.FirstOrDefault(x => x.GeneratedLoudSpeakerId.Equals(systemGroupArrayId));
                UpdatePositionZ(newPosZValue, systemGroupArray, useTopPosition, useBottomZPos);
                return new List<string> { systemGroupArrayId };
            }
            // In Auto mode, all arrays of the group move together. Otherwise, only the
            // symmetry-linked ids returned by the rule service move.
            var systemGroupArrayIds = systemGroup.Method == EnumHelper.GetEnumDescription(SystemGroupConstants.Method.Auto) ? _loudspeakersDataAccess.GetLoudspeakerIdsInSystemGroup(systemGroupId) : _loudSpeakerRule.GetLinkedArrayIdsBasedOnSymmetry(systemGroupArrayId);
            List<LoudSpeakerDTO> systemGroupArrays = GetSystemGroupArrays(systemGroupArrayIds);
            UpdatePositionZIfInsideOut(newPosZValue, systemGroupArrays, useTopPosition, useBottomZPos);
            return systemGroupArrays.Select(x => x.GeneratedLoudSpeakerId).ToList();
        }

        /// <summary>
        /// Writes the horizontal angle to the edited array and the negated angle to each linked
        /// partner. For example, 15 on the edited array gives −15 on its mirror, so the pair stays
        /// symmetric.
        /// </summary>
        private List<string> HandleHAngleChange(string systemGroupId, string propertyValue, string systemGroupArrayId)
        {
            double hAngle = Convert.ToDouble(propertyValue);
            List<string> systemGroupArrayIds = _loudSpeakerRule.GetLinkedArrayIdsBasedOnSymmetry(systemGroupArrayId);
            foreach (var arrayId in systemGroupArrayIds)
            {
                double hAngleInCurrentFormat = (arrayId == systemGroupArrayId) ? hAngle : -hAngle;
                _loudSpeakerPositionDataAccess.UpdateSpeakerHAngle(arrayId, hAngleInCurrentFormat);
            }

            return systemGroupArrayIds;
        }

        /// <summary>
        /// The vertical angle is applied to every array in the group through the mechanics service,
        /// whichever array was edited.
        /// </summary>
        public List<string> HandleVAngleChange(string systemGroupId, string systemGroupArrayId, string propertyValue)
        {
            double vAngle = Convert.ToDouble(propertyValue);
            List<string> systemGroupArrayIds = _loudspeakersDataAccess.GetLoudspeakerIdsInSystemGroup(systemGroupId);
            _mechanicsService.UpdateSpeakerVAngle(systemGroupId, vAngle, systemGroupArrayIds);

            return systemGroupArrayIds;
        }

        /// <summary>
        /// Changing the roll angle can change an array's unique mechanical id. The group's existing
        /// mechanical ids and the edited array's current id are read before anything is written.
        /// The new roll and id are then written to the array and its linked partners. If another
        /// array already uses the new id, that unit gets the roll and both ids get a fresh
        /// first-array link. If not, the mechanical inputs are cloned under the new id. Finally,
        /// the old id's data is removed once no array in the group uses it.
        /// </summary>
        public List<string> HandleRAngleChange(string systemGroupId, string systemGroupArrayId, string propertyValue)
        {
            List<string> mechanicalIdsOfSystemGroup = _mechanicsService.GetUniqueMechanicalIdsOfSystemGroup(systemGroupId);
            LoudSpeakerDTO loudspeaker = _loudspeakersDataAccess.GetLoudspeaker(systemGroupArrayId);
            string currentUniqueMechanicalId = loudspeaker?.UniqueMechanicalId;
            bool isMeldavel = _mechanicsService.IsMeldavel(systemGroupArrayId);
            double rollAngle = Convert.ToDouble(propertyValue);
            // The new id is derived from the group, the roll, the array and whether the array is
            // Meldavel, so the same roll in the same group can map to an id that already exists.
            string newUniqueMechanicalId = PredictionSystemGroupBusinessLogic.GetUniqueMechanicalDataId(systemGroupId, rollAngle, systemGroupArrayId, isMeldavel);
            List<string> systemGroupArrayIds = _loudSpeakerRule.GetLinkedArrayIdsBasedOnSymmetry(systemGroupArrayId);
            foreach (var arrayId in systemGroupArrayIds)
            {
                _loudSpeakerPositionDataAccess.UpdateSpeakerRAngle(arrayId, rollAngle, newUniqueMechanicalId);
            }

            // This check uses the list read before the update, so it asks whether the id was
            // already in use before this edit.
            if (mechanicalIdsOfSystemGroup.Contains(newUniqueMechanicalId))
            {
                MechanicalUnitConfig munit = _mechanicsService.GetMechanicalUnitWithArrayFrame(newUniqueMechanicalId);
                _loudSpeakerPositionDataAccess.UpdateRAngleInMechanicalUnitsInputToME(rollAngle, munit);
                UpdateMechanicalArrayId(newUniqueMechanicalId);
                UpdateMechanicalArrayId(currentUniqueMechanicalId);
            }
            else
            {
                // No existing data is held under the new id, so everything held under the old id
                // is copied across, with the new roll written into the mechanical unit inputs.
                AddNewMechanicalInput(currentUniqueMechanicalId, newUniqueMechanicalId, rollAngle);
                UpdateMechanicalArrayId(currentUniqueMechanicalId);
            }
            // The old id is deleted only when the group no longer lists it, meaning no array still
            // refers to it after the update.
            DeleteRedundantMechanicalData(currentUniqueMechanicalId, systemGroupId);
            return systemGroupArrayIds;
        }

        /// <summary>
        /// Re-points a unique mechanical id at the first array that now uses it. When no array uses
        /// it any more, the lookup comes back empty and nothing is written.
        /// </summary>
        public void UpdateMechanicalArrayId(string uniqueMechanicalId)
        {
            string firstArrayId = _mechanicsService.GetFirstArrayIdFromUniqueMechId(uniqueMechanicalId);
            if (!string.IsNullOrEmpty(firstArrayId))
            {
                _loudSpeakerPositionDataAccess.UpdateMechanicalArrayId(uniqueMechanicalId, firstArrayId);
            }
        }

        /// <summary>
        /// Clones every category of mechanical-engine input held under the current id into the new
        /// id: acoustic and mechanical unit inputs (with the new roll), unit configs, frame
        /// options, array inputs linked to the new id's first array, relative units, circuit groups
        /// and the amplification section. Each category is read from the current id and then
        /// written under the new one.
        /// </summary>
        private void AddNewMechanicalInput(string currentUniqueMechanicalId, string newUniqueMechanicalId, double newRAngle)
        {
            MeInputModel meInputModel = _loudSpeakerGeneralDataAccess.GetMeInputs(currentUniqueMechanicalId);
            string newFirstArrayId = _mechanicsService.GetFirstArrayIdFromUniqueMechId(newUniqueMechanicalId);
            _loudSpeakerGeneralDataAccess.AddAcousticUnitsInputToME(meInputModel.AcousticUnitsInputs, newUniqueMechanicalId);
            _loudSpeakerPositionDataAccess.AddMechanicalUnitsInputToME(meInputModel.MechanicalUnitsInputs, newUniqueMechanicalId, newRAngle);
            _loudSpeakerGeneralDataAccess.AddMechanicalUnitConfig(meInputModel.MechanicalUnitConfigs, newUniqueMechanicalId);
            _loudSpeakerGeneralDataAccess.AddArrayFrameOptions(meInputModel.FrameOptions, newUniqueMechanicalId);
            _loudSpeakerGeneralDataAccess.AddArrayInputsMechanical(meInputModel.ArrayInputsMechanical, newFirstArrayId, newUniqueMechanicalId);
            _loudSpeakerPositionDataAccess.AddUnitsRelative(currentUniqueMechanicalId, newUniqueMechanicalId);
            List<UnitsRelativeMechanical> unitsRelativeMec = _loudSpeakerGeneralDataAccess.GetUnitsRelativeMechanical(currentUniqueMechanicalId);
            _loudSpeakerGeneralDataAccess.AddUnitsRelativeMechanical(unitsRelativeMec, newUniqueMechanicalId);
            List<AcousticUnitCircuitGroupModel> circuitGroupInfo = _loudSpeakerGeneralDataAccess.GetCircuitGroupInfo(currentUniqueMechanicalId);
            _loudSpeakerGeneralDataAccess.AddCircuitGroupInfo(circuitGroupInfo, newUniqueMechanicalId);
            List<PresetsAndCircuitGroup> presetAndCgIdentifier = _loudSpeakerGeneralDataAccess.GetPresetAndCg(currentUniqueMechanicalId);
            _loudSpeakerGeneralDataAccess.AddAmplificationSection(presetAndCgIdentifier, newUniqueMechanicalId);
        }

        /// <summary>
        /// Removes the data for a single mechanical id once the group, re-read at this point, no
        /// longer lists it.
        /// </summary>
        private void DeleteRedundantMechanicalData(string currentUniqueMechanicalId, string systemGroupId)
        {
            List<string> newUniqueMechanicalIds = _mechanicsService.GetUniqueMechanicalIdsOfSystemGroup(systemGroupId);
            if (!newUniqueMechanicalIds.Contains(currentUniqueMechanicalId))
            {
                DeleteRedundantMechanicalData(currentUniqueMechanicalId);
            }
        }

        /// <summary>
        /// Deletes the data of every id in the existing list that the group no longer uses. With
        /// the symmetry flag, a Where/Any filter is used; it keeps duplicates, so an id listed
        /// twice is processed twice. Otherwise, Except is used, which also drops duplicates from
        /// the existing list.
        /// </summary>
        public void DeleteRedundantMechanicalData(List<string> existingUniqueMechanicalIds, string systemGroupId, bool isSymmetryChange = false)
        {
            List<string> newUniqueMechanicalIds = _mechanicsService.GetUniqueMechanicalIdsOfSystemGroup(systemGroupId);
            IEnumerable<string> uniqueMechanicalIdsToBeDeleted = isSymmetryChange ? existingUniqueMechanicalIds.Where(item => !newUniqueMechanicalIds.Any(e => (item == e))) : existingUniqueMechanicalIds.Except(newUniqueMechanicalIds);
            if (uniqueMechanicalIdsToBeDeleted.Any())
            {
                //Delete unnecessary mechanics data if any
                foreach (string currentUniqueMechanicalId in uniqueMechanicalIdsToBeDeleted)
                {
                    DeleteRedundantMechanicalData(currentUniqueMechanicalId);
                }
            }
        }

        /// <summary>
        /// Deletion takes two calls to the mechanics service: the mechanical data itself, then the
        /// frame details for the same id.
        /// </summary>
        private void DeleteRedundantMechanicalData(string currentUniqueMechanicalId)
        {
            _mechanicsService.DeleteMechanicalData(currentUniqueMechanicalId);
            _mechanicsService.ClearFrameDetailsME(new List<string> { currentUniqueMechanicalId });
        }

        /// <summary>
        /// Unlike the horizontal angle, gain is copied unchanged to every symmetry-linked array.
        /// </summary>
        private List<string> HandleGainChange(string systemGroupArrayId, string propertyValue)
        {
            List<string> systemGroupArrayIds = _loudSpeakerRule.GetLinkedArrayIdsBasedOnSymmetry(systemGroupArrayId);
            UpdateGain(propertyValue, systemGroupArrayIds);
            return systemGroupArrayIds;
        }

        /// <summary>
        /// Group gain writes the same value to every array in the group, whether or not it is
        /// linked.
        /// </summary>
        private List<string> HandleGroupGainChange(string systemGroupId, string propertyValue)
        {
            List<string> systemGroupArrayIds = _loudspeakersDataAccess.GetLoudspeakerIdsInSystemGroup(systemGroupId);
            UpdateGain(propertyValue, systemGroupArrayIds);
            return systemGroupArrayIds;
        }

        /// <summary>
        /// Delay is copied unchanged to every symmetry-linked array, and it raises the delay event
        /// in UpdateDelay.
        /// </summary>
        public List<string> HandleDelayChange(string systemGroupArrayId, string propertyValue)
        {
            List<string> systemGroupArrayIds = _loudSpeakerRule.GetLinkedArrayIdsBasedOnSymmetry(systemGroupArrayId);
            UpdateDelay(propertyValue, systemGroupArrayIds);
            return systemGroupArrayIds;
        }

        /// <summary>
        /// Group delay writes one value to every array in the group and raises a single event for
        /// all of them.
        /// </summary>
        private List<string> HandleGroupDelayChange(string systemGroupId, string propertyValue)
        {
            List<string> systemGroupArrayIds = _loudspeakersDataAccess.GetLoudspeakerIdsInSystemGroup(systemGroupId);
            UpdateDelay(propertyValue, systemGroupArrayIds);
            return systemGroupArrayIds;
        }

        /// <summary>
        /// Sets the subwoofer orientation for every array in the group. Then, for each primary
        /// array with a linked partner, its subwoofer gain and orientation are copied onto the
        /// partner.
        /// </summary>
        private List<string> HandleGroupOrientationChange(string systemGroupId, string propertyValue)
        {
            // Any value other than the Column description is taken as Row.
            CommonSgfEnums.SubWooferOrientation newOrientation = propertyValue.Equals(Utilities.EnumHelper.GetEnumDescription(CommonSgfEnums.SubWooferOrientation.Column)) ? CommonSgfEnums.SubWooferOrientation.Column : CommonSgfEnums.SubWooferOrientation.Row;
            List<string> speakerIds = _loudspeakersDataAccess.GetLoudspeakerIdsInSystemGroup(systemGroupId);
            _loudSpeakerPositionDataAccess.UpdateSpeakerOrientation(speakerIds, newOrientation);
            var primaryArrayIds = _loudSpeakerRule.GetFirstHalfOfSystemGroupArrayIds(systemGroupId);
            foreach (string primaryArrayId in primaryArrayIds)
            {
                var linkedArrayId = _loudSpeakerRule.GetOnlyLinkedArrayId(primaryArrayId);
                if (!string.IsNullOrEmpty(linkedArrayId))
                {
                    UpdateSubwooferGainAndOrientation(primaryArrayId, linkedArrayId, newOrientation);
                }
            }
            return speakerIds;
        }

        /// <summary>
        /// Sets the orientation on the edited array and its partners. The first linked id that is
        /// not the edited array becomes the copy target, with the edited array as the source.
        /// </summary>
        private List<string> HandleSpeakerOrientationChange(string systemGroupArrayId, string propertyValue)
        {
            CommonSgfEnums.SubWooferOrientation newOrientation = propertyValue.Equals(Utilities.EnumHelper.GetEnumDescription(CommonSgfEnums.SubWooferOrientation.Column)) ? CommonSgfEnums.SubWooferOrientation.Column : CommonSgfEnums.SubWooferOrientation.Row;
            List<string> systemGroupArrayIds = _loudSpeakerRule.GetLinkedArrayIdsBasedOnSymmetry(systemGroupArrayId);
            _loudSpeakerPositionDataAccess.UpdateSpeakerOrientation(systemGroupArrayIds, newOrientation);
            var otherArrayId = systemGroupArrayIds.Except(new List<string> { systemGroupArrayId }).FirstOrDefault();
            if (!string.IsNullOrEmpty(otherArrayId))
            {
                UpdateSubwooferGainAndOrientation(systemGroupArrayId, otherArrayId, newOrientation);
            }
            return systemGroupArrayIds;
        }

        /// <summary>
        /// Both arrays are mapped to their unique mechanical ids. Column copies the source's
        /// subwoofer gain and orientation straight across, while Row uses the symmetric copy.
        /// </summary>
        private void UpdateSubwooferGainAndOrientation(string systemGroupArrayId, string linkedArrayId, CommonSgfEnums.SubWooferOrientation orientation)
        {
            string primaryArrayMechId = _mechanicsService.GetUniqueMechanicalId(systemGroupArrayId);
            string linkedArrayMechId = _mechanicsService.GetUniqueMechanicalId(linkedArrayId);
            if (orientation.Equals(CommonSgfEnums.SubWooferOrientation.Column))
            {
                CopyOrientationAndGainOfSubwoofers(primaryArrayMechId, linkedArrayMechId);
            }
            else
            {
                CopyOrientationAndGainOfSubwoofersSymmetrically(primaryArrayMechId, linkedArrayMechId);
            }
        }

        /// <summary>
        /// Row-orientation copy from source to target mechanical id; the work is done in the data
        /// access.
        /// </summary>
        private void CopyOrientationAndGainOfSubwoofersSymmetrically(string sourceUniqueMechId, string targetUniqueMechId)
        {
            _loudSpeakerPositionDataAccess.CopyOrientationAndGainOfSubwoofersSymmetrically(sourceUniqueMechId, targetUniqueMechId);
        }

        /// <summary>
        /// Column-orientation copy from source to target mechanical id; the work is done in the
        /// data access.
        /// </summary>
        private void CopyOrientationAndGainOfSubwoofers(string sourceUniqueMechId, string targetUniqueMechId)
        {
            _loudSpeakerPositionDataAccess.CopyOrientationAndGainOfSubwoofers(sourceUniqueMechId, targetUniqueMechId);
        }

        /// <summary>
        /// Stores the lock-delay flag on each linked array and then updates the local collection in
        /// one call. Convert.ToBoolean accepts "True" or "False" in any letter case and throws
        /// FormatException for anything else.
        /// </summary>
        public List<string> HandleLockDelayChange(string systemGroupArrayId, string propertyValue)
        {
            bool isLock = Convert.ToBoolean(propertyValue);
            List<string> systemGroupArrayIds = _loudSpeakerRule.GetLinkedArrayIdsBasedOnSymmetry(systemGroupArrayId);
            foreach (var arrayId in systemGroupArrayIds)
            {
                _loudSpeakerPositionDataAccess.UpdateSpeakerLockDelay(arrayId, isLock);
            }

            _newArrayLoaderService.UpdateLockDelayInLocalArrayDTOCollection(systemGroupArrayIds, isLock);

            return systemGroupArrayIds;
        }

        /// <summary>
        /// Repositions the arrays after a spacing change. The choice depends on whether the array
        /// count is even or odd and on the spacing method. For "Edge to Edge", the work goes to the
        /// spacing service. Any other method shifts arrays by the difference between the new and
        /// old spacing, measured from the middle outward.
        /// </summary>
        private void HandleSpacingUpdateOnSymmetryOn(double oldSpacing, SystemGroupDTO systemGroup)
        {
            int noOfArray = systemGroup.LoudSpeakerDTO.Count;
            double newSpacing = systemGroup.LoudSpeakerSpacing;
            double diffofSpacing = newSpacing - oldSpacing;
            if (noOfArray % 2 == 0)
            {
                if (systemGroup.SpacingMethod == "Edge to Edge")
                {
                    // To handle even arrays case with EdgeToEdge Spacing Method
                    _loudSpeakerSpacingPropertyService.HandleEvenArraysPositionUpdateOnSpacingMethodEdgeToEdge(systemGroup);
                }
                else
                {
                    HandleSpacingUpdateForEvenArrayCountXAxis(noOfArray, newSpacing, systemGroup.LoudSpeakerDTO, diffofSpacing);
                }
            }
            else
            {
                if (systemGroup.SpacingMethod == "Edge to Edge")
                {
                    // To handle odd arrays case with EdgeToEdge Spacing Method
                    _loudSpeakerSpacingPropertyService.HandleOddArraysPositionUpdateOnSpacingMethodEdgeToEdge(systemGroup);
                }
                else
                {
                    HandleSpacingUpdateForOddArrayCountXAxis(noOfArray, newSpacing, systemGroup.LoudSpeakerDTO, diffofSpacing);
                }
            }
        }

        /// <summary>
        /// For an even count, the two middle arrays (n/2 − 1 and n/2) each move outward by half the
        /// spacing difference, and the arrays further out are chained from their neighbours at the
        /// new spacing. For example, four arrays at −3, −1, 1 and 3 going from spacing 2 to 4 (a
        /// difference of 2) end at −6, −2, 2 and 6. The index variable only marks the first pass of
        /// each loop.
        /// </summary>
        private static void HandleSpacingUpdateForEvenArrayCountXAxis(int noOfArray, double newSpacing, List<LoudSpeakerDTO> systemGroupArrays, double diffofSpacing)
        {
            int index = 0;
            // This loop walks leftward from the inner left array down to index 0, so each array is
            // placed from the neighbour at i + 1, which was already moved.
            for (int i = (noOfArray / 2) - 1; i >= 0; i--)
            {
                if (index == 0)
                {
                    systemGroupArrays[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = systemGroupArrays[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX - (diffofSpacing / 2);
                    // Bottom X is copied from top X, so any horizontal offset between an array's
                    // ends is dropped here.
                    systemGroupArrays[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = systemGroupArrays[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX;
                    index++;
                }
                else
                {
                    systemGroupArrays[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = systemGroupArrays[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX - newSpacing;
                    systemGroupArrays[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = systemGroupArrays[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX;
                }
            }
            index = 0;
            // The right-hand loop starts at the inner right array and walks outward, building each
            // array from the neighbour at i − 1.
            for (int i = noOfArray / 2; i < noOfArray; i++)
            {
                if (index == 0)
                {
                    systemGroupArrays[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = systemGroupArrays[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX + (diffofSpacing / 2);
                    systemGroupArrays[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = systemGroupArrays[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX;
                    index++;
                }
                else
                {
                    systemGroupArrays[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = systemGroupArrays[i - 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX + newSpacing;
                    systemGroupArrays[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = systemGroupArrays[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX;
                }
            }
        }

        /// <summary>
        /// For an odd count, the centre array at index n/2 stays put, its direct neighbours move
        /// outward by the full difference, and the outer arrays are chained at the new spacing. For
        /// example, five arrays at −4, −2, 0, 2 and 4 going from spacing 2 to 3 end at −6, −3, 0, 3
        /// and 6.
        /// </summary>
        private static void HandleSpacingUpdateForOddArrayCountXAxis(int noOfArray, double newSpacing, List<LoudSpeakerDTO> systemGroupArrays, double diffofSpacing)
        {
            int index = 0;
            for (int i = (noOfArray / 2) - 1; i >= 0; i--)
            {
                if (index == 0)
                {
                    systemGroupArrays[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = systemGroupArrays[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX - (diffofSpacing);
                    systemGroupArrays[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = systemGroupArrays[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX;
                    index++;
                }
                else
                {
                    systemGroupArrays[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = systemGroupArrays[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX - newSpacing;
                    systemGroupArrays[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = systemGroupArrays[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX;
                }
            }
            index = 0;
            // Starting at n/2 + 1 skips the centre array, so it keeps its X.
            for (int i = (noOfArray / 2) + 1; i < noOfArray; i++)
            {
                if (index == 0)
                {
                    systemGroupArrays[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = systemGroupArrays[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX + (diffofSpacing);
                    systemGroupArrays[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = systemGroupArrays[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX;
                    index++;
                }
                else
                {
                    systemGroupArrays[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = systemGroupArrays[i - 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX + newSpacing;
                    systemGroupArrays[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = systemGroupArrays[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX;
                }
            }
        }

        /// <summary>
        /// Manual X move. The group centre is computed before anything moves and is then used as
        /// the mirror pivot. With a linked pair, the value goes to the first id the rule service
        /// returns, and the second id is placed at that array's mirror image for the current
        /// orientation angle. Without a pair, only the named array moves.
        /// </summary>
        private List<string> HandlePositionXChangeAlongXAxis(SystemGroupDTO systemGroup, string systemGroupArrayId, double newPosXValue, bool useTopPosition, int orientationAngle)
        {
            ArrayCenterPositions centerPositions = _loudspeakersDataAccess.CalculateCentrePositions(systemGroup);
            List<string> systemGroupArrayIds = _loudSpeakerRule.GetLinkedArrayIdsBasedOnSymmetry(systemGroupArrayId);
            // With a symmetric pair, the edited array is moved and its partner is placed at its
            // mirror image about the group centre.
            if (systemGroupArrayIds.Count == 2)
            {
                LoudSpeakerDTO firstArray = _loudspeakersDataAccess.GetLoudspeaker(systemGroupArrayIds[0]);
                LoudSpeakerDTO secondArray = _loudspeakersDataAccess.GetLoudspeaker(systemGroupArrayIds[1]);
                UpdatePositionX(newPosXValue, firstArray, useTopPosition);
                var xyValue = GetXYForTheSymmetricalArray(firstArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX, firstArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY, centerPositions.TopX, centerPositions.TopY, systemGroup.OrientationAngle);
                UpdatePositionX(xyValue.x, secondArray, useTopPosition);
                UpdatePositionY(xyValue.y, secondArray, useTopPosition);
            }
            else
            {
                LoudSpeakerDTO loudspeaker = _loudspeakersDataAccess.GetLoudspeaker(systemGroupArrayId);
                UpdatePositionX(newPosXValue, loudspeaker, useTopPosition);
            }

            return systemGroupArrayIds;
        }

        /// <summary>
        /// Reflects point (x, y) across a line through (cx, cy) at theta + 90 degrees. The offset
        /// from the centre is split into a part along that line, which is kept, and a part across
        /// it, which is negated. For example, with theta 0 and the centre at the origin, (2, 1)
        /// maps to about (−2, 1). Small floating-point residue can remain because cos 90° is not
        /// exactly zero.
        /// </summary>
        public static (double x, double y) GetXYForTheSymmetricalArray(double x, double y, double cx, double cy, double theta)
        {
            double newTheta = theta + 90;
            double tX = x - cx;
            double tY = y - cy;

            var rad = newTheta * Math.PI / 180; // radian angle
            double cosAngle = Math.Cos(rad);
            double sinAngle = Math.Sin(rad);

            // Dot product of the offset with the unit vector at theta + 90 degrees. This is the
            // component that lies along the mirror line.
            double projectionOnY = (tX * cosAngle) + (tY * sinAngle);

            // Removing the along-line component leaves the part across the line, which the next
            // step negates.
            double projectPointX = tX - (projectionOnY * cosAngle);
            double projectPointY = tY - (projectionOnY * sinAngle);

            // Subtracting the across-line part twice flips it to the other side of the line while
            // keeping the along-line part.
            double mirrorPointX = tX - 2 * (projectPointX);
            double mirrorPointY = tY - 2 * (projectPointY);

            double xF = mirrorPointX + cx;
            double yF = mirrorPointY + cy;

            return (x: xF, y: yF);
        }

        /// <summary>
        /// Gives every array the same X value, moving both ends of each array by the same amount.
        /// </summary>
        private void HandlePositionXChangeAlongYAxis(double newTopXValue, List<LoudSpeakerDTO> systemGroupArrays, bool useTopPosition)
        {
            foreach (LoudSpeakerDTO systemGroupArray in systemGroupArrays)
            {
                UpdatePositionX(newTopXValue, systemGroupArray, useTopPosition);
            }
        }

        /// <summary>
        /// Sets the reference end's X (top or bottom, per configuration) and moves the other end by
        /// the same offset, so the gap between the ends is kept. For example, top X 1 and bottom X
        /// 1.2 with a new top value of 3 gives an offset of 2 and a bottom X of 3.2. The array is
        /// then pushed into the load-arrays data.
        /// </summary>
        private void UpdatePositionX(double newPositionX, LoudSpeakerDTO systemGroupArray, bool useTopPosition)
        {
            double offset;
            if (useTopPosition)
            {
                offset = newPositionX - systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX;
                systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = newPositionX;
                systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX += offset;
            }
            else
            {
                offset = newPositionX - systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX;
                systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = newPositionX;
                systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX += offset;
            }
            UpdateLoadArraysPosition(systemGroupArray, useTopPosition);
        }

        /// <summary>
        /// Y counterpart of the manual X move. The mirror image is computed from the first array's
        /// top X and the requested Y, about the group's top centre at the current orientation
        /// angle.
        /// </summary>
        private List<string> HandlePositionYChangeAlongYAxis(SystemGroupDTO systemGroup, string systemGroupArrayId, double newPosYValue, bool useTopPosition)
        {
            ArrayCenterPositions centerPositions = _loudspeakersDataAccess.CalculateCentrePositions(systemGroup);
            List<string> systemGroupArrayIds = _loudSpeakerRule.GetLinkedArrayIdsBasedOnSymmetry(systemGroupArrayId);
            if (systemGroupArrayIds.Count == 2)
            {
                LoudSpeakerDTO firstArray = _loudspeakersDataAccess.GetLoudspeaker(systemGroupArrayIds[0]);
                LoudSpeakerDTO secondArray = _loudspeakersDataAccess.GetLoudspeaker(systemGroupArrayIds[1]);
                UpdatePositionY(newPosYValue, firstArray, useTopPosition);
                var xyValue = GetXYForTheSymmetricalArray(firstArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX, newPosYValue, centerPositions.TopX, centerPositions.TopY, systemGroup.OrientationAngle);
                UpdatePositionX(xyValue.x, secondArray, useTopPosition);
                UpdatePositionY(xyValue.y, secondArray, useTopPosition);
            }
            else
            {
                LoudSpeakerDTO loudspeaker = _loudspeakersDataAccess.GetLoudspeaker(systemGroupArrayId);
                UpdatePositionY(newPosYValue, loudspeaker, useTopPosition);
            }

            return systemGroupArrayIds;
        }

        /// <summary>
        /// Gives every array the same Y value; the orientation argument is accepted but not read.
        /// </summary>
        private void HandlePositionYChangeAlongXAxis(double newPosYValue, List<LoudSpeakerDTO> systemGroupArrays, bool useTopPosition, double orientationAngle)
        {
            foreach (LoudSpeakerDTO systemGroupArray in systemGroupArrays)
            {
                UpdatePositionY(newPosYValue, systemGroupArray, useTopPosition);
            }
        }

        /// <summary>
        /// Sets the reference end's Y and moves the other end by the same offset, then pushes the
        /// array into the load-arrays data.
        /// </summary>
        private void UpdatePositionY(double newPosYValue, LoudSpeakerDTO systemGroupArray, bool useTopPosition)
        {
            double offset;
            if (useTopPosition)
            {
                offset = newPosYValue - systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY;
                systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY = newPosYValue;
                systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY += offset;
            }
            else
            {
                offset = newPosYValue - systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY;
                systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY = newPosYValue;
                systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY += offset;

            }
            UpdateLoadArraysPosition(systemGroupArray, useTopPosition);
        }

        /// <summary>
        /// Applies one Z value to every array in the list, each through UpdatePositionZ.
        /// </summary>
        private void UpdatePositionZIfInsideOut(double newPosZValue, List<LoudSpeakerDTO> systemGroupArrays, bool useTopPosition, bool useBottomZ)
        {
            foreach (LoudSpeakerDTO systemGroupArray in systemGroupArrays)
            {
                UpdatePositionZ(newPosZValue, systemGroupArray, useTopPosition, useBottomZ);
            }
        }

        /// <summary>
        /// Top Z is the reference only when the configuration uses the top and bottom-Z display is
        /// off; otherwise bottom Z takes the value. The other end follows by the same offset. The
        /// load-arrays update still goes by the configuration alone.
        /// </summary>
        private void UpdatePositionZ(double newPosZValue, LoudSpeakerDTO systemGroupArray, bool useTopPosition, bool useBottomZ)
        {
            double offset;
            if (useTopPosition && !useBottomZ)
            {
                offset = newPosZValue - systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ;
                systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ = newPosZValue;
                systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ += offset;
            }
            else
            {
                offset = newPosZValue - systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ;
                systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ = newPosZValue;
                systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ += offset;
            }
            UpdateLoadArraysPosition(systemGroupArray, useTopPosition);
        }

        /// <summary>
        /// Reloads the group by id before recomputing its centre.
        /// </summary>
        public void UpdateGroupPosition(string systemGroupId)
        {
            SystemGroupDTO systemGroup = _loudspeakersDataAccess.GetSystemGroup(systemGroupId);
            UpdateGroupPosition(systemGroup);
        }

        /// <summary>
        /// Each of the six centre coordinates is the mean of that coordinate over the arrays. For
        /// example, top X values of −2, 0 and 5 give a centre top X of 1. With no arrays, the sum
        /// is 0 and the count is 0, so every centre becomes NaN.
        /// </summary>
        private void UpdateGroupPosition(SystemGroupDTO systemGroup)
        {
            int loudSpeakerCount = systemGroup.LoudSpeakerDTO.Count;
            systemGroup.CenterPositions.TopX = systemGroup.LoudSpeakerDTO.Sum(x => x.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX) / loudSpeakerCount;
            systemGroup.CenterPositions.TopY = systemGroup.LoudSpeakerDTO.Sum(x => x.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY) / loudSpeakerCount;
            systemGroup.CenterPositions.TopZ = systemGroup.LoudSpeakerDTO.Sum(x => x.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ) / loudSpeakerCount;
            systemGroup.CenterPositions.BottomX = systemGroup.LoudSpeakerDTO.Sum(x => x.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX) / loudSpeakerCount;
            systemGroup.CenterPositions.BottomY = systemGroup.LoudSpeakerDTO.Sum(x => x.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY) / loudSpeakerCount;
            systemGroup.CenterPositions.BottomZ = systemGroup.LoudSpeakerDTO.Sum(x => x.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ) / loudSpeakerCount;
        }

        /// <summary>
        /// Picks which end the data access reads when it refreshes the load-arrays data for one
        /// array.
        /// </summary>
        private void UpdateLoadArraysPosition(LoudSpeakerDTO systemGroupArray, bool useTopPosition)
        {
            if (useTopPosition)
            {
                _loudSpeakerPositionDataAccess.UpdateLoadArraysDataWithTopPosition(systemGroupArray);
            }
            else
            {
                _loudSpeakerPositionDataAccess.UpdateLoadArraysDataWithBottomPosition(systemGroupArray);
            }
        }

        /// <summary>
        /// Spreads arrays along Y, centred on zero. Arrays from the left-of-centre index down to 0
        /// get rising positive Y, and the rest get falling negative Y. For four arrays at spacing 2
        /// (start index 1, half-gap −1), the result is 3, 1, −1 and −3. For three arrays, it is 2,
        /// 0 and −2.
        /// </summary>
        private void HandleManualToAutoPosYChange(List<LoudSpeakerDTO> systemGroupArrays, bool hasEvenNumberOfArrays, int firstLeftSideArrayIndexFromCentre, double posOfFirstArray, double loudSpeakerSpacing, bool useTopPosition)
        {
            for (int i = firstLeftSideArrayIndexFromCentre; i >= 0; i--)
            {
                double newPosition;
                if (hasEvenNumberOfArrays)
                {
                    // For an even count, the half-gap (−spacing/2) is added, so the two inner
                    // arrays sit half a spacing either side of zero instead of one sitting on
                    // zero.
                    newPosition = (loudSpeakerSpacing * (firstLeftSideArrayIndexFromCentre - i + 1)) + posOfFirstArray;
                }
                else
                {
                    newPosition = loudSpeakerSpacing * (firstLeftSideArrayIndexFromCentre - i);
                }
                UpdatePositionY(newPosition, systemGroupArrays[i], useTopPosition);
            }

            for (int i = firstLeftSideArrayIndexFromCentre + 1; i < systemGroupArrays.Count; i++)
            {
                double newPosition;
                if (hasEvenNumberOfArrays)
                {
                    newPosition = -((loudSpeakerSpacing * (i - firstLeftSideArrayIndexFromCentre)) + posOfFirstArray);
                }
                else
                {
                    newPosition = -(loudSpeakerSpacing * (i - firstLeftSideArrayIndexFromCentre));
                }
                UpdatePositionY(newPosition, systemGroupArrays[i], useTopPosition);
            }
        }

        /// <summary>
        /// X version of the centred spread, with the signs reversed so that lower indices go
        /// negative. Four arrays at spacing 2 give −3, −1, 1 and 3, and three arrays give −2, 0 and
        /// 2.
        /// </summary>
        private void HandleManualToAutoPosXChange(List<LoudSpeakerDTO> systemGroupArrays, bool hasEvenNumberOfArrays, int firstLeftSideArrayIndexFromCentre, double posOfFirstArray, double loudSpeakerSpacing, bool useTopPosition)
        {
            for (int i = firstLeftSideArrayIndexFromCentre; i >= 0; i--)
            {
                double newPosition;
                if (hasEvenNumberOfArrays)
                {
                    newPosition = -((loudSpeakerSpacing * (firstLeftSideArrayIndexFromCentre - i + 1)) + posOfFirstArray);
                }
                else
                {
                    newPosition = -(loudSpeakerSpacing * (firstLeftSideArrayIndexFromCentre - i));
                }
                UpdatePositionX(newPosition, systemGroupArrays[i], useTopPosition);
            }

            for (int i = firstLeftSideArrayIndexFromCentre + 1; i < systemGroupArrays.Count; i++)
            {
                double newPosition;
                if (hasEvenNumberOfArrays)
                {
                    newPosition = (loudSpeakerSpacing * (i - firstLeftSideArrayIndexFromCentre)) + posOfFirstArray;
                }
                else
                {
                    newPosition = loudSpeakerSpacing * (i - firstLeftSideArrayIndexFromCentre);
                }
                UpdatePositionX(newPosition, systemGroupArrays[i], useTopPosition);
            }
        }

        /// <summary>
        /// Lays out the arrays, in reverse order, centred on zero along the group's axis alignment.
        /// In the symmetry case, each partner then takes the other two coordinates from its
        /// primary. Otherwise, every array takes the first array's cross-axis position and Z. The
        /// centre is recomputed at the end, and the ids come back in reverse order.
        /// </summary>
        public List<string> HandleManualToAutoSwitch(SystemGroupDTO systemGroup, bool useTopPosition, bool isSymmetryOnScenario = false)
        {
            List<LoudSpeakerDTO> systemGroupArrays = _loudSpeakerPositionDataAccess.GetSystemGroupArraysInReverseOrder(systemGroup);
            LoudSpeakerDTO systemGroupArray = systemGroupArrays[0];
            bool useBottomZPos = _appSettingsService.GetShowZBottomForArrays();
            // Z is captured before the layout so that every array can be given the first array's
            // original Z afterwards.
            double posZOfFirstArray = useTopPosition && !useBottomZPos ? systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ : systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ;
            // Works out the start index and half-gap used by the layout from the array count and
            // the group spacing.
            GetStartingPointData(systemGroupArrays, out bool hasEvenNumberOfArrays, out int firstLeftSideArrayIndexFromCentre, out double posOfFirstArray, systemGroup.LoudSpeakerSpacing);
            if (systemGroup.AxisAlignment.Equals(Utilities.EnumHelper.GetEnumDescription(SystemGroupConstants.SymmetryAxis.XAxis)))
            {
                HandleManualToAutoPosXChange(systemGroupArrays, hasEvenNumberOfArrays, firstLeftSideArrayIndexFromCentre, posOfFirstArray, systemGroup.LoudSpeakerSpacing, useTopPosition);
                if (isSymmetryOnScenario)
                {
                    UpdatePositionYAndZSymmetrically(systemGroup.SystemGroupId, systemGroupArrays, useTopPosition);
                }
                else
                {
                    // Despite its name, this holds the first array's top Y when the configuration
                    // uses the top reference.
                    double bottomPosition = useTopPosition ? systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY : systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY;
                    HandlePositionYChangeAlongXAxis(bottomPosition, systemGroupArrays, useTopPosition, systemGroup.OrientationAngle);
                    UpdatePositionZIfInsideOut(posZOfFirstArray, systemGroupArrays, useTopPosition, useBottomZPos);
                }
            }
            else
            {
                HandleManualToAutoPosYChange(systemGroupArrays, hasEvenNumberOfArrays, firstLeftSideArrayIndexFromCentre, posOfFirstArray, systemGroup.LoudSpeakerSpacing, useTopPosition);
                if (isSymmetryOnScenario)
                {
                    UpdatePositionXAndZSymmetrically(systemGroup.SystemGroupId, systemGroupArrays, useTopPosition);
                }
                else
                {
                    double bottomPosition = useTopPosition ? systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX : systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX;
                    HandlePositionXChangeAlongYAxis(bottomPosition, systemGroupArrays, useTopPosition);
                    UpdatePositionZIfInsideOut(posZOfFirstArray, systemGroupArrays, useTopPosition, useBottomZPos);
                }
            }
            UpdateGroupPosition(systemGroup);
            return systemGroupArrays.Select(x => x.GeneratedLoudSpeakerId).ToList();
        }

        /// <summary>
        /// Copies Y and Z (both ends) from each primary array to its linked partner, leaving X as
        /// the layout set it. First throws if either id is missing from the list passed in.
        /// </summary>
        private void UpdatePositionYAndZSymmetrically(string systemGroupId, List<LoudSpeakerDTO> systemGroupArrays, bool useTopPosition)
        {
            var primaryArrayIds = _loudSpeakerRule.GetFirstHalfOfSystemGroupArrayIds(systemGroupId);
            foreach (string arrayId in primaryArrayIds)
            {
                string linkedArrayId = _loudSpeakerRule.GetOnlyLinkedArrayId(arrayId);
                if (!string.IsNullOrEmpty(linkedArrayId))
                {
                    LoudSpeakerDTO arrayInfo = systemGroupArrays.First(x => x.GeneratedLoudSpeakerId.Equals(arrayId));
                    LoudSpeakerDTO symmetricalArray = systemGroupArrays.First(x => x.GeneratedLoudSpeakerId.Equals(linkedArrayId));
                    symmetricalArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY = arrayInfo.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY;
                    symmetricalArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY = arrayInfo.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY;
                    symmetricalArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ = arrayInfo.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ;
                    symmetricalArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ = arrayInfo.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ;
                    UpdateLoadArraysPosition(symmetricalArray, useTopPosition);
                }
            }
        }

        /// <summary>
        /// The caller has already placed the centre array. Lower indices are set one spacing less
        /// than their right neighbour, and higher indices one spacing more than their left
        /// neighbour, on both ends. Every array is pushed into the load-arrays data, including the
        /// centre one.
        /// </summary>
        private void UpdateArraysXUsingSpacingAndUpdateLoadArraysData(List<LoudSpeakerDTO> systemGroupArrays, bool useTopPosition, SystemGroupDTO systemGroup, int centerArrayIndex)
        {
            UpdateLoadArraysPosition(systemGroupArrays[centerArrayIndex], useTopPosition);
            for (int i = centerArrayIndex - 1; i >= 0; i--)
            {
                systemGroupArrays[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = systemGroupArrays[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX - systemGroup.LoudSpeakerSpacing;
                systemGroupArrays[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = systemGroupArrays[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX - systemGroup.LoudSpeakerSpacing;
                UpdateLoadArraysPosition(systemGroupArrays[i], useTopPosition);
            }
            for (int i = centerArrayIndex + 1; i < systemGroupArrays.Count; i++)
            {
                systemGroupArrays[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = systemGroupArrays[i - 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX + systemGroup.LoudSpeakerSpacing;
                systemGroupArrays[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = systemGroupArrays[i - 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX + systemGroup.LoudSpeakerSpacing;
                UpdateLoadArraysPosition(systemGroupArrays[i], useTopPosition);
            }
        }

        /// <summary>
        /// Y version of the spacing chain, with the opposite direction: lower indices go up by one
        /// spacing, and higher indices go down.
        /// </summary>
        private void UpdateArraysYUsingSpacingAndUpdateLoadArraysData(List<LoudSpeakerDTO> systemGroupArrays, bool useTopPosition, SystemGroupDTO systemGroup, int centerArrayIndex)
        {
            UpdateLoadArraysPosition(systemGroupArrays[centerArrayIndex], useTopPosition);
            for (int i = centerArrayIndex - 1; i >= 0; i--)
            {
                systemGroupArrays[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY = systemGroupArrays[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY + systemGroup.LoudSpeakerSpacing;
                systemGroupArrays[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY = systemGroupArrays[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY + systemGroup.LoudSpeakerSpacing;
                UpdateLoadArraysPosition(systemGroupArrays[i], useTopPosition);
            }
            for (int i = centerArrayIndex + 1; i < systemGroupArrays.Count; i++)
            {
                systemGroupArrays[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY = systemGroupArrays[i - 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY - systemGroup.LoudSpeakerSpacing;
                systemGroupArrays[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY = systemGroupArrays[i - 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY - systemGroup.LoudSpeakerSpacing;
                UpdateLoadArraysPosition(systemGroupArrays[i], useTopPosition);
            }
        }

        /// <summary>
        /// Copies X and Z (both ends) from each primary to its linked partner, leaving Y as the
        /// layout set it.
        /// </summary>
        private void UpdatePositionXAndZSymmetrically(string systemGroupId, List<LoudSpeakerDTO> systemGroupArrays, bool useTopPosition)
        {
            var primaryArrayIds = _loudSpeakerRule.GetFirstHalfOfSystemGroupArrayIds(systemGroupId);
            foreach (string arrayId in primaryArrayIds)
            {
                string linkedArrayId = _loudSpeakerRule.GetOnlyLinkedArrayId(arrayId);
                if (!string.IsNullOrEmpty(linkedArrayId))
                {
                    LoudSpeakerDTO arrayInfo = systemGroupArrays.First(x => x.GeneratedLoudSpeakerId.Equals(arrayId));
                    LoudSpeakerDTO symmetricalArray = systemGroupArrays.First(x => x.GeneratedLoudSpeakerId.Equals(linkedArrayId));
                    symmetricalArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = arrayInfo.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX;
                    symmetricalArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = arrayInfo.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX;
                    symmetricalArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ = arrayInfo.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ;
                    symmetricalArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ = arrayInfo.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ;
                    UpdateLoadArraysPosition(symmetricalArray, useTopPosition);
                }
            }
        }

        /// <summary>
        /// Finds where the centred layout starts. An even count starts at index n/2 − 1 with a
        /// half-gap of −spacing/2. An odd count starts at the middle index (n − 1)/2 with no
        /// half-gap. For example, four arrays at spacing 2 give index 1 and −1, and five arrays
        /// give index 2 and 0.
        /// </summary>
        private static void GetStartingPointData(List<LoudSpeakerDTO> systemGroupArrays, out bool hasEvenNumberOfArrays, out int firstLeftSideArrayIndexFromCentre, out double posOfFirstArray, double arraySpacing)
        {
            hasEvenNumberOfArrays = true;
            int noOfArray = systemGroupArrays.Count;
            double evenArrayOffset = arraySpacing / 2;
            posOfFirstArray = 0;
            if (noOfArray % 2 == 0)
            {
                firstLeftSideArrayIndexFromCentre = (noOfArray / 2) - 1;
                posOfFirstArray = -evenArrayOffset;
            }
            else
            {
                firstLeftSideArrayIndexFromCentre = (noOfArray - 1) / 2;
                hasEvenNumberOfArrays = false;
            }
        }

        /// <summary>
        /// Applies only when symmetry is on: it moves the group so that its reference centre is 0
        /// along the aligned axis, then reports every array. With symmetry off, nothing changes and
        /// the list is empty.
        /// </summary>
        private List<string> HandleAutoToManualSwitch(string systemGroupId, bool useTopPosition)
        {
            SystemGroupDTO systemGroup = _loudspeakersDataAccess.GetSystemGroup(systemGroupId);
            if (systemGroup.SymmetryState)
            {
                if (systemGroup.AxisAlignment.Equals(Utilities.EnumHelper.GetEnumDescription(SystemGroupConstants.SymmetryAxis.XAxis)))
                {
                    PlaceSystemGroupAtGroupPosX(systemGroup, useTopPosition, 0);
                }
                else
                {
                    PlaceSystemGroupAtGroupPosY(systemGroup, useTopPosition, 0);
                }
                return systemGroup.LoudSpeakerDTO.Select(x => x.GeneratedLoudSpeakerId).ToList();
            }

            return new List<string>();
        }

        /// <summary>
        /// Nothing happens when the group lookup returns null. The mechanical ids are captured
        /// before the copy, because copying data onto partners can leave some of the old ids
        /// unused. After repositioning, those unused ids are removed.
        /// </summary>
        private void HandleSymmetryOffToInsideOut(string systemGroupId, List<string> impactedArrayIds)
        {
            SystemGroupDTO systemGroup = _loudspeakersDataAccess.GetSystemGroup(systemGroupId);
            if (systemGroup != null)
            {
                List<string> existingMechanicalIds = _mechanicsService.GetUniqueMechanicalIdsOfSystemGroup(systemGroupId);
                CopyDataToSymmetricalArray(systemGroup, impactedArrayIds);
                RepositionOnSymmetryOffToInsideOut(impactedArrayIds, systemGroup);
                DeleteRedundantMechanicalData(existingMechanicalIds, systemGroup.SystemGroupId, true);
            }
        }

        /// <summary>
        /// Only Manual groups are repositioned here. They use the centred layout with the symmetry
        /// flag, so partners take the cross-axis and Z values from their primaries. The stored
        /// method is not changed.
        /// </summary>
        private void RepositionOnSymmetryOffToInsideOut(List<string> impactedArrayIds, SystemGroupDTO systemGroup)
        {
            if (systemGroup.Method == EnumHelper.GetEnumDescription(SystemGroupConstants.Method.Manual))
            {
                bool useTopPosition = _loudSpeakerRule.UseTopPosition(EnumHelper.GetValueFromDescription<Configuration>(systemGroup.Configuration));
                List<string> primaryArrayIds = HandleManualToAutoSwitch(systemGroup, useTopPosition, true);
                impactedArrayIds.AddRange(primaryArrayIds);
            }
        }

        /// <summary>
        /// Pairs arrays by position in the two ordered lists, so the i-th source array is copied
        /// into the i-th array of the new group. The loop runs over the new group's count, so the
        /// source must have at least that many arrays. The duplicate flag makes the amplification
        /// and mechanical-engine copies run whatever the configuration.
        /// </summary>
        public void CopyDataToDuplicatedArray(SystemGroupDTO systemGroup, string newSystemGroupId, bool isMirrorFlow = false)
        {
            List<LoudSpeakerDTO> systemGroupArrays = _loudSpeakerPositionDataAccess.GetSystemGroupArraysInOrder(systemGroup.SystemGroupId);
            List<LoudSpeakerDTO> duplicatedArrays = _loudSpeakerPositionDataAccess.GetSystemGroupArraysInOrder(newSystemGroupId);
            string axisAlignment = string.Empty;
            // The axis alignment comes from the new group through a ref argument and drives the
            // position update inside the copy.
            _loudSpeakerGeneralDataAccess.GetSystemGroupAxisAlignment(newSystemGroupId, ref axisAlignment);
            for (int i = 0; i < duplicatedArrays.Count; i++)
            {
                LoudSpeakerDTO originalArray = systemGroupArrays[i];
                string destinationArrayId = duplicatedArrays[i].GeneratedLoudSpeakerId;
                CopyArrayAIntoArrayB(originalArray, destinationArrayId, EnumHelper.GetValueFromDescription<Configuration>(systemGroup.Configuration), axisAlignment, true, isMirrorFlow);
            }
            UpdateArrayInputsToME(systemGroup.SystemGroupId, newSystemGroupId);
        }

        /// <summary>
        /// Pairs unique mechanical ids by index between the two groups and copies array inputs,
        /// linked to the new id's first array. The new group's list must be at least as long as the
        /// source's.
        /// </summary>
        private void UpdateArrayInputsToME(string systemGroupId, string newSystemGroupId)
        {
            List<string> uniqueMechanicalIds = _mechanicsService.GetUniqueMechanicalIdsOfSystemGroup(systemGroupId);
            List<string> uniqueMechanicalIdsOfNewSystemGroups = _mechanicsService.GetUniqueMechanicalIdsOfSystemGroup(newSystemGroupId);
            for (int index = 0; index < uniqueMechanicalIds.Count; index++)
            {
                var firstArrayId = _mechanicsService.GetFirstArrayIdFromUniqueMechId(uniqueMechanicalIdsOfNewSystemGroups[index]);
                _loudSpeakerPositionDataAccess.CopyArrayInputsMechanical(uniqueMechanicalIds[index], uniqueMechanicalIdsOfNewSystemGroups[index], firstArrayId);
            }
        }

        /// <summary>
        /// Each primary array with a non-empty linked partner has its data copied onto that
        /// partner, and the partner's id is recorded. The primary's id is recorded whether or not
        /// it has a partner.
        /// </summary>
        public void CopyDataToSymmetricalArray(SystemGroupDTO systemGroup, List<string> impactedArrayIds)
        {
            var primaryArrays = _loudSpeakerRule.GetFirstHalfOfSystemGroupArrays(systemGroup.SystemGroupId);
            var symmetricalPairsOfPrimaryArray = _loudSpeakerRule.GetLinkedArrayIds(primaryArrays.Select(x => x.GeneratedLoudSpeakerId).ToList());
            foreach (LoudSpeakerDTO arrayData in primaryArrays)
            {
                if (symmetricalPairsOfPrimaryArray.TryGetValue(arrayData.GeneratedLoudSpeakerId, out string symmetricalArrayOfCurrentArray))
                {
                    if (!string.IsNullOrEmpty(symmetricalArrayOfCurrentArray))
                    {
                        CopyArrayAIntoArrayB(arrayData, symmetricalArrayOfCurrentArray, EnumHelper.GetValueFromDescription<Configuration>(systemGroup.Configuration), systemGroup.AxisAlignment);
                        impactedArrayIds.Add(symmetricalArrayOfCurrentArray);
                    }
                }
                impactedArrayIds.Add(arrayData.GeneratedLoudSpeakerId);
            }
        }

        /// <summary>
        /// Copies one array's data onto another in stages. Position data is updated only when an
        /// alignment is given and this is not a mirror flow. View points and the error tray are
        /// always copied. The amplification, circuit-group, mute/solo and mechanical-engine data
        /// are copied only for the VenueSynthesisDsp configuration or in the duplicate flow.
        /// Galnelix data is copied when the configuration supports DSP.
        /// </summary>
        private void CopyArrayAIntoArrayB(LoudSpeakerDTO srcArray, string destinationArrayId, Configuration systemGroupConfiguration, string axisAlignmentIfPositionUpdateIsNeeded = null, bool isDuplicateFlow = false, bool isMirrorFlow = false)
        {
            bool isDspSupported = _loudSpeakerRule.IsDspSupported(systemGroupConfiguration);
            bool isVenueSynthesisDspSupported = systemGroupConfiguration == Configuration.VenueSynthesisDsp;
            // The destination's unique mechanical id is read before any copies, so every copy
            // writes under the id the destination held on entry.
            string destinationUniqueMechanicalId = _mechanicsService.GetUniqueMechanicalId(destinationArrayId);
            if (axisAlignmentIfPositionUpdateIsNeeded != null && !isMirrorFlow)
            {
                _loudSpeakerPositionDataAccess.UpdateSystemGroupArraysData(destinationArrayId, srcArray, axisAlignmentIfPositionUpdateIsNeeded, isVenueSynthesisDspSupported, isDuplicateFlow);
            }
            _mechanicsService.CopyViewPointsForNewArray(srcArray.GeneratedLoudSpeakerId, destinationArrayId, (int)systemGroupConfiguration);
            if (isVenueSynthesisDspSupported || isDuplicateFlow)
            {
                _loudSpeakerPositionDataAccess.CopyAmplificationSection(srcArray.UniqueMechanicalId, destinationUniqueMechanicalId);
                _loudSpeakerPositionDataAccess.CopyCircuitGroupInfo(srcArray.UniqueMechanicalId, destinationUniqueMechanicalId);
                _loudSpeakerPositionDataAccess.CopyCabinetsMuteSoloStates(srcArray.GeneratedLoudSpeakerId, destinationArrayId);
                CopyMEInputDataToSymmetricalArray(srcArray.UniqueMechanicalId, srcArray.LoudSpeakerAiming.LoudSpeakerRollAngle, destinationUniqueMechanicalId, destinationArrayId, isDuplicateFlow);
                CopyMEOutputDataToSymmetricalArray(srcArray.UniqueMechanicalId, destinationUniqueMechanicalId, isDuplicateFlow);
            }
            CopyGalnelixData(srcArray.GeneratedLoudSpeakerId, destinationArrayId, isDspSupported);
            GlobalErrorTray.CopyAndUpdateMechanicalErrorTray(srcArray.GeneratedLoudSpeakerId, destinationArrayId);
        }

        /// <summary>
        /// With DSP support, the master bypass value is copied in the local collection and the
        /// Galnelix data in storage. Without it, nothing is copied.
        /// </summary>
        private void CopyGalnelixData(string systemGroupArrayId, string linkedSystemGroupArrayId, bool isDspSupported)
        {
            if (isDspSupported)
            {
                _newArrayLoaderService.CopyMasterBypassValueInLocal(systemGroupArrayId, linkedSystemGroupArrayId);                
                _loudSpeakerPositionDataAccess.CopyGalnelixData(systemGroupArrayId, linkedSystemGroupArrayId);
            }
        }

        /// <summary>
        /// Copies the mechanical-engine output side from one mechanical id to another: array
        /// statistics, relative units, the frame point, and rigging data via the mechanics service.
        /// </summary>
        private void CopyMEOutputDataToSymmetricalArray(string uniqueMechIdToCopy, string uniqueMechIdToPaste, bool isDuplicateFlow)
        {
            _loudSpeakerPositionDataAccess.CopyArrayStatistics(uniqueMechIdToCopy, uniqueMechIdToPaste);
            _loudSpeakerPositionDataAccess.CopyUnitsRelatives(uniqueMechIdToCopy, uniqueMechIdToPaste, isDuplicateFlow);
            _loudSpeakerPositionDataAccess.AddFramePoint(uniqueMechIdToCopy, uniqueMechIdToPaste);
            _mechanicsService.CopyAndUpdateRiggingData(uniqueMechIdToCopy, uniqueMechIdToPaste);
        }

        /// <summary>
        /// Copies the mechanical-engine input side, with the source's roll angle carried into the
        /// mechanical unit inputs. Array inputs are skipped in the duplicate flow, because
        /// CopyDataToDuplicatedArray copies them afterwards for each id pair.
        /// </summary>
        private void CopyMEInputDataToSymmetricalArray(string uniqueMechIdToCopy, double rollAngleToCopy, string uniqueMechIdToPaste, string linkedSystemGroupArrayId, bool isDuplicateFlow)
        {
            _loudSpeakerPositionDataAccess.CopyAcousticUnitsInputToME(uniqueMechIdToCopy, uniqueMechIdToPaste, isDuplicateFlow);
            _loudSpeakerPositionDataAccess.CopyMechanicalUnitsInputToME(uniqueMechIdToCopy, rollAngleToCopy, uniqueMechIdToPaste);
            _loudSpeakerPositionDataAccess.CopyMechanicalUnitConfig(uniqueMechIdToCopy, uniqueMechIdToPaste);
            _loudSpeakerPositionDataAccess.CopyFrameOptions(uniqueMechIdToCopy, uniqueMechIdToPaste);
            if (!isDuplicateFlow)
            {
                _loudSpeakerPositionDataAccess.CopyArrayInputsMechanical(uniqueMechIdToCopy, uniqueMechIdToPaste, linkedSystemGroupArrayId);
            }
        }

        /// <summary>
        /// Arrays are ordered by the padded form of their ids. The group is moved back to its
        /// stored centre along the aligned axis, and partners then take the other coordinates from
        /// their primaries. The ids come back in the padded order.
        /// </summary>
        public List<string> ApplyOriginalGroupCenterPosition(SystemGroupDTO systemGroup, bool useTopPosition)
        {
            var systemGroupArrays = systemGroup.LoudSpeakerDTO.OrderBy(x => HelperMethods.PadNumbers(x.GeneratedLoudSpeakerId)).ToList();
            if (systemGroup.AxisAlignment.Equals(Utilities.EnumHelper.GetEnumDescription(SystemGroupConstants.SymmetryAxis.XAxis)))
            {
                ApplyOriginalGroupCenterPosX(systemGroup, useTopPosition);
                UpdatePositionYAndZSymmetrically(systemGroup.SystemGroupId, systemGroupArrays, useTopPosition);
            }
            else
            {
                ApplyOriginalGroupCenterPosY(systemGroup, systemGroupArrays, useTopPosition);
                UpdatePositionXAndZSymmetrically(systemGroup.SystemGroupId, systemGroupArrays, useTopPosition);
            }

            return systemGroupArrays.Select(x => x.GeneratedLoudSpeakerId).ToList();
        }

        /// <summary>
        /// Used after an array is removed. For edge-to-edge spacing, positions come from the
        /// spacing service. Otherwise, arrays are spaced along X around the current centre. In both
        /// cases, partners then take Y and Z from their primaries.
        /// </summary>
        public List<string> ApplyOriginalGroupCenterPositionOnDeletion(SystemGroupDTO systemGroup, bool useTopPosition)
        {
            var systemGroupArrays = _loudSpeakerPositionDataAccess.GetSystemGroupArraysInReverseOrder(systemGroup);
            if (systemGroup.SpacingMethod.Equals("Edge to Edge"))
            {
                // To handle delete operation based on Edge to Edge spacing option
                _loudSpeakerSpacingPropertyService.UpdateLoudspeakerPositions(systemGroup);
            }
            else
            {
                UpdatePositionXSymmetrically(systemGroupArrays, useTopPosition, systemGroup);
            }
            UpdatePositionYAndZSymmetrically(systemGroup.SystemGroupId, systemGroupArrays, useTopPosition);
            return systemGroupArrays.Select(x => x.GeneratedLoudSpeakerId).ToList();
        }

        /// <summary>
        /// Keeps the group at its stored centre X after its arrays have changed. The stored centre
        /// is remembered, the centre is recomputed from the current arrays, and the whole group is
        /// then moved back to the remembered value. For example, a stored top X of 4 with arrays
        /// now averaging 1 sets the centre to 1 and then adds 3 to every array.
        /// </summary>
        private void ApplyOriginalGroupCenterPosX(SystemGroupDTO systemGroup, bool useTopPosition)
        {
            int loudSpeakerCount = systemGroup.LoudSpeakerDTO.Count;
            double oldPosition;
            if (useTopPosition)
            {
                oldPosition = systemGroup.CenterPositions.TopX;
                systemGroup.CenterPositions.TopX = systemGroup.LoudSpeakerDTO.Sum(x => x.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX) / loudSpeakerCount;
                systemGroup.CenterPositions.BottomX += systemGroup.CenterPositions.TopX - oldPosition;
            }
            else
            {
                oldPosition = systemGroup.CenterPositions.BottomX;
                systemGroup.CenterPositions.BottomX = systemGroup.LoudSpeakerDTO.Sum(x => x.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX) / loudSpeakerCount;
                systemGroup.CenterPositions.TopX += systemGroup.CenterPositions.BottomX - oldPosition;
            }
            // Placing the group at the old centre value shifts every array by the gap between the
            // recomputed centre and that value.
            PlaceSystemGroupAtGroupPosX(systemGroup, useTopPosition, oldPosition);
        }

        /// <summary>
        /// Y version of the centre restore. It averages over the list passed in, not over the
        /// group's own list.
        /// </summary>
        private void ApplyOriginalGroupCenterPosY(SystemGroupDTO systemGroup, List<LoudSpeakerDTO> systemGroupArrays, bool useTopPosition)
        {
            int loudSpeakerCount = systemGroupArrays.Count;
            double oldPosition;
            if (useTopPosition)
            {
                oldPosition = systemGroup.CenterPositions.TopY;
                systemGroup.CenterPositions.TopY = systemGroupArrays.Sum(x => x.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY) / loudSpeakerCount;
                systemGroup.CenterPositions.BottomY += systemGroup.CenterPositions.TopY - oldPosition;
            }
            else
            {
                oldPosition = systemGroup.CenterPositions.BottomY;
                systemGroup.CenterPositions.BottomY = systemGroupArrays.Sum(x => x.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY) / loudSpeakerCount;
                systemGroup.CenterPositions.TopY += systemGroup.CenterPositions.BottomY - oldPosition;
            }
            PlaceSystemGroupAtGroupPosY(systemGroup, useTopPosition, oldPosition);
        }

        /// <summary>
        /// Mirrors the primaries onto their partners for a Manual group: the aligned coordinate is
        /// negated, so the mirror is about 0 and not about the group centre, and the other two
        /// coordinates are copied.
        /// </summary>
        public List<string> HandleSymmetryOnAndLayoutManual(SystemGroupDTO systemGroup, bool useTopPosition)
        {
            var systemGroupArrays = systemGroup.LoudSpeakerDTO.OrderBy(x => HelperMethods.PadNumbers(x.GeneratedLoudSpeakerId)).ToList();
            if (systemGroup.AxisAlignment.Equals(Utilities.EnumHelper.GetEnumDescription(SystemGroupConstants.SymmetryAxis.XAxis)))
            {
                UpdatePositionXSymmetrically(systemGroup.SystemGroupId, systemGroupArrays, useTopPosition);
                UpdatePositionYAndZSymmetrically(systemGroup.SystemGroupId, systemGroupArrays, useTopPosition);
            }
            else
            {
                UpdatePositionYSymmetrically(systemGroup.SystemGroupId, systemGroupArrays, useTopPosition);
                UpdatePositionXAndZSymmetrically(systemGroup.SystemGroupId, systemGroupArrays, useTopPosition);
            }

            return systemGroupArrays.Select(x => x.GeneratedLoudSpeakerId).ToList();
        }

        /// <summary>
        /// Spaces arrays along X around the group's centre. For an even count, index n/2 − 1 goes
        /// half a spacing left of the centre. For an odd count, index n/2 sits on the centre. The
        /// spacing chain then places the rest. For example, four arrays around a centre of 0 at
        /// spacing 2 give −3, −1, 1 and 3.
        /// </summary>
        private void UpdatePositionXSymmetrically(List<LoudSpeakerDTO> systemGroupArrays, bool useTopPosition, SystemGroupDTO systemGroup)
        {
            if (systemGroupArrays.Count % 2 == 0)
            {
                int centerArrayIndex = (systemGroupArrays.Count / 2) - 1;
                systemGroupArrays[centerArrayIndex].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = systemGroup.CenterPositions.TopX - (systemGroup.LoudSpeakerSpacing / 2);
                systemGroupArrays[centerArrayIndex].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = systemGroup.CenterPositions.BottomX - (systemGroup.LoudSpeakerSpacing / 2);
                UpdateArraysXUsingSpacingAndUpdateLoadArraysData(systemGroupArrays, useTopPosition, systemGroup, centerArrayIndex);
            }
            else
            {
                int centerArrayIndex = systemGroupArrays.Count / 2;
                systemGroupArrays[centerArrayIndex].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = systemGroup.CenterPositions.TopX;
                systemGroupArrays[centerArrayIndex].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = systemGroup.CenterPositions.BottomX;
                UpdateArraysXUsingSpacingAndUpdateLoadArraysData(systemGroupArrays, useTopPosition, systemGroup, centerArrayIndex);
            }
        }

        /// <summary>
        /// Each linked partner gets the negated X of its primary on both ends. For example, a
        /// primary at top X −3 puts its partner at 3.
        /// </summary>
        private void UpdatePositionXSymmetrically(string systemGroupId, List<LoudSpeakerDTO> systemGroupArrays, bool useTopPosition)
        {
            var primaryArrayIds = _loudSpeakerRule.GetFirstHalfOfSystemGroupArrayIds(systemGroupId);
            foreach (string arrayId in primaryArrayIds)
            {
                string linkedArrayId = _loudSpeakerRule.GetOnlyLinkedArrayId(arrayId);
                if (!string.IsNullOrEmpty(linkedArrayId))
                {
                    var arrayInfo = systemGroupArrays.First(x => x.GeneratedLoudSpeakerId.Equals(arrayId));
                    var symmetricalArray = systemGroupArrays.First(x => x.GeneratedLoudSpeakerId.Equals(linkedArrayId));
                    symmetricalArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = -arrayInfo.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX;
                    symmetricalArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = -arrayInfo.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX;
                    UpdateLoadArraysPosition(symmetricalArray, useTopPosition);
                }
            }
        }

        /// <summary>
        /// Each linked partner gets the negated Y of its primary on both ends, then is pushed into
        /// the load-arrays data.
        /// </summary>
        private void UpdatePositionYSymmetrically(string systemGroupId, List<LoudSpeakerDTO> systemGroupArrays, bool useTopPosition)
        {
            var primaryArrayIds = _loudSpeakerRule.GetFirstHalfOfSystemGroupArrayIds(systemGroupId);
            foreach (string arrayId in primaryArrayIds)
            {
                string linkedArrayId = _loudSpeakerRule.GetOnlyLinkedArrayId(arrayId);
                if (!string.IsNullOrEmpty(linkedArrayId))
                {
                    var arrayInfo = systemGroupArrays.First(x => x.GeneratedLoudSpeakerId.Equals(arrayId));
                    var symmetricalArray = systemGroupArrays.First(x => x.GeneratedLoudSpeakerId.Equals(linkedArrayId));
                    symmetricalArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY = -arrayInfo.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY;
                    symmetricalArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY = -arrayInfo.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY;
                    UpdateLoadArraysPosition(symmetricalArray, useTopPosition);
                }
            }
        }

        public List<LoudSpeakerDTO> GetSystemGroupArraysInOrder(string systemGroupId)
        {
            return _loudSpeakerPositionDataAccess.GetSystemGroupArraysInOrder(systemGroupId);
        }

        public List<LoudSpeakerDTO> GetSystemGroupArrays(IEnumerable<string> systemGroupArrayIds)
        {
            return _loudSpeakerPositionDataAccess.GetSystemGroupArrays(systemGroupArrayIds);
        }

        /// <summary>
        /// The value is parsed once with the current culture, so the decimal separator must match
        /// it. It is then written to each array, and the local collection is updated afterwards in
        /// a single call.
        /// </summary>
        private void UpdateGain(string propertyValue, List<string> systemGroupArrayIds)
        {
            double newGain = Convert.ToDouble(propertyValue);
            foreach (string systemGroupArrayId in systemGroupArrayIds)
            {
                _loudSpeakerPositionDataAccess.UpdateSpeakerGain(systemGroupArrayId, newGain);
            }

            _newArrayLoaderService.UpdateGainInLocalArrayDTOCollection(systemGroupArrayIds, newGain);
        }

        /// <summary>
        /// The event is raised after both storage and the local collection hold the new delay, so
        /// listeners read the updated values.
        /// </summary>
        private void UpdateDelay(string propertyValue, List<string> systemGroupArrayIds)
        {
            double newDelay = Convert.ToDouble(propertyValue);
            foreach (string systemGroupArrayId in systemGroupArrayIds)
            {
                _loudSpeakerPositionDataAccess.UpdateSpeakerDelay(systemGroupArrayId, newDelay);
            }

            _newArrayLoaderService.UpdateDelayInLocalArrayDTOCollection(systemGroupArrayIds, newDelay); 
            _predictionEvents.FireOnDelayChangedEvent(this, new Infrastructure.DelayEventArgs { SystemGroupArrayIds = systemGroupArrayIds, Delay = newDelay });
        }
        #endregion

        /// <summary>
        /// Delegates to the mechanics service to copy the rigging data from one mechanical id to
        /// another.
        /// </summary>
        public void CopyAndUpdateRiggingData(string lastAddedArrayMechId, string newArrayMechId)
        {
            _mechanicsService.CopyAndUpdateRiggingData(lastAddedArrayMechId, newArrayMechId);
        }
    }
}
