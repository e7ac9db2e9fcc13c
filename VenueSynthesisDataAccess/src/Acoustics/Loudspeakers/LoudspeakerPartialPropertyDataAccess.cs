/*
 * Answers per-loudspeaker and per-unit property queries (gain, delay, orientation, angles, cabinet
 * data, headroom) by reading through injected data accesses and the static AcousticStateSettings.
 * Unit-level getters search a mechanical unit's relative-acoustics list by id and fall back to a
 * default value. Array-level getters read the loudspeaker or its system group. GetAnglesForArray
 * writes angle entries into a dictionary the caller supplies. GetTooltipHeadroomValue produces a
 * string that GetCabinetHeadroomIconColor later parses, and IsHeadroomApplicable uses the same two
 * panel checks that choose which headroom rule applies.
 */
using Infrastructure;
using PredictionDTO.ArrayTemplate;
using PredictionSystems.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Utilities;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using VenueSynthesisDataAccess.Interfaces.Acoustics2D;
using PredictionDTO.Mechanics;
using PredictionDTO.AcousticsDTO;

namespace VenueSynthesisDataAccess.Acoustics.Loudspeakers
{
    /// <summary>
    /// No state is held beyond the four injected data accesses, and nothing is cached here, so
    /// every query reads through them again on each call.
    /// </summary>
    public class LoudspeakerPartialPropertyDataAccess : ILoudspeakerPartialPropertyData
    {
        private readonly IPredictionAccousticsAPIs _predictionAccousticsAPIs;
        private readonly ILoudspeakersDataAccess _loudspeakersDataAccess;
        private readonly IDirectSPLDataAccess _directSPLDataAccess;
        private readonly IMeldavelMappingDataAccess _meldavelMappingDataAccess;

        /// <summary>
        /// Loudspeaker Partial Property Data Access
        /// </summary>
        /// <param name="predictionAccousticsAPIs"></param>
        /// <param name="acousticsDataAccess"></param>
        /// <param name="directSPLDataAccess"></param>
        /// <param name="meldavelMappingDataAccess"></param>
        public LoudspeakerPartialPropertyDataAccess(IPredictionAccousticsAPIs predictionAccousticsAPIs, ILoudspeakersDataAccess acousticsDataAccess, IDirectSPLDataAccess directSPLDataAccess, IMeldavelMappingDataAccess meldavelMappingDataAccess)
        {
            _loudspeakersDataAccess = acousticsDataAccess;
            _predictionAccousticsAPIs = predictionAccousticsAPIs;
            _directSPLDataAccess = directSPLDataAccess;
            _meldavelMappingDataAccess = meldavelMappingDataAccess;
        }

        /// <summary>
        /// returns Gain value for Unit
        /// </summary>
        /// <param name="uniqueMechanicalId"></param>
        /// <param name="unitId"></param>
        /// <returns></returns>
        public double GetGainForUnit(string uniqueMechanicalId, string unitId)
        {
            // Zero is the fallback when the unit is missing, so a caller cannot tell a missing
            // unit from a real gain of 0; only the error log shows the difference.
            double gain = 0;
            // Find returns the first unit whose Id equals unitId using ordinary string equality,
            // or null if none matches; later duplicates are ignored.
            UnitsRelativeAcoustics? speaker = _loudspeakersDataAccess.GetUnitsRelativeAcoustics(uniqueMechanicalId).Find(x => x.Id.Equals(unitId));
            if (speaker != null)
            {
                gain = speaker.Gain;
            }
            else
            {
                PredictionLogger.Error("Unit not found with with ID: " + unitId + " in function {1} " + MethodBase.GetCurrentMethod()?.Name);
            }
            return gain;
        }

        /// <summary>
        /// returns delay value for Unit
        /// </summary>
        /// <param name="uniqueMechanicalId"></param>
        /// <param name="unitId"></param>
        /// <returns></returns>
        public double GetDelayForUnit(string uniqueMechanicalId, string unitId)
        {
            // Same lookup and fallback rule as GetGainForUnit: a missing unit logs an error and
            // yields a delay of 0.
            double delay = 0;
            UnitsRelativeAcoustics? speaker = _loudspeakersDataAccess.GetUnitsRelativeAcoustics(uniqueMechanicalId).Find(x => x.Id.Equals(unitId));
            if (speaker != null)
            {
                delay = speaker.Delay;
            }
            else
            {
                PredictionLogger.Error("Unit not found with with ID: " + unitId + " in function {1} " + MethodBase.GetCurrentMethod()?.Name);
            }
            return delay;
        }

        /// <summary>
        /// returns front or rear orientation label for Unit
        /// </summary>
        /// <param name="uniqueMechanicalId"></param>
        /// <param name="unitId"></param>
        /// <returns></returns>
        public string GetOrientationLabelForUnit(string uniqueMechanicalId, string unitId)
        {
            // "F" (front) is both the default and the fallback, so a missing unit reads as
            // front-facing.
            string relativeLabel = "F";
            UnitsRelativeAcoustics? speaker = _loudspeakersDataAccess.GetUnitsRelativeAcoustics(uniqueMechanicalId).Find(x => x.Id.Equals(unitId));
            if (speaker != null)
            {
                // Convert.ToBoolean turns IsRear into a flag; only a true result gives "R".
                relativeLabel = Convert.ToBoolean(speaker.IsRear) ? "R" : "F";
            }
            else
            {
                PredictionLogger.Error("Unit not found with with ID: " + unitId + " in function " + MethodBase.GetCurrentMethod()?.Name);
            }
            return relativeLabel;
        }

        /// <summary>
        /// Returns Loudspeaker Gain
        /// </summary>
        /// <param name="loudspeakerID"></param>
        /// <returns></returns>
        public double GetGainForArray(string loudspeakerID)
        {
            // Unlike the unit-level getters, a missing loudspeaker returns 0 here without logging
            // anything.
            double gain = 0;
            LoudSpeakerDTO? loudspeaker = _loudspeakersDataAccess.GetLoudspeaker(loudspeakerID);
            if (loudspeaker != null)
            {
                gain = loudspeaker.InputGain;
            }
            return gain;
        }

        /// <summary>
        /// Returns Loudspeaker Delay
        /// </summary>
        /// <param name="loudspeakerID"></param>
        /// <returns></returns>
        public double GetDelayForArray(string loudspeakerID)
        {
            double delay = 0;
            LoudSpeakerDTO? loudspeaker = _loudspeakersDataAccess.GetLoudspeaker(loudspeakerID);
            if (loudspeaker != null)
            {
                delay = loudspeaker.Delay;
            }
            return delay;
        }

        /// <summary>
        /// Returns Angles In Array Speaker for Suspended and Grounded Systems
        /// </summary>
        /// <param name="allUnits"></param>
        /// <param name="loudspeakerID"></param>
        /// <param name="uniqueMechanicalId"></param>
        /// <param name="properties"></param>
        public void GetAnglesForArray(List<AcousticUnitModel> allUnits, string loudspeakerID, string uniqueMechanicalId, Dictionary<string, object> properties)
        {
            // The system group is used without a null check; its Configuration string alone
            // decides which of the two angle layouts below is written.
            SystemGroupDTO systemGroup = _loudspeakersDataAccess.GetSystemGroupForLoudSpeaker(loudspeakerID);
            string systemType = systemGroup.Configuration;
            var isSuspended = _predictionAccousticsAPIs.IsSuspendedSystem(systemType);
            if (isSuspended)
            {
                // Frame options may be null; the ?. below then stores a null PickPoint value
                // rather than skipping the key.
                var arrayFrameOptions = _loudspeakersDataAccess.GetArrayFrameOptions(uniqueMechanicalId);
                // The leading space makes the key "<id> vAngle", matching the "<id> PickPoint" key
                // built with an explicit space below.
                var arrayVAngle = " vAngle";
                var arrayPickPointKey = "PickPoint";

                // Every loudspeaker in the group gets the same truncated group V angle.
                // Dictionary.Add throws on a duplicate key, so the caller's dictionary must not
                // already hold these keys, and a second call with the same dictionary fails.
                foreach (var loudspeaker in systemGroup.LoudSpeakerDTO)
                {
                    properties.Add(loudspeaker.GeneratedLoudSpeakerId + arrayVAngle, systemGroup.SystemGroupVAngle.TruncateValue());
                    properties.Add(loudspeaker.GeneratedLoudSpeakerId + " " + arrayPickPointKey, arrayFrameOptions?.PickPoint);
                }

                // Add Array Speaker Property
                for (int i = 1; i < allUnits.Count; i++)
                {
                    // Suspended layout: unit 0 is never written, and unit i is written unless the
                    // unit before it has UnitType 1. Example [A,B,C] with B of type 1: i=1 checks
                    // A and adds B; i=2 checks B and skips C.
                    var isSubwoofer = allUnits[i - 1].UnitType.Equals(1);
                    if (!isSubwoofer)
                        properties.Add(allUnits[i].AcousticUnitId + " SpeakerAngle", allUnits[i].AngleLabel);
                }
            }
            else
            {
                //Add Angles in Array Properties
                for (int i = 0; i < allUnits.Count - 1; i++)
                {
                    // Grounded layout mirrors this: unit i is written unless the unit after it has
                    // UnitType 1, and the final unit is added unconditionally after the loop.
                    // Example [A,B,C] with B of type 1: A is skipped, B is added (C is not type
                    // 1), and C is added last.
                    var isSubwoofer = allUnits[i + 1].UnitType.Equals(1);
                    if (!isSubwoofer)
                        properties.Add(allUnits[i].AcousticUnitId + " SpeakerAngle", allUnits[i].AngleLabel);
                }

                // Add Array Speaker Property
                properties.Add(allUnits?.LastOrDefault().AcousticUnitId + " SpeakerAngle", allUnits.LastOrDefault().AngleLabel);
            }
        }

        /// <summary>
        /// Returns V Angle
        /// </summary>
        /// <param name="loudspeakerId"></param>
        /// <returns></returns>
        public double GetVAngle(string loudspeakerId)
        {
            // The V angle belongs to the system group, so every loudspeaker in one group returns
            // the same truncated value.
            SystemGroupDTO systemGroup = _loudspeakersDataAccess.GetSystemGroupForLoudSpeaker(loudspeakerId);
            return systemGroup.SystemGroupVAngle.TruncateValue();
        }

        /// <summary>
        /// Returns R Angle
        /// </summary>
        /// <param name="loudspeakerId"></param>
        /// <returns></returns>
        public double GetRAngle(string loudspeakerId)
        {
            // The roll angle is returned as stored, not passed through TruncateValue the way the H
            // and V angles are.
            LoudSpeakerDTO loudSpeakerData = _loudspeakersDataAccess.GetLoudspeaker(loudspeakerId);
            return loudSpeakerData.LoudSpeakerAiming.LoudSpeakerRollAngle;
        }

        /// <summary>
        /// Returns H Angle
        /// </summary>
        /// <param name="loudspeakerId"></param>
        /// <returns></returns>
        public double GetHAngle(string loudspeakerId)
        {
            LoudSpeakerDTO loudSpeakerData = _loudspeakersDataAccess.GetLoudspeaker(loudspeakerId);
            return loudSpeakerData.LoudSpeakerAiming.LoudSpeakerHAngle.TruncateValue();
        }

        /// <summary>
        /// Prepares Cabinet Info
        /// </summary>
        /// <returns></returns>
        public List<MeldavelPropertiesModel> GetMELDAVELCabinetsData(string systemGroupId)
        {
            // dictCabinets is created once, outside the loop, and every cabinet model's
            // CabinetsData refers to this same dictionary. After the loop, each returned model
            // therefore holds the unit lists for every position in the group.
            List<MeldavelPropertiesModel> cabinetArray = new();
            Dictionary<string, List<MeldavelSubwooferPropertiesSectionModel>> dictCabinets = new();
            SystemGroupDTO? systemGroup = _loudspeakersDataAccess.GetSystemGroup(systemGroupId);

            // Order By LoudspeakerID first, Then unit id
            List<LoudSpeakerDTO> orderedAllLoudspeakers = systemGroup.LoudSpeakerDTO.OrderBy(x => x.GeneratedLoudSpeakerId.PadNumbers()).ToList();

            // Loudspeakers are visited in ascending order of the PadNumbers form of their ids,
            // while each one's units are sorted in descending order of the PadNumbers form of the
            // unit id.
            foreach (LoudSpeakerDTO loudspeaker in orderedAllLoudspeakers)
            {
                List<UnitsRelativeAcoustics> orderedUnitRelativeAcoustics = _loudspeakersDataAccess.GetUnitsRelativeAcoustics(loudspeaker.UniqueMechanicalId).AsEnumerable().OrderByDescending(x => x.Id.PadNumbers()).ToList();
                MeldavelPropertiesModel cabinet = new();

                // Add throws if two loudspeakers in the group share a GeneratedLoudSpeakerId.
                dictCabinets.Add(loudspeaker.GeneratedLoudSpeakerId, ConvertToMeldavelSubPropertiesModel(orderedUnitRelativeAcoustics));
                cabinet.NoOfCabinets = loudspeaker.NoOfCabinets;
                cabinet.CabinetsData = dictCabinets;
                cabinet.PositionId = loudspeaker.GeneratedLoudSpeakerId;
                cabinet.PositionOrientation = loudspeaker.Orientation;
                cabinetArray.Add(cabinet);
            }
            return cabinetArray;
        }

        /// <summary>
        /// Maps each unit one-to-one in the order given: ProductId becomes SubwooferType, and
        /// IsRear is converted to a bool the same way as in GetOrientationLabelForUnit.
        /// </summary>
        private List<MeldavelSubwooferPropertiesSectionModel> ConvertToMeldavelSubPropertiesModel(List<UnitsRelativeAcoustics> units)

        {
            List<MeldavelSubwooferPropertiesSectionModel> subwooferUnits = new();

            foreach (UnitsRelativeAcoustics unit in units)
            {
                subwooferUnits.Add(new MeldavelSubwooferPropertiesSectionModel()
                {
                    SubwooferUnitId = unit.Id,
                    SubwooferType = unit.ProductId,
                    Gain = unit.Gain,
                    Delay = unit.Delay,
                    IsRear = Convert.ToBoolean(unit.IsRear)
                });
            }

            return subwooferUnits;
        }

        /// <summary>
        /// Get System Group
        /// </summary>
        /// <param name="systemGroupId"></param>
        /// <returns></returns>
        public SystemGroupDTO GetSystemGroup(string systemGroupId)
        {
            return _loudspeakersDataAccess.GetSystemGroup(systemGroupId);
        }

        /// <summary>
        /// Get system Group Using LoudspeakerId
        /// </summary>
        /// <param name="loudspeakerId"></param>
        /// <returns></returns>
        public SystemGroupDTO GetSystemGroupUsingLoudspeakerId(string loudspeakerId)
        {
            return _loudspeakersDataAccess.GetSystemGroupForLoudSpeaker(loudspeakerId);
        }

        /// <summary>
        /// Returns headroom values for 3D and 2d panel
        /// </summary>
        /// <param name="value"></param>
        /// <param name="isMeldavel"></param>
        /// <returns></returns>
        public string GetTooltipHeadroomValue(double? value, bool isMeldavel)
        {
            // "NA" means neither headroom panel is active; IsHeadroomApplicable is false in
            // exactly the same case.
            string headroomValue = "NA";
            // ActiveMode cannot be both "3D" and "2D", so at most one branch can run and their
            // order does not matter.
            if (IsDirectSplPanelActive())
            {
                bool isDirectSplCleared = _directSPLDataAccess.GetIsDirectSplCleared();
                headroomValue = isDirectSplCleared ? string.Empty : value is null or -0 ? "0" : Convert.ToString(value);
            }
            else if (IsMeldavel2dMappingPanelActive(isMeldavel))
            {
                bool isMeldavel2dMappingCleared = _meldavelMappingDataAccess.GetIsMeldavel2dMappingCleared();
                bool isMeldavelSelected = _meldavelMappingDataAccess.GetIsMeldavelSelected();
                // When no MELDAVEL is selected the result is empty whether or not the mapping was
                // cleared. Otherwise the same zero, null and cleared rules as Direct SPL apply.
                headroomValue = isMeldavelSelected ? (isMeldavel2dMappingCleared ? string.Empty : value is null or -0 ? "0" : Convert.ToString(value)) : string.Empty;
            }

            return headroomValue;
        }

        public string GetCabinetHeadroomIconColor(string headroomValue)
        {
            string toolTipFooterColor = "normal-bullet";
            if (headroomValue != "NA" && !string.IsNullOrEmpty(headroomValue) && Convert.ToDouble(headroomValue) < 0)
            {
                toolTipFooterColor = "warning-bullet";
            }
            return toolTipFooterColor;
        }

        /// <summary>
        /// True exactly when GetTooltipHeadroomValue would apply the Direct SPL rule or the
        /// MELDAVEL rule instead of returning "NA".
        /// </summary>
        public bool IsHeadroomApplicable(bool isMeldavel)
        {
            bool isVisible = false;
            if (IsDirectSplPanelActive() || IsMeldavel2dMappingPanelActive(isMeldavel))
            {
                isVisible = true;
            }
            return isVisible;
        }

        private bool IsDirectSplPanelActive()
        {
            bool isVisible = false;
            // All three conditions use exact, case-sensitive string comparison, so the panel
            // counts as active only in 3D mode, with 3D mapping on, on the "directspl" tab.
            if (AcousticStateSettings.ActiveMode == "3D" && AcousticStateSettings.Is3dMappingOn && AcousticStateSettings.ThreeDActiveTab == 
                "directspl")
            {
                isVisible = true;
            }
            return isVisible;
        }
        /// <summary>
        /// The non-short-circuit &amp; evaluates both operands; for these two bools the result is
        /// the same as with &amp;&amp;.
        /// </summary>
        private bool IsMeldavel2dMappingPanelActive(bool isMeldavel)
        {
            bool isVisible = false;
            // The MELDAVEL 2D panel counts as active only in 2D mode and only for a MELDAVEL caller. No tab
            // or mapping flag is checked here.
            if (AcousticStateSettings.ActiveMode == "2D" & isMeldavel)
            {
                isVisible = true;
            }
            return isVisible;
        }
    }
}
