/*
 * Turns the per-unit delay and gain of MELDAVEL cabinets into flat property entries keyed by array
 * and unit. For each system group array id, AddDelayAndGainPropertiesForMeldavel resolves the
 * unique mechanical id, reads that unit's relative acoustics through GetDelayAndGainForUnits and
 * writes into the dictionary the caller owns. GetCabinetsData is a separate pass-through to the
 * data access layer.
 */
using PredictionDTO.ArrayTemplate;
using System.Collections.Generic;
using System.Linq;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using VenueSynthesisService.Interfaces;

namespace VenueSynthesisService.AcousticsAndMechanics.LoudspeakerProperties
{
    /// <summary>
    /// Reads MELDAVEL cabinet data and adds per-unit cabinet delay and gain entries to a property
    /// dictionary for display.
    /// </summary>
    public class MeldavelPropertiesService : IMeldavelPropertiesService
    {
        private readonly IMechanicsService _mechanicsService;

        private readonly ILoudspeakerPartialPropertyData _meldavelData;

        public MeldavelPropertiesService(IMechanicsService mechanicsService, ILoudspeakerPartialPropertyData meldavelData)
        {
            _mechanicsService = mechanicsService;
            _meldavelData = meldavelData;
        }
        /// <summary>
        /// Returns the data layer's result as is, which the nullable return type allows to be null.
        /// </summary>
        public List<MeldavelPropertiesModel>? GetCabinetsData(string systemGroupId)
        {
            return _meldavelData.GetMELDAVELCabinetsData(systemGroupId);
        }
        /// <summary>
        /// Keys take the form "arrayId,unitId CabinetDelay" or "arrayId,unitId MeldavelCabinetGain".
        /// Dictionary.Add throws on a delay key that already exists, while a gain key that already
        /// exists keeps its earlier value.
        /// </summary>
        public void AddDelayAndGainPropertiesForMeldavel(List<string> systemGroupArrayIds, Dictionary<string, object> properties)
        {
            foreach (string systemGroupArrayId in systemGroupArrayIds)
            {
                // Each array id maps to one mechanical id, whose units supply the entries; an
                // empty id list leaves the dictionary unchanged.
                string mechId = _mechanicsService.GetUniqueMechanicalId(systemGroupArrayId);
                List<MeldavelDelayGainModel> delayGain = GetDelayAndGainForUnits(mechId);
                foreach (MeldavelDelayGainModel unit in delayGain)
                {
                    // For array A1 and unit 3 the keys are "A1,3 CabinetDelay" and "A1,3
                    // MeldavelCabinetGain"; the values are stored as boxed doubles.
                    string delayKey = string.Join(",", new string[] { systemGroupArrayId, unit.UnitId }) + " CabinetDelay";
                    properties.Add(delayKey, unit.Delay);
                    string gainKey = string.Join(",", new string[] { systemGroupArrayId, unit.UnitId }) + " MeldavelCabinetGain";
                    if (!properties.ContainsKey(gainKey))
                    {
                        properties.Add(gainKey, unit.Gain);
                    }
                }
            }
        }
        /// <summary>
        /// Copies the Id, Delay and Gain of each relative acoustics record in the order returned;
        /// no records gives an empty list, never null.
        /// </summary>
        private List<MeldavelDelayGainModel> GetDelayAndGainForUnits(string uniqueMechanicalId)
        {
            List<MeldavelDelayGainModel> delayGain = new List<MeldavelDelayGainModel>();

            List<PredictionDTO.AcousticsDTO.UnitsRelativeAcoustics> unitRelative = _mechanicsService.GetUnitRelativesAcoustics(uniqueMechanicalId);
            foreach (PredictionDTO.AcousticsDTO.UnitsRelativeAcoustics unit in unitRelative)
            {
                MeldavelDelayGainModel pair = new MeldavelDelayGainModel();
                pair.UnitId = unit.Id;
                pair.Delay = unit.Delay;
                pair.Gain = unit.Gain;

                delayGain.Add(pair);
            }
            return delayGain;
        }
    }
    /// <summary>
    /// Flat per-unit carrier; UnitId becomes part of the property key, while Delay and Gain become
    /// the values.
    /// </summary>
    public class MeldavelDelayGainModel
    {
        public string UnitId { get; set; }
        public double Delay { get; set; }
        public double Gain { get; set; }
    }
}
