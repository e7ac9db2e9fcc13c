using System.Collections.Generic;
using System.Linq;
using Utilities;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using VenueSynthesisDataAccess.Interfaces.Acoustics2D;
using VenueSynthesisData;
using System;
using HelperMethods = Utilities.HelperMethods;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;

namespace VenueSynthesisDataAccess.Acoustics2D
{
    public class MeldavelMappingDataAccess : IMeldavelMappingDataAccess
    {
        #region private fields

        private readonly IAcoustic2dData _acoustic2DData;
        private readonly ILoudspeakersDataAccess _loudspeakersDataAccess;

        private bool _isMeldavelSelected;
        private bool _isMeldavel2dMappingCleared = true;

        #endregion

        #region constructor

        public MeldavelMappingDataAccess(ILoudspeakersDataAccess loudspeakersDataAccess, IAcoustic2dData acoustic2DData)
        {
            _loudspeakersDataAccess = loudspeakersDataAccess;
            _acoustic2DData = acoustic2DData;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Parameters come in audience, virtual, architecture order; keep call sites in that order,
        /// as all three are bools.
        /// </summary>
        public void SetMapPlanes(bool includeAudiance, bool includeVirtual, bool includeArchitecture)
        {
            _acoustic2DData.PlanesSPLOptionsData.IncludeVirtual      = includeVirtual;
            _acoustic2DData.PlanesSPLOptionsData.IncludeAudiance     = includeAudiance;
            _acoustic2DData.PlanesSPLOptionsData.IncludeArchitecture = includeArchitecture;
        }

        /// <summary>
        /// Returns a clone so callers cannot change the stored settings; the setter stores the
        /// given object as is.
        /// </summary>
        public SPLSettingsDTO GetMeldavelMappingSettings()
        {
            return (SPLSettingsDTO)_acoustic2DData.MeldavelMappingData.Clone();
        }

        public void SetMeldavelMappingSettings(SPLSettingsDTO directSPLSettingsDTO)
        {
            _acoustic2DData.MeldavelMappingData = directSPLSettingsDTO;
        }

        public bool GetAutoCalculate()
        {
            return _acoustic2DData.MeldavelMappingData.AutoCalculate;
        }

        public PlanesSPLOptionsDTO GetMapPlanes()
        {
            return (PlanesSPLOptionsDTO)_acoustic2DData.PlanesSPLOptionsData.Clone();
        }

        /// <summary>
        /// Default is audience planes only with auto-calculate off. Assumes the stored settings are
        /// SPLSettingsACE, or the casts throw.
        /// </summary>
        public void ResetMeldavelMappingSettings()
        {
            SetMapPlanes(true, false, false);

            _acoustic2DData.MeldavelMappingData.SignalType      = 1;
            _acoustic2DData.MeldavelMappingData.CenterFrequency = 50;
            _acoustic2DData.MeldavelMappingData.Gain            = 0;
            _acoustic2DData.MeldavelMappingData.AutoCalculate                     = false;
            _acoustic2DData.MeldavelMappingData.WeightedType    = 1;
        }

        /// <summary>
        /// delays is indexed in step with uniqueMechIds and must be at least as long; every unit of
        /// a mech ID gets the same truncated delay.
        /// </summary>
        public void ApplyDelayToCabinets(List<string> uniqueMechIds, List<double> delays)
        {
            for (var i = 0; i < uniqueMechIds.Count; i++)
            {
                var unitRelativeAcoustics = _loudspeakersDataAccess.GetUnitsRelativeAcoustics(uniqueMechIds[i]);

                foreach (var unit in unitRelativeAcoustics)
                {
                    unit.Delay = delays[i].TruncateValue();
                }
            }
        }

        /// <summary>
        /// Delays are given per unit in Position order, e.g. delays[0] goes to the lowest Position;
        /// fewer delays than units throws.
        /// </summary>
        public void ApplyDelayToCabinets(string uniqueMechId, List<double> delays)
        {
            var units = _loudspeakersDataAccess.GetUnitsRelativeAcoustics(uniqueMechId)
                                               .OrderBy(x => x.Position)
                                               .ToList();

            for (var i = 0; i < units.Count; i++)
            {
                units[i].Delay = delays[i].TruncateValue();
            }
        }

        public string GetAxisAlignment(string systemGroupId)
        {
            var systemGroup = _loudspeakersDataAccess.GetSystemGroup(systemGroupId);
            return systemGroup.AxisAlignment;
        }

        /// <summary>
        /// The centre is the sum of positions divided by the array-ID count, not the loudspeaker
        /// count, so it is only the mean when both lists have the same length; an empty ID list
        /// divides by zero. Each value is the distance from that centre, e.g. X 0 and 4 with Y 0
        /// gives a centre of 2 and distance 2 for each.
        /// </summary>
        public Dictionary<string,double> GetMeldavelPositions(List<string> systemGroupArrayIds, List<LoudSpeakerDTO> loudspeakers)
        {
            var positions = new Dictionary<string, double>();

            var maxX = loudspeakers.Select(x => x.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX).Sum() / systemGroupArrayIds.Count;
            var maxY = loudspeakers.Select(x => x.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY).Sum() / systemGroupArrayIds.Count;

            foreach (var loudspeaker in loudspeakers)
            {
                var distance = Math.Sqrt(Math.Pow(loudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX - maxX, 2)
                                       + Math.Pow(loudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY - maxY, 2));
                // Duplicate loudspeaker IDs make Add throw.
                positions.Add(loudspeaker.GeneratedLoudSpeakerId, distance);
            }

            return positions;
        }

        /// <summary>
        /// Units are sorted by ID with padded numbers so "10" sorts after "2". The empty-list case
        /// throws at units[0]. PosZ offsets X and Y equally, so each distance is |PosZ - midPosZ| *
        /// sqrt 2; e.g. PosZ 0 and 2 give a midpoint of 1 and about 1.41 for each end.
        /// </summary>
        public Dictionary<string, double> GetMeldavelCabinetsPositions(string systemGroupArrayId, out List<UnitsRelativeAcoustics> units)
        {
            var positions = new Dictionary<string, double>();

            var loudspeaker = _loudspeakersDataAccess.GetLoudspeaker(systemGroupArrayId);
            units = _loudspeakersDataAccess.GetUnitsRelativeAcoustics(loudspeaker.UniqueMechanicalId)
                                           .OrderBy(x => HelperMethods.PadNumbers(x.Id))
                                           .ToList();

            var firstUnit = units[0];
            var lastUnit = units.Last();
            var maxX = loudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX + (firstUnit.PosZ + lastUnit.PosZ) / 2;
            var maxY = loudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY + (firstUnit.PosZ + lastUnit.PosZ) / 2;

            foreach (var unit in units)
            {
                var distance = Math.Sqrt(Math.Pow(loudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX + unit.PosZ - maxX, 2)
                                       + Math.Pow(loudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY + unit.PosZ - maxY, 2));
                positions.Add(unit.Id, distance);
            }

            return positions;
        }

        public int GetCoverageAngle(string meldavelSystemGroupId)
        {
            var systemGroup = _loudspeakersDataAccess.GetSystemGroup(meldavelSystemGroupId);
            return systemGroup.CoverageAngle;
        }

        public void ApplyCoverageAngleToMeldavel(string meldavelSystemGroupId, int coverageAngle)
        {
            var systemGroup         = _loudspeakersDataAccess.GetSystemGroup(meldavelSystemGroupId);
            systemGroup.CoverageAngle = coverageAngle;
        }

        /// <summary>
        /// Orders arrays left to right by bottom X; ties keep their source order.
        /// </summary>
        public List<string> GetArrayIdsInOrder(string meldavelSystemGroupId)
        {
            var loudSpeakerDtos = _loudspeakersDataAccess.GetArraysInGroup(meldavelSystemGroupId);
            return loudSpeakerDtos
                         .OrderBy(x => x.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX)
                         .Select(x => x.GeneratedLoudSpeakerId)
                         .ToList();
        }

        /// <summary>
        /// Starts true, so mapping counts as cleared until set otherwise.
        /// </summary>
        public void SetIsMeldavel2dMappingCleared(bool value)
        {
            _isMeldavel2dMappingCleared = value;
        }

        public bool GetIsMeldavel2dMappingCleared()
        {
            return _isMeldavel2dMappingCleared;
        }

        public bool GetIsMeldavelSelected()
        {
            return _isMeldavelSelected;
        }

        public void SetIsMeldavelSelected(bool value)
        {
            _isMeldavelSelected = value;
        }

        #endregion
    }
}
