/*
 * Manages loudspeaker arrays and their system groups through the lookups GetSystemGroups,
 * GetSystemGroup and GetLoudspeaker. It solos and unsolos groups, copies array positions into
 * array definitions, averages group centre positions, and deletes an array or a mechanical entry
 * together with its dependent data. It also toggles ray display and answers id, name and
 * mute/hidden queries. Flags such as IsSolo, IsMute and ShowRays are set on the objects those
 * lookups return, and each change is also reported to the caller through SoloResponse,
 * CabinetOperationsResponse or AcousticHideShowResponse. Soloing depends on an order of calls: the
 * pre-solo mute state is stored before any flag changes and is reapplied after the unsolo.
 */
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.SGF;
using PredictionDTO;
using PredictionSystems.Interfaces;
using System.Text.RegularExpressions;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using Utilities;
using VenueSynthesisDataAccess.Interfaces.Acoustics2D;
using PredictionSystems;
using CommonSgfEnums;
using PredictionDTO.Mechanics;

namespace VenueSynthesisDataAccess.Acoustics.Loudspeakers
{
    public partial class LoudspeakersDataAccess : ILoudspeakersDataAccess
    {
        #region Private methods
        /// <summary>
        /// Performs the solo group
        /// </summary>
        /// <param name="systemGroupId"></param>
        /// <param name="soloResponse"></param>
        /// <param name="cabinetOperationsResponses"></param>
        private void SoloGroup(string systemGroupId, SoloResponse soloResponse, List<CabinetOperationsResponse> cabinetOperationsResponses)
        {
            // Puts the solo in effect in four steps. The chosen group is soloed and unmuted, and
            // its arrays and cabinets are cleared of solo and mute. Every other group is unsoloed
            // and muted, and so are its arrays and cabinets. Each change is recorded in
            // soloResponse, and changed cabinets are recorded per array in
            // cabinetOperationsResponses.
            SystemGroupDTO systemGroup = GetSystemGroup(systemGroupId);

            //Step 1:  
            // •	Solo the group (G1) - soloGroup(G1) 
            systemGroup.IsSolo = true;
            // Dictionary.Add throws on a repeated key, so each group id can be recorded only once
            // per SoloResponse.
            soloResponse.GroupSoloState.Add(systemGroupId, true);

            // •	Unmute the group (G1) - muteGroup(G1) 
            systemGroup.IsMute = ButtonState.Off;
            soloResponse.GroupMuteState.Add(systemGroupId, ButtonState.Off);

            //Step 2:
            // •	Unsolo all the arrays (A1) in the group G1 
            // •	Unmute all the arrays (A1) in the group G1 
            List<LoudSpeakerDTO> systemGroupArrays = GetArraysInGroup(systemGroupId);
            // Every array in the soloed group ends up unsoloed and unmuted, whatever its state was
            // before, and each one is always written to the response.
            foreach (var systemGroupArray in systemGroupArrays)
            {

                //Solo
                systemGroupArray.LoudSpeakerProperties.IsSolo = false;
                soloResponse.ArraySoloState.Add(systemGroupArray.GeneratedLoudSpeakerId, false);

                //Mute
                systemGroupArray.LoudSpeakerProperties.IsMute = ButtonState.Off;
                soloResponse.ArrayMuteState.Add(systemGroupArray.GeneratedLoudSpeakerId, ButtonState.Off);

                //Step 3:
                // •	Unsolo and Unmute all cabinets(C1) in A1 - cabinetOperations(C1)
                List<AcousticUnitMuteSoloStateModel> cabinets = GetCabinetsMuteSoloState(systemGroupArray.GeneratedLoudSpeakerId);
                // One cabinet response is built per array. It is only kept if at least one cabinet
                // actually changed, so arrays whose cabinets were already clear add nothing to
                // cabinetOperationsResponses.
                CabinetOperationsResponse cabinetOperationResponse = new CabinetOperationsResponse() { LoudSpeakerId = systemGroupArray.GeneratedLoudSpeakerId };
                bool isCabinetsUpdated = false;
                foreach (var cabinet in cabinets)
                {
                    // Only cabinets whose state differs from the target are written. For example,
                    // if a cabinet is unmuted but soloed, only its solo entry is recorded.
                    if (cabinet.IsMute)
                    {
                        cabinet.IsMute = false;
                        cabinetOperationResponse.CabinetsMuteState[cabinet.AcousticUnitId] = false;
                        isCabinetsUpdated = true;
                    }
                    if (cabinet.IsSolo)
                    {
                        cabinet.IsSolo = false;
                        cabinetOperationResponse.CabinetsSoloState[cabinet.AcousticUnitId] = false;
                        isCabinetsUpdated = true;
                    }
                }
                if (isCabinetsUpdated)
                {
                    cabinetOperationsResponses.Add(cabinetOperationResponse);
                }
            }

            //Step 4
            // •	For all the groups except the group under consideration, do the below step
            var systemGroups = GetSystemGroups().Values.ToList();
            // ToList made a separate list, so Remove only drops the soloed group from this loop
            // and leaves the group store as it is. Remove compares with Equals, so the lookup must
            // return an instance that matches the one in GetSystemGroups.
            systemGroups.Remove(systemGroup);
            // UnsoloGroup runs before the mute, so this loop's own mute entry is what this method
            // writes for each other group.
            foreach (var otherSystemGroup in systemGroups)
            {
                // •	Unsolo the groups - unSoloGroup(G)
                UnsoloGroup(otherSystemGroup.SystemGroupId, soloResponse);

                // •	Mute the groups - muteGroup(G)
                otherSystemGroup.IsMute = ButtonState.On;
                soloResponse.GroupMuteState.Add(otherSystemGroup.SystemGroupId, ButtonState.On);

                // •	Mute all the arrays in groups - muteArray(A)
                List<LoudSpeakerDTO> arrays = GetArraysInGroup(otherSystemGroup.SystemGroupId);
                foreach (var array in arrays)
                {
                    // Unlike the soloed group's arrays, arrays in other groups are muted but their
                    // solo flag is not changed here.
                    array.LoudSpeakerProperties.IsMute = ButtonState.On;
                    soloResponse.ArrayMuteState.Add(array.GeneratedLoudSpeakerId, ButtonState.On);

                    // •	Mute and Unsolo all the cabinets in arrays - cabinetOperations(C1) if they are unmuted
                    List<AcousticUnitMuteSoloStateModel> cabinets = GetCabinetsMuteSoloState(array.GeneratedLoudSpeakerId);
                    CabinetOperationsResponse cabinetOperationResponse = new CabinetOperationsResponse() { LoudSpeakerId = array.GeneratedLoudSpeakerId };
                    bool isCabinetsUpdated = false;
                    foreach (var cabinet in cabinets)
                    {
                        // This is the inverse of the first cabinet loop. Unmuted cabinets are
                        // muted, soloed cabinets are unsoloed, and only the changes are recorded.
                        if (!cabinet.IsMute)
                        {
                            cabinet.IsMute = true;
                            cabinetOperationResponse.CabinetsMuteState[cabinet.AcousticUnitId] = true;
                            isCabinetsUpdated = true;
                        }
                        if (cabinet.IsSolo)
                        {
                            cabinet.IsSolo = false;
                            cabinetOperationResponse.CabinetsSoloState[cabinet.AcousticUnitId] = false;
                            isCabinetsUpdated = true;
                        }
                    }
                    if (isCabinetsUpdated)
                    {
                        cabinetOperationsResponses.Add(cabinetOperationResponse);
                    }
                }
            }
        }

        /// <summary>
        /// Performs the solo group
        /// </summary>
        /// <param name="systemGroupId"></param>
        /// <param name="state"></param>
        /// <param name="cabinetOperationsResponses"></param>
        /// <returns></returns>
        public SoloResponse SoloGroup(string systemGroupId, bool state, out List<CabinetOperationsResponse> cabinetOperationsResponses)
        {
            // A null or empty id skips both branches and returns an empty response and an empty
            // cabinet list.
            SoloResponse soloResponse = new();
            cabinetOperationsResponses = new();
            if (!string.IsNullOrEmpty(systemGroupId))
            {
                if (state)
                {
                    // The mute state is stored first because the private SoloGroup overwrites the
                    // mute flags of every group. Storing it afterwards would save the soloed state
                    // instead of the one to restore.
                    StorePreSoloMuteStateOfArrays();
                    SoloGroup(systemGroupId, soloResponse, cabinetOperationsResponses);
                }
                else
                {
                    // The unsolo comes first, then the stored pre-solo mute state is applied on
                    // top, so the restored mutes are the final state in the response.
                    UnsoloGroup(systemGroupId, soloResponse);
                    ApplyPreSoloMuteStateOfArrays(soloResponse, cabinetOperationsResponses);
                }
            }
            return soloResponse;
        }

        #endregion

        #region Private methods
        /// <summary>
        /// HandleLoadArraysPositionsData
        /// </summary>
        /// <param name="arrayDataDto"></param>
        /// <param name="systemGroup"></param>
        /// <param name="systemGroupArrays"></param>
        private void HandleLoadArraysPositionsData(TransformArraysDto arrayDataDto, SystemGroupDTO systemGroup, List<LoudSpeakerDTO> systemGroupArrays)
        {
            // The ids come from the same list that is searched below, so the FirstOrDefault lookup
            // finds an array for each id. If ids repeat, the first match is used.
            var arrayIds = systemGroupArrays.Select(x => x.GeneratedLoudSpeakerId).ToList();
            string enumName = systemGroup.Configuration;
            foreach (var arrayId in arrayIds)
            {
                ArrayDefinition arrayDefinition = GetArrayDefinition(arrayId);
                // Arrays with no definition are skipped, and nothing is created for them.
                if (arrayDefinition != null)
                {
                    var loudSpeakerDto = systemGroupArrays.FirstOrDefault(x => x.GeneratedLoudSpeakerId.Equals(arrayId));
                    // For suspended or point-source configurations the definition takes the
                    // array's top absolute position. All other configurations take the bottom
                    // position.
                    if (_predictionAcousticsAPIs.IsSuspendedSystem(enumName) || _predictionAcousticsAPIs.IsPointSourceSystem(enumName))
                    {
                        arrayDefinition.PosX = loudSpeakerDto.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX;
                        arrayDefinition.PosY = loudSpeakerDto.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY;
                        arrayDefinition.PosZ = loudSpeakerDto.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ;
                    }
                    else
                    {
                        arrayDefinition.PosX = loudSpeakerDto.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX;
                        arrayDefinition.PosY = loudSpeakerDto.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY;
                        arrayDefinition.PosZ = loudSpeakerDto.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ;
                    }
                    // The horizontal and roll angles come from each array's own aiming. The
                    // vertical angle is the single Vangle from arrayDataDto and is applied to
                    // every array in the group.
                    arrayDefinition.HAngle = loudSpeakerDto.LoudSpeakerAiming.LoudSpeakerHAngle;
                    arrayDefinition.VAngle = arrayDataDto.Vangle;
                    arrayDefinition.RollAngle = loudSpeakerDto.LoudSpeakerAiming.LoudSpeakerRollAngle;
                }
            }
        }

        /// <summary>
        /// Updates the center positions of the system group from its arrays.
        /// </summary>
        /// <param name="systemGroupId"></param>
        public void UpdateCenterPositions(string systemGroupId)
        {
            // The centre is averaged over the group's own LoudSpeakerDTO list.
            SystemGroupDTO systemGroup = GetSystemGroup(systemGroupId);
            UpdateTopBottomCenterPositions(systemGroup.LoudSpeakerDTO, systemGroup);
        }


        /// <summary>
        /// Sets each of the six centre coordinates to the mean of that coordinate over all arrays.
        /// For example, two arrays with top X of 2.0 and 4.0 give TopX 3.0. With an empty list,
        /// every coordinate becomes 0.0/0, which double division turns into NaN.
        /// </summary>
        private void UpdateTopBottomCenterPositions(List<LoudSpeakerDTO> systemGroupArrays, SystemGroupDTO systemGroup)
        {
            double totalTopPositionX = 0.00;
            double totalTopPositionY = 0.00;
            double totalTopPositionZ = 0.00;

            double totalBottomPositionX = 0.00;
            double totalBottomPositionY = 0.00;
            double totalBottomPositionZ = 0.00;

            int arrayCount = systemGroupArrays.Count;
            foreach (var array in systemGroupArrays)
            {
                totalTopPositionX += array.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX;
                totalTopPositionY += array.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY;
                totalTopPositionZ += array.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ;

                totalBottomPositionX += array.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX;
                totalBottomPositionY += array.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY;
                totalBottomPositionZ += array.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ;
            }

            systemGroup.CenterPositions.TopX = totalTopPositionX / arrayCount;
            systemGroup.CenterPositions.TopY = totalTopPositionY / arrayCount;
            systemGroup.CenterPositions.TopZ = totalTopPositionZ / arrayCount;

            systemGroup.CenterPositions.BottomX = totalBottomPositionX / arrayCount;
            systemGroup.CenterPositions.BottomY = totalBottomPositionY / arrayCount;
            systemGroup.CenterPositions.BottomZ = totalBottomPositionZ / arrayCount;
        }

        /// <summary>
        /// Deletes the array
        /// </summary>
        /// <param name="systemGroupArrayId"></param>
        public void DeleteArrayData(string systemGroupArrayId)
        {
            // The array is first removed from its group, then every store keyed by this array id
            // is cleared: pre-solo mute state, cabinet mute/solo state, array definition, probes,
            // auto-splay points, the settings passed to RemoveSplvsDistanceSettings, and the
            // filter data.
            DeleteArray(systemGroupArrayId);

            DeletePreSoloMuteState(string.Empty, new List<string> { systemGroupArrayId });

            RemoveCabinetsMuteSoloState(systemGroupArrayId);

            RemoveLoadArrayData(systemGroupArrayId);

            _probesDataAccess.RemoveAllProbesOnArray(new List<string> { systemGroupArrayId });

            _autoSplayDataAccess.RemoveAutoSplayPointsOnArray(new List<string> { systemGroupArrayId });

            _splodDataAccess.RemoveSplvsDistanceSettings(systemGroupArrayId);

            RemoveUCFFiltersData(systemGroupArrayId);
        }

        private void DeleteArray(string systemGroupArrayId)
        {
            // The search stops at the first group holding the id. If the id appears in more than
            // one group, only the first of them loses it. If no group holds it, nothing changes.
            foreach (var systemGroup in GetSystemGroups().Values)
            {
                LoudSpeakerDTO array = systemGroup.LoudSpeakerDTO.FirstOrDefault(x => x.GeneratedLoudSpeakerId == systemGroupArrayId);
                if (array != null)
                {
                    systemGroup.LoudSpeakerDTO.Remove(array);
                    break;
                }
            }
        }

        /// <summary>
        /// Deletes the mechanical data
        /// </summary>
        /// <param name="mechanicalIds"></param>
        public void DeleteMechanicalData(List<string> mechanicalIds)
        {
            // Each mechanical id goes through the same eight removals in turn. An empty list does
            // nothing.
            foreach (string uniqueMechanicalId in mechanicalIds)
            {
                RemoveArrayStatistics(uniqueMechanicalId);

                RemoveArrayFrameOptions(uniqueMechanicalId);

                RemoveUnitsRelativeAcoustics(uniqueMechanicalId);

                RemoveUnitsRelativeMechanical(uniqueMechanicalId);

                RemoveMechanicalInputData(uniqueMechanicalId);

                RemoveFrameUnitsMEOutput(uniqueMechanicalId);

                DeletePresetAndCircuitGroup(uniqueMechanicalId);

                RemoveCircuitGroupInfo(uniqueMechanicalId);
            }
        }

        private void RemoveUCFFiltersData(string systemGroupArrayId)
        {
            // Filter cleanup for an array is RemoveASC followed by RemoveGALNELIXFilters.
            RemoveASC(systemGroupArrayId);

            RemoveGALNELIXFilters(systemGroupArrayId);
        }

        private void RemoveMechanicalInputData(string uniqueMechanicalId)
        {
            // Removes the four kinds of mechanical input data stored under this id.
            RemoveArrayInputsMechanical(uniqueMechanicalId);

            RemoveMechanicalUnitInputToME(uniqueMechanicalId);

            RemoveAcousticsUnitInputToME(uniqueMechanicalId);

            RemoveMechanicalUnitConfig(uniqueMechanicalId);
        }

        private void RemoveLoadArrayData(string systemGroupArrayId)
        {
            // Load-array data for an array is only its array definition.
            RemoveArrayDefinition(systemGroupArrayId);
        }

        /// <summary>
        /// Shows or hides rays for the given groups and arrays, and reports each affected array id
        /// with the new state. Group ids expand to all of their arrays. When both lists are empty,
        /// every group is used.
        /// </summary>
        public AcousticHideShowResponse SetRays(List<string> systemGroupIds, List<string> systemGroupArrayIds, bool state)
        {
            AcousticHideShowResponse acousticHideShowResponse = new AcousticHideShowResponse();

            if (systemGroupIds.Count == 0 && systemGroupArrayIds.Count == 0)
            {
                // Only the local variable is replaced. The caller's systemGroupIds list is not
                // changed.
                systemGroupIds = GetSystemGroups().Keys.ToList();
            }

            if (systemGroupIds.Count > 0)
            {
                foreach (string systemGroupId in systemGroupIds)
                {
                    List<string> arrayIdsInGroup = GetLoudspeakerIdsInSystemGroup(systemGroupId);

                    ShowHideRaysSystemGroupArrays(arrayIdsInGroup, state);

                    foreach (string id in arrayIdsInGroup)
                    {
                        acousticHideShowResponse.ArraysState.Add(id, state);
                    }

                    if (systemGroupArrayIds.Count > 0)
                    {
                        // Array ids already covered by a listed group are removed so they are
                        // neither toggled nor added to ArraysState twice, since Add would throw on
                        // the repeat. RemoveAll works on the caller's list, so the caller sees it
                        // shrink. For example, with sg_1 holding a_1 and a_2 and the array list
                        // [a_2, a_5], only a_5 is left for the second pass.
                        systemGroupArrayIds.RemoveAll(x => arrayIdsInGroup.Contains(x));
                    }
                }
            }

            if (systemGroupArrayIds.Count > 0)
            {
                // The remaining ids are arrays whose groups were not listed, and they are handled
                // directly.
                ShowHideRaysSystemGroupArrays(systemGroupArrayIds, state);

                foreach (string id in systemGroupArrayIds)
                {
                    acousticHideShowResponse.ArraysState.Add(id, state);
                }
            }

            return acousticHideShowResponse;
        }

        private void ShowHideRaysSystemGroupArrays(List<string> arrayIds, bool state)
        {
            // Each iteration writes ShowRays on a different loudspeaker. The order in which arrays
            // are updated is not defined.
            Parallel.ForEach(arrayIds, (arrayId) =>
            {
                LoudSpeakerDTO loudspeaker = GetLoudspeaker(arrayId);
                loudspeaker.ShowRays = state;
            });
        }

        /// <summary>
        /// Checks whether the array is Hidden or Muted
        /// </summary>
        /// <param name="systemGroupArrayId"></param>
        /// <returns></returns>
        public bool IsArrayMutedOrHidden(string systemGroupArrayId)
        {
            LoudSpeakerDTO loudspeaker = GetLoudspeaker(systemGroupArrayId);
            // True when the mute button is On or the array is hidden.
            return loudspeaker.LoudSpeakerProperties.IsMute == ButtonState.On || loudspeaker.LoudSpeakerProperties.IsHidden;
        }

        /// <summary>
        /// Checks whether the array is muted
        /// </summary>
        /// <param name="systemGroupArrayId"></param>
        /// <returns></returns>
        public bool IsArrayMuted(string systemGroupArrayId)
        {
            LoudSpeakerDTO loudspeaker = GetLoudspeaker(systemGroupArrayId);
            // Hidden arrays count as muted only if their mute button is also On.
            return loudspeaker.LoudSpeakerProperties.IsMute == ButtonState.On;
        }

        /// <summary>
        /// GetAllSystemGroupArrayIds
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllSystemGroupArrayIds()
        {
            // AsParallel is used without AsOrdered, so PLINQ may return the ids in any order
            // rather than group by group.
            var systemGroupArrayIds = GetSystemGroups().Values
                .AsParallel()
                .SelectMany(sg => sg.LoudSpeakerDTO.Select(x => x.GeneratedLoudSpeakerId))
                .ToList();

            return systemGroupArrayIds;
        }

        /// <summary>
        /// GetAllSystemGroupIds
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllSystemGroupIds()
        {
            // The ids are the keys of the group store, in that dictionary's enumeration order.
            return GetSystemGroups().Keys.ToList();
        }

        /// <summary>
        /// GetSystemGroupNameFromId
        /// </summary>
        /// <param name="systemGroupId"></param>
        /// <returns></returns>
        public string GetSystemGroupNameFromId(string systemGroupId)
        {
            string systemGroupName = string.Empty;
            SystemGroupDTO systemGroupDTO = GetSystemGroup(systemGroupId);
            // An id the lookup cannot resolve yields an empty name instead of a null.
            if (systemGroupDTO != null)
            {
                systemGroupName = systemGroupDTO.SystemGroupName;
            }

            return systemGroupName;
        }

        /// <summary>
        /// GetNameForSystemGroupsAndArrays
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public Dictionary<string, string> GetNameForSystemGroupsAndArrays(IEnumerable<string> ids)
        {
            Dictionary<string, string> resultDictionary = new Dictionary<string, string>();

            // Ids are split by prefix: "sg_" ids are looked up as groups and "a_" ids as arrays.
            // Ids with neither prefix are ignored.
            IEnumerable<string> systemGroupIds = ids.Where(t => t.StartsWith("sg_"));
            IEnumerable<string> arrayIds = ids.Where(t => t.StartsWith("a_"));

            foreach (var id in systemGroupIds)
            {
                var group = GetSystemGroup(id);
                // The key is the id held on the found object, and Add throws if the same group id
                // is passed twice.
                resultDictionary.Add(group.SystemGroupId, group.SystemGroupName);
            }
            foreach (var id in arrayIds)
            {
                var loudspeaker = GetLoudspeaker(id);
                // Array entries use SystemGroupLoudSpeakerName as the name.
                resultDictionary.Add(loudspeaker.GeneratedLoudSpeakerId, loudspeaker.SystemGroupLoudSpeakerName);
            }
            return resultDictionary;
        }

        /// <summary>
        /// IsAnySystemGroupAvailable
        /// </summary>
        /// <returns></returns>
        public bool IsAnySystemGroupAvailable()
        {
            return GetSystemGroups().Any();
        }

        /// <summary>
        /// GetSystemGroupDetailsForSGF
        /// </summary>
        /// <param name="systemGroupId"></param>
        /// <param name="isMeldavel"></param>
        /// <returns></returns>
        public SgfGroupModel GetSystemGroupDetailsForSGF(string systemGroupId, out bool isMeldavel)
        {
            // Builds the group model for SGF output. isMeldavel is true when the configuration
            // counts as a distributed subwoofer system.
            var systemGroup = GetSystemGroup(systemGroupId);

            bool symmetry = systemGroup.SymmetryState;
            bool allowMixedProductTypes = systemGroup.AllowMixedProductTypes;

            // The stored configuration is a description string. It is turned into ArrayType and
            // back to its description before the check, and Type below holds the enum's name from
            // Convert.ToString.
            ArrayType configurationType = Utilities.EnumHelper.GetValueFromDescription<ArrayType>(systemGroup.Configuration);
            isMeldavel = _predictionAcousticsAPIs.IsDistributedSubwooferSystem(Utilities.EnumHelper.GetEnumDescription(configurationType));

            // The mix type is taken from isMeldavel and AllowMixedProductTypes, as set out in
            // GetMixTypes.
            MixTypes mixType = GetMixTypes(isMeldavel, allowMixedProductTypes);

            ProductType productType = GetProductType(systemGroup.LoudSpeakerSystemId);

            // SymmetryState true maps to InsideOut and false maps to Off.
            return new SgfGroupModel
            {
                Guid = systemGroup.Guid,
                Id = systemGroupId,
                Name = systemGroup.SystemGroupName,
                Color = systemGroup.Color,
                Symmetry = symmetry ? Symmetry.InsideOut : Symmetry.Off,
                MixTypes = mixType,
                ProductType = productType,
                NoOfContainers = systemGroup.NoOfLoudSpeakers,
                Type = Convert.ToString(configurationType),
                ArrayId = systemGroup.LoudSpeakerSystemId,
                Gain = isMeldavel ? systemGroup.LoudSpeakerDTO[0].InputGain : 0.00,
                Delay = isMeldavel ? systemGroup.LoudSpeakerDTO[0].Delay : 0.00
            };
        }

        /// <summary>
        /// Takes the first space-separated word of the series name, strips its digits and parses
        /// the rest as ProductType. For example, "Ab12 Cd" gives "Ab". If the parse fails, TryParse
        /// leaves the default value (0). The parse is case-sensitive.
        /// </summary>
        private ProductType GetProductType(string loudSpeakerSystemId)
        {
            string seriesName = _predictionAcousticsAPIs.GetSeriesNameByArrayId(loudSpeakerSystemId);
            string[] seriesNameParts = seriesName.Split(' ');
            string productType = seriesNameParts.FirstOrDefault();
            string productTypeAlphabetsOnly = Regex.Replace(productType, @"\d", "");
            System.Enum.TryParse(productTypeAlphabetsOnly, out ProductType productTypeEnum);
            return productTypeEnum;
        }

        /// <summary>
        /// Not Meldavel gives Unknown whatever allowMixTypes is. Meldavel gives NotAllowed or
        /// Allowed according to allowMixTypes.
        /// </summary>
        private MixTypes GetMixTypes(bool isMeldavel, bool allowMixTypes)
        {
            if (!isMeldavel)
            {
                return MixTypes.Unknown;
            }

            if (!allowMixTypes)
            {
                return MixTypes.NotAllowed;
            }

            return MixTypes.Allowed;
        }

        /// <summary>
        /// UpdateAcousticUnitCircuitGroup
        /// </summary>
        /// <param name="acousticUnitCircuitGroups"></param>
        public void UpdateAcousticUnitCircuitGroup(List<AcousticUnitCircuitGroupModel> acousticUnitCircuitGroups)
        {
            // Inserts or updates one entry per input, keyed by UniqueMechanicalId and then
            // AcousticUnitId.
            foreach (AcousticUnitCircuitGroupModel acousticUnitCircuitGroup in acousticUnitCircuitGroups)
            {
                List<AcousticUnitCircuitGroupModel> acousticUnitCircuitGroupInStore = GetCircuitGroupInfo(acousticUnitCircuitGroup.UniqueMechanicalId);
                // The null-conditional makes a missing store list behave like an entry that was
                // not found, so the input is inserted.
                AcousticUnitCircuitGroupModel circuitGroup = acousticUnitCircuitGroupInStore?.FirstOrDefault(x => x.AcousticUnitId.Equals(acousticUnitCircuitGroup.AcousticUnitId));
                if (circuitGroup != null)
                {
                    // An update copies only the circuit id, name and colour. ProductId and
                    // Position are set only when a new entry is created.
                    circuitGroup.CircuitId = acousticUnitCircuitGroup.CircuitId;
                    circuitGroup.CircuitName = acousticUnitCircuitGroup.CircuitName;
                    circuitGroup.Color = acousticUnitCircuitGroup.Color;
                }
                else
                {
                    AcousticUnitCircuitGroupModel newObject = new AcousticUnitCircuitGroupModel
                    {
                        AcousticUnitId = acousticUnitCircuitGroup.AcousticUnitId,
                        UniqueMechanicalId = acousticUnitCircuitGroup.UniqueMechanicalId,
                        CircuitId = acousticUnitCircuitGroup.CircuitId,
                        CircuitName = acousticUnitCircuitGroup.CircuitName,
                        Color = acousticUnitCircuitGroup.Color,
                        ProductId = acousticUnitCircuitGroup.ProductId,
                        Position = acousticUnitCircuitGroup.Position
                    };
                    AddCircuitGroupInfo(newObject);
                }
            }
        }

        /// <summary>
        /// GetMeldavelGroupIdUsingPositionId
        /// </summary>
        /// <param name="positionId"></param>
        /// <returns></returns>
        public string GetMeldavelGroupIdUsingPositionId(string positionId)
        {
            // The position id is looked up as a loudspeaker, and the group id stored on it is
            // returned.
            var systemGroup = GetLoudspeaker(positionId);
            return systemGroup.SystemGroupId;
        }


        /// <summary>
        /// AreArraysOfDifferentGroup
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public bool AreArraysOfDifferentGroup(List<string> args)
        {
            // Collects the distinct group ids of the given arrays. More than one distinct id means
            // the arrays span groups, and an empty list gives false.
            HashSet<string> groups = new();
            foreach (string arrayId in args)
            {
                var array = GetLoudspeaker(arrayId);
                groups.Add(array.SystemGroupId);
            }

            return groups.Count > 1;
        }

        /// <summary>
        /// AreArraysOfSameGroup
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public bool AreArraysOfSameGroup(List<string> args)
        {
            // Exactly one distinct group id is required, so an empty list returns false here too.
            // This method and AreArraysOfDifferentGroup can both be false, but never both true.
            HashSet<string> groups = new();
            foreach (string arrayId in args)
            {
                var array = GetLoudspeaker(arrayId);
                groups.Add(array.SystemGroupId);
            }

            return groups.Count == 1;
        }

        /// <summary>
        /// GetAxisAlignment
        /// </summary>
        /// <param name="systemGroupArrayId"></param>
        public string GetAxisAlignment(string systemGroupArrayId)
        {
            // Resolves the array's group in two lookups and returns the axis alignment stored on
            // the group.
            var groupId = GetSGIdUsingSystemGroupArrayId(systemGroupArrayId);
            SystemGroupDTO systemGroup = GetSystemGroup(groupId);
            return systemGroup.AxisAlignment;
        }

        /// <summary>
        /// GetSGIdUsingSystemGroupArrayId
        /// </summary>
        /// <param name="systemGroupArrayId"></param>
        public string GetSGIdUsingSystemGroupArrayId(string systemGroupArrayId)
        {
            var array = GetLoudspeaker(systemGroupArrayId);
            return array.SystemGroupId;
        }

        /// <summary>
        /// GetExtBarCountIfAvailable
        /// </summary>
        /// <param name="acousticUnitId"></param>
        /// <param name="uniqueMechanicalId"></param>
        public int GetExtBarCountIfAvailable(string acousticUnitId, string uniqueMechanicalId)
        {
            int extBarCount = 0;
            // Looked up by both the mechanical id and the acoustic unit id. If no configuration
            // exists, the count is 0.
            MechanicalUnitConfig mechanicalUnitConfig = GetMechanicalUnitConfig(uniqueMechanicalId, acousticUnitId);
            if (mechanicalUnitConfig != null)
            {
                extBarCount = mechanicalUnitConfig.ExtBarCount;
            }
            return extBarCount;
        }

        /// <summary>
        /// GetArrayIdsForCoverage
        /// </summary>
        /// <param name="systemGroupArrayIds"></param>
        /// <returns></returns>
        public List<string> GetArrayIdsForCoverage(IEnumerable<string> systemGroupArrayIds)
        {
            List<LoudSpeakerDTO> loudSpeakerDTOs = new();

            foreach (string id in systemGroupArrayIds)
            {
                LoudSpeakerDTO loudSpeakerDTO = GetLoudspeaker(id);
                SystemGroupDTO systemGroup = GetSystemGroup(loudSpeakerDTO.SystemGroupId);
                // Arrays in ArcDelay or ArcInterferenceBreaker groups are left out of coverage, by
                // comparison with those enums' descriptions.
                if (systemGroup.Configuration != Utilities.EnumHelper.GetEnumDescription(Configuration.ArcDelay) &&
                    systemGroup.Configuration != Utilities.EnumHelper.GetEnumDescription(Configuration.ArcInterferenceBreaker))
                {
                    loudSpeakerDTOs.Add(loudSpeakerDTO);
                }
            }

            // Of the arrays that are left, only those not muted and not hidden are returned, in
            // input order.
            List<string> arrayIds = loudSpeakerDTOs
                .Where(x => x.LoudSpeakerProperties.IsMute != ButtonState.On && !x.LoudSpeakerProperties.IsHidden)
                .Select(x => x.GeneratedLoudSpeakerId)
                .ToList();

            return arrayIds;
        }

        /// <summary>
        /// Get the array Ids which is not Muted nor Hidden.
        /// </summary>
        /// <param name="systemGroupArrayIds"></param>
        /// <returns></returns>
        public List<string> GetUnmutedAndUnhiddenArrayIds(IEnumerable<string> systemGroupArrayIds)
        {
            List<LoudSpeakerDTO> loudSpeakerDTOs = new();

            foreach (string id in systemGroupArrayIds)
            {
                // Every id is kept, including repeats, before the filter is applied.
                LoudSpeakerDTO loudSpeakerDTO = GetLoudspeaker(id);
                loudSpeakerDTOs.Add(loudSpeakerDTO);
            }

            // Keeps arrays whose mute button is not On and that are not hidden. This is the exact
            // complement of GetMutedOrHiddenArrayIds for the same input.
            List<string> arrayIds = loudSpeakerDTOs
                .Where(x => x.LoudSpeakerProperties.IsMute != ButtonState.On && !x.LoudSpeakerProperties.IsHidden)
                .Select(x => x.GeneratedLoudSpeakerId)
                .ToList();

            return arrayIds;
        }

        /// <summary>
        /// Get the array Ids which is Muted or Hidden.
        /// </summary>
        /// <param name="systemGroupArrayIds"></param>
        /// <returns></returns>
        public List<string> GetMutedOrHiddenArrayIds(IEnumerable<string> systemGroupArrayIds)
        {
            List<LoudSpeakerDTO> loudSpeakerDTOs = new();

            foreach (string id in systemGroupArrayIds)
            {
                LoudSpeakerDTO loudSpeakerDTO = GetLoudspeaker(id);
                loudSpeakerDTOs.Add(loudSpeakerDTO);
            }

            // Keeps arrays that are muted or hidden, in input order. Together with
            // GetUnmutedAndUnhiddenArrayIds this splits the input into two parts.
            List<string> arrayIds = loudSpeakerDTOs
                .Where(x => x.LoudSpeakerProperties.IsMute == ButtonState.On || x.LoudSpeakerProperties.IsHidden)
                .Select(x => x.GeneratedLoudSpeakerId)
                .ToList();

            return arrayIds;
        }
        #endregion
    }
}
