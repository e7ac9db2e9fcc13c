/*
 * Copies the per-array data held by ILoudspeakersDataAccess from one array to another, and edits a
 * few naming, boundary and castor fields. The Get methods read the records kept under a
 * UniqueMechanicalId. They return them as an input model (MeInputModel), an output model
 * (MeOutputModel), presets and circuit groups. Most Add methods take such records, clone each
 * item, stamp the new array's UniqueMechanicalId on the clone and hand the new set to the store.
 * The Update methods fetch a system group, loudspeaker or array definition by id and assign the
 * value on the returned object, silently skipping a null lookup. The only state is the injected
 * data-access object, which every public method goes through.
 */
using System;
using System.Collections.Generic;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Mechanics;
using VenueSynthesisDataAccess.Interfaces.Acoustics;

namespace VenueSynthesisDataAccess.Acoustics.Loudspeakers
{
    public class LoudSpeakerGeneralDataAccess : ILoudspeakerGeneralDataAccess
    {
        private readonly ILoudspeakersDataAccess _loudspeakersDataAccess;

        public LoudSpeakerGeneralDataAccess(ILoudspeakersDataAccess acousticsDataAccess)
        {
            this._loudspeakersDataAccess = acousticsDataAccess;
        }


        /// <summary>
        /// The name is assigned on the DTO returned by GetSystemGroup and no save call follows; an
        /// unknown id leaves everything unchanged.
        /// </summary>
        public void UpdateSystemGroupName(string systemGroupId, string propertyValue)
        {
            SystemGroupDTO systemGroupDTO = this._loudspeakersDataAccess.GetSystemGroup(systemGroupId);

            if (systemGroupDTO != null)
            {
                systemGroupDTO.SystemGroupName = propertyValue;
            }
        }

        /// <summary>
        /// The id is used to look up a loudspeaker DTO, and its SystemGroupLoudSpeakerName is the
        /// field that changes; a null lookup is ignored.
        /// </summary>
        public void UpdateArrayName(string systemGroupArrayId, string propertyValue)
        {
            LoudSpeakerDTO systemGroupLoudspeakerDTO = this._loudspeakersDataAccess.GetLoudspeaker(systemGroupArrayId);

            if (systemGroupLoudspeakerDTO != null)
            {
                systemGroupLoudspeakerDTO.SystemGroupLoudSpeakerName = propertyValue;
            }
        }

        /// <summary>
        /// The boundary is kept in two places, the loudspeaker DTO and the array definition, both
        /// found by the same id. Each is updated on its own, so a missing one does not stop the
        /// other from being set.
        /// </summary>
        public void UpdateBoundaryPlanePosition(string systemGroupArrayId, string propertyValue)
        {
            LoudSpeakerDTO systemGroupLoudspeakerDTO = this._loudspeakersDataAccess.GetLoudspeaker(systemGroupArrayId);
            if (systemGroupLoudspeakerDTO != null)
            {
                systemGroupLoudspeakerDTO.Boundary = propertyValue;
            }

            ArrayDefinition arrayDefinition = this._loudspeakersDataAccess.GetArrayDefinition(systemGroupArrayId);
            if (arrayDefinition != null)
            {
                arrayDefinition.Boundary = propertyValue;
            }
        }

        /// <summary>
        /// Follows UpdateBoundaryPlanePosition for the offset: the loudspeaker stores it as Offset,
        /// the array definition as BoundaryOffset.
        /// </summary>
        public void UpdateBoundaryPlaneOffset(string systemGroupArrayId, double boundaryPlaneOffset)
        {
            LoudSpeakerDTO systemGroupLoudspeakerDTO = this._loudspeakersDataAccess.GetLoudspeaker(systemGroupArrayId);

            if (systemGroupLoudspeakerDTO != null)
            {
                systemGroupLoudspeakerDTO.Offset = boundaryPlaneOffset;
            }

            ArrayDefinition arrayDefinition = this._loudspeakersDataAccess.GetArrayDefinition(systemGroupArrayId);
            if (arrayDefinition != null)
            {
                arrayDefinition.BoundaryOffset = boundaryPlaneOffset;
            }
        }

        /// <summary>
        /// This method has no null check, so a null list throws in the foreach. An empty list still
        /// reaches AddPresetsAndCircuitGroups as an empty list.
        /// </summary>
        public void AddAmplificationSection(List<PresetsAndCircuitGroup> lastAddedPresetsAndCircuitGroup, string newArrayUniqueMechId)
        {
            List<PresetsAndCircuitGroup> PresetAndCGGroup = new List<PresetsAndCircuitGroup>();

            foreach (PresetsAndCircuitGroup presetAndCG in lastAddedPresetsAndCircuitGroup)
            {
                // Each item is cloned so the source array's records are left as they were; only
                // UniqueMechanicalId is changed, tying the copy to the new array.
                PresetsAndCircuitGroup newPresetAndCG = (PresetsAndCircuitGroup)presetAndCG.Clone();
                newPresetAndCG.UniqueMechanicalId = newArrayUniqueMechId;
                PresetAndCGGroup.Add(newPresetAndCG);
            }

            this._loudspeakersDataAccess.AddPresetsAndCircuitGroups(PresetAndCGGroup);
        }

        /// <summary>
        /// Single-object form of the clone-and-restamp pattern; a null source adds nothing.
        /// </summary>
        public void AddArrayStatistics(OtherDetails lastAddedArrayStatistics, string newArrayUniqueMechId)
        {
            if (lastAddedArrayStatistics != null)
            {
                OtherDetails ArrayStatistics = (OtherDetails)lastAddedArrayStatistics.Clone();
                ArrayStatistics.UniqueMechanicalId = newArrayUniqueMechId;

                this._loudspeakersDataAccess.AddArrayStatistics(ArrayStatistics, newArrayUniqueMechId);
            }
        }

        /// <summary>
        /// Copies the acoustic relative units of the source array to the new id; a null list adds
        /// nothing.
        /// </summary>
        public void AddUnitsRelative(List<UnitsRelativeAcoustics> lastAddedUnitsRelative, string newArrayUniqueMechId)
        {
            if (lastAddedUnitsRelative != null)
            {
                List<UnitsRelativeAcoustics> newUnitsRelativeAcoustics = new List<UnitsRelativeAcoustics>();

                foreach (UnitsRelativeAcoustics unit in lastAddedUnitsRelative)
                {
                    UnitsRelativeAcoustics newUnit = (UnitsRelativeAcoustics)unit.Clone();
                    newUnit.UniqueMechanicalId = newArrayUniqueMechId;
                    // Delay and Gain of each copy are reset to 0 rather than carried over from the
                    // source array; every other field comes from the clone.
                    newUnit.Delay = 0.00;
                    newUnit.Gain = 0.00;
                    newUnitsRelativeAcoustics.Add(newUnit);
                }
                // The store call takes the id first and the list second, the reverse of
                // AddPresetsAndCircuitGroups and AddMechanicalUnitConfig.
                this._loudspeakersDataAccess.AddUnitsRelativeAcoustics(newArrayUniqueMechId, newUnitsRelativeAcoustics);
            }
        }

        /// <summary>
        /// Same clone-and-restamp pattern for mechanical relative units, with no values reset.
        /// </summary>
        public void AddUnitsRelativeMechanical(List<UnitsRelativeMechanical> lastAddedUnitsRelativeMechanical, string newArrayUniqueMechId)
        {
            if (lastAddedUnitsRelativeMechanical != null)
            {
                List<UnitsRelativeMechanical> newUnitsRelativeMechanical = new List<UnitsRelativeMechanical>();

                foreach (UnitsRelativeMechanical lastAdded in lastAddedUnitsRelativeMechanical)
                {
                    UnitsRelativeMechanical newlyAdded = (UnitsRelativeMechanical)lastAdded.Clone();
                    newlyAdded.UniqueMechanicalId = newArrayUniqueMechId;
                    newUnitsRelativeMechanical.Add(newlyAdded);
                }

                this._loudspeakersDataAccess.AddUnitsRelativeMechanical(newArrayUniqueMechId,
                    newUnitsRelativeMechanical);
            }
        }

        /// <summary>
        /// Unlike the other Add methods, the caller's items are passed through without cloning and
        /// without setting UniqueMechanicalId; the id goes along as a separate argument.
        /// </summary>
        public void AddFrameUnitsOutput(List<MechanicalUnitOutput> frameUnits, string newArrayUniqueMechId)
        {
            this._loudspeakersDataAccess.AddFrameUnitsOutput(frameUnits, newArrayUniqueMechId);
        }

        /// <summary>
        /// The clone gets two ids: the unique mechanical id and a numeric MechanicalArrayId taken
        /// from newSystemGroupArrayId.
        /// </summary>
        public void AddArrayInputsMechanical(ArrayInputsMechanical lastAddedArrayInputsMechanical, string newSystemGroupArrayId, string newArrayUniqueMechId)
        {
            if (lastAddedArrayInputsMechanical != null)
            {
                ArrayInputsMechanical newArrayInputsMechanical = (ArrayInputsMechanical)lastAddedArrayInputsMechanical.Clone();
                newArrayInputsMechanical.UniqueMechanicalId = newArrayUniqueMechId;
                // The number is the text between the first and second underscore: "a_7" gives 7,
                // and "a_7_2" also gives 7. An id with no underscore throws
                // IndexOutOfRangeException, a non-numeric part throws FormatException, and a value
                // beyond int range throws OverflowException.
                newArrayInputsMechanical.MechanicalArrayId = Convert.ToInt32(newSystemGroupArrayId.Split('_')[1]);

                this._loudspeakersDataAccess.AddArrayInputsMechanical(newArrayInputsMechanical, newArrayUniqueMechId);
            }
        }

        /// <summary>
        /// Frame options are copied as one object; a null source adds nothing.
        /// </summary>
        public void AddArrayFrameOptions(ArrayFrameOptionsDTO lastAddedFrameOptions, string newArrayUniqueMechId)
        {
            if (lastAddedFrameOptions != null)
            {
                ArrayFrameOptionsDTO newArrayFrameOptions = (ArrayFrameOptionsDTO)lastAddedFrameOptions.Clone();
                newArrayFrameOptions.UniqueMechanicalId = newArrayUniqueMechId;

                this._loudspeakersDataAccess.AddArrayFrameOptions(newArrayFrameOptions, newArrayUniqueMechId);
            }
        }

        /// <summary>
        /// Copies the unit configurations of the source array to the new id; a null list adds
        /// nothing, while an empty list adds an empty set.
        /// </summary>
        public void AddMechanicalUnitConfig(List<MechanicalUnitConfig> lastAddedMechanicalUnitConfigs, string newArrayUniqueMechId)
        {
            if (lastAddedMechanicalUnitConfigs != null)
            {
                List<MechanicalUnitConfig> newMechanicalUnitConfigs = new List<MechanicalUnitConfig>();

                foreach (MechanicalUnitConfig lastAdded in lastAddedMechanicalUnitConfigs)
                {
                    MechanicalUnitConfig newlyAdded = lastAdded.Clone();
                    newlyAdded.UniqueMechanicalId = newArrayUniqueMechId;
                    newMechanicalUnitConfigs.Add(newlyAdded);
                }

                this._loudspeakersDataAccess.AddMechanicalUnitConfig(newMechanicalUnitConfigs, newArrayUniqueMechId);
            }
        }

        /// <summary>
        /// Same pattern for mechanical unit inputs; the store method called is
        /// AddMechanicalUnitInputToME.
        /// </summary>
        public void AddMechanicalUnitsInputToME(List<MechanicalUnitsInputToME> lastAddedMechanicalUnitsInputs, string newArrayUniqueMechId)
        {
            if (lastAddedMechanicalUnitsInputs != null)
            {
                List<MechanicalUnitsInputToME> newMechanicalUnitsInputs = new List<MechanicalUnitsInputToME>();

                foreach (MechanicalUnitsInputToME lastAdded in lastAddedMechanicalUnitsInputs)
                {
                    MechanicalUnitsInputToME newlyAdded = lastAdded.Clone();
                    newlyAdded.UniqueMechanicalId = newArrayUniqueMechId;
                    newMechanicalUnitsInputs.Add(newlyAdded);
                }

                this._loudspeakersDataAccess.AddMechanicalUnitInputToME(newMechanicalUnitsInputs, newArrayUniqueMechId);
            }
        }

        /// <summary>
        /// Same pattern for acoustic unit inputs, passed to AddAcousticsUnitInputToME.
        /// </summary>
        public void AddAcousticUnitsInputToME(List<AcousticUnitsInputToME> lastAddedAcousticUnitsInputs, string newArrayUniqueMechId)
        {
            if (lastAddedAcousticUnitsInputs != null)
            {
                List<AcousticUnitsInputToME> newAcousticUnitsInputs = new List<AcousticUnitsInputToME>();

                foreach (AcousticUnitsInputToME lastAdded in lastAddedAcousticUnitsInputs)
                {
                    AcousticUnitsInputToME newlyAdded = (AcousticUnitsInputToME)lastAdded.Clone();
                    newlyAdded.UniqueMechanicalId = newArrayUniqueMechId;
                    newAcousticUnitsInputs.Add(newlyAdded);
                }

                this._loudspeakersDataAccess.AddAcousticsUnitInputToME(newAcousticUnitsInputs, newArrayUniqueMechId);
            }
        }

        /// <summary>
        /// Same pattern for circuit group info; as with AddUnitsRelative, the store takes the id
        /// before the list.
        /// </summary>
        public void AddCircuitGroupInfo(List<AcousticUnitCircuitGroupModel> lastAddedAddedCGInfo, string newArrayUniqueMechId)
        {
            if (lastAddedAddedCGInfo != null)
            {
                List<AcousticUnitCircuitGroupModel> newCGInfo = new List<AcousticUnitCircuitGroupModel>();

                foreach (AcousticUnitCircuitGroupModel lastAdded in lastAddedAddedCGInfo)
                {
                    AcousticUnitCircuitGroupModel newlyAdded = (AcousticUnitCircuitGroupModel)lastAdded.Clone();
                    newlyAdded.UniqueMechanicalId = newArrayUniqueMechId;
                    newCGInfo.Add(newlyAdded);
                }

                this._loudspeakersDataAccess.AddCircuitGroupInfo(newArrayUniqueMechId, newCGInfo);
            }
        }

        /// <summary>
        /// Gathers five input record sets stored under the id into one model; each field is
        /// whatever the store returns for that id. These map to AddAcousticUnitsInputToME,
        /// AddMechanicalUnitsInputToME, AddMechanicalUnitConfig, AddArrayFrameOptions and
        /// AddArrayInputsMechanical, so each part read here can be fed back for a new array.
        /// </summary>
        public MeInputModel GetMeInputs(string lastAddedArrayUniqueMechId)
        {
            MeInputModel meInputModel = new MeInputModel();
            meInputModel.AcousticUnitsInputs = this._loudspeakersDataAccess.GetAcousticsUnitInputToME(lastAddedArrayUniqueMechId);
            meInputModel.MechanicalUnitsInputs = this._loudspeakersDataAccess.GetMechanicalUnitInputToME(lastAddedArrayUniqueMechId);
            meInputModel.MechanicalUnitConfigs = this._loudspeakersDataAccess.GetMechanicalUnitConfig(lastAddedArrayUniqueMechId);
            meInputModel.FrameOptions = this._loudspeakersDataAccess.GetArrayFrameOptions(lastAddedArrayUniqueMechId);
            meInputModel.ArrayInputsMechanical = this._loudspeakersDataAccess.GetArrayInputsMechanical(lastAddedArrayUniqueMechId);
            return meInputModel;
        }

        /// <summary>
        /// Output counterpart of GetMeInputs. Its four parts map to AddArrayStatistics,
        /// AddUnitsRelative, AddUnitsRelativeMechanical and AddFrameUnitsOutput.
        /// </summary>
        public MeOutputModel GetMeOputputs(string lastAddedArrayUniqueMechId)
        {
            MeOutputModel meOutputModel = new MeOutputModel();
            meOutputModel.ArrayStatistics = this._loudspeakersDataAccess.GetArrayStatistics(lastAddedArrayUniqueMechId);
            meOutputModel.UnitsRelative = this._loudspeakersDataAccess.GetUnitsRelativeAcoustics(lastAddedArrayUniqueMechId);
            meOutputModel.UnitsRelativeMechanical = this._loudspeakersDataAccess.GetUnitsRelativeMechanical(lastAddedArrayUniqueMechId);
            meOutputModel.FrameUnitsOutput = this._loudspeakersDataAccess.GetFrameUnitsMEOutput(lastAddedArrayUniqueMechId);
            return meOutputModel;
        }

        public List<PresetsAndCircuitGroup> GetPresetAndCg(string lastAddedArrayUniqueMechId)
        {
            return this._loudspeakersDataAccess.GetPresetsAndCircuitGroupsUsingUniqueMechId(lastAddedArrayUniqueMechId);
        }

        public List<AcousticUnitCircuitGroupModel> GetCircuitGroupInfo(string lastAddedArrayUniqueMechId)
        {
            return this._loudspeakersDataAccess.GetCircuitGroupInfo(lastAddedArrayUniqueMechId);
        }

        /// <summary>
        /// Returns true and sets axisAlignment when the group exists; otherwise returns false and
        /// leaves the caller's value untouched.
        /// </summary>
        public bool GetSystemGroupAxisAlignment(string systemGroupId, ref string axisAlignment)
        {
            SystemGroupDTO systemGroup = this._loudspeakersDataAccess.GetSystemGroup(systemGroupId);
            if (systemGroup != null)
            {
                axisAlignment = systemGroup.AxisAlignment;
                return true;
            }
            return false;
        }

        public List<UnitsRelativeMechanical> GetUnitsRelativeMechanical(string currentUniqueMechanicalId)
        {
            return this._loudspeakersDataAccess.GetUnitsRelativeMechanical(currentUniqueMechanicalId);
        }

        /// <summary>
        /// Sets IsCasterAdded on the group that is found; an unknown id is ignored.
        /// </summary>
        public void UpdateRearCastor(string systemGroupId, bool isRearCastorAdded)
        {
            SystemGroupDTO systemGroup = this._loudspeakersDataAccess.GetSystemGroup(systemGroupId);
            if (systemGroup != null)
            {
                systemGroup.IsCasterAdded = isRearCastorAdded;
            }
        }
    }
}
