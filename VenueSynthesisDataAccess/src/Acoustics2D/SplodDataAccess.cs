/*
 * Holds SPL-versus-distance settings per system group array ID in the shared SplodSettingsDto
 * dictionary. SetSplvsDistanceSettings stores the passed DTO on first sight, and otherwise copies
 * frequency type, range and per-frequency values into the stored object. The two narrower setters
 * change only an existing entry. Reads return clones, or null and a default type of 1 when the ID
 * has none.
 */
using Infrastructure;
using PredictionDTO.AcousticsDTO;
using System.Collections.Generic;
using VenueSynthesisData;
using VenueSynthesisDataAccess.Interfaces.Acoustics2D;

namespace VenueSynthesisDataAccess.Acoustics2D
{
    public class SplodDataAccess : ISplodDataAccess
    {
        /// <summary>
        /// Shared store whose SplodSettingsDto dictionary each method reads or changes.
        /// </summary>
        private readonly IAcoustic2dData _acoustic2DData;

        
        #region CTOR
        public SplodDataAccess(IAcoustic2dData acoustic2DData)
        {
            _acoustic2DData = acoustic2DData;
        }
        #endregion

        public void ClarSplodData()
        {
            // Removes the settings of every array.
            _acoustic2DData.SplodSettingsDto.Clear();
        }

        public void SetFrequencyRangeSettings(
            SPLvsDistanceSettingsBase splvsDistanceSettingsBase)
        {
            // Unknown IDs are ignored; only type and min/max are copied, individual frequencies
            // stay as stored.
            if (_acoustic2DData.SplodSettingsDto.TryGetValue(splvsDistanceSettingsBase.SystemGroupArrayId,
                    out var surfaceSettings))
            {
                surfaceSettings.FrequencyType = splvsDistanceSettingsBase.FrequencyType;
                surfaceSettings.MinFrequency = splvsDistanceSettingsBase.MinFrequency;
                surfaceSettings.MaxFrequency = splvsDistanceSettingsBase.MaxFrequency;
            }
        }

        /// <summary>
        /// Returns an empty list whatever the input.
        /// </summary>
        public List<SplodIndividualFrequnciesOutParams> SetInduvidualFrequencySettings(
            SPLvsDistanceSettingsDTO splvsDistanceSettingsDTO)
        {
            if (_acoustic2DData.SplodSettingsDto.TryGetValue(splvsDistanceSettingsDTO.SystemGroupArrayId,
                    out var surfaceSettings))
            {
                surfaceSettings.FrequencyType = splvsDistanceSettingsDTO.FrequencyType;
                foreach (var induvidualFrequency in splvsDistanceSettingsDTO.Frequencies)
                {
                    // Every incoming Id must already be in the stored list, since the result of
                    // Find is used without a null check.
                    var settingsInducFrequency = surfaceSettings.Frequencies.Find(x => x.Id == induvidualFrequency.Id);
                    settingsInducFrequency.Id = induvidualFrequency.Id;
                    settingsInducFrequency.Value = induvidualFrequency.Value;
                    settingsInducFrequency.IsEnabled = induvidualFrequency.IsEnabled;

                }
            }
            return new List<SplodIndividualFrequnciesOutParams>();
        }
        public void SetSplvsDistanceSettings(SPLvsDistanceSettingsDTO splvsDistanceSettings)
        {
            if (_acoustic2DData.SplodSettingsDto.TryGetValue(splvsDistanceSettings.SystemGroupArrayId,
                    out var surfaceSettings))
            {
                surfaceSettings.FrequencyType = splvsDistanceSettings.FrequencyType;
                surfaceSettings.MinFrequency = splvsDistanceSettings.MinFrequency;
                surfaceSettings.MaxFrequency = splvsDistanceSettings.MaxFrequency;

                // Copies FrequencyType again, then the per-frequency Id, Value and IsEnabled.
                SetInduvidualFrequencySettings(splvsDistanceSettings);
            }
            else
            {
                // The first call for an array stores the passed DTO itself as its entry.
                _acoustic2DData.SplodSettingsDto.TryAdd(splvsDistanceSettings.SystemGroupArrayId,
                    splvsDistanceSettings);
            }
        }

        public void RemoveSplvsDistanceSettings(string systemGroupArrayId)
        {
            _acoustic2DData.SplodSettingsDto.TryRemove(systemGroupArrayId, out _);
        }

        public int GetFrequencyType(string systemGroupArrayId)
        {
            // An array without stored settings reports type 1.
            var frequencyType = 1; //Broad band
            if (_acoustic2DData.SplodSettingsDto.TryGetValue(systemGroupArrayId, out var splosSettings))
            {
                frequencyType = splosSettings.FrequencyType;
            }
            return frequencyType;
        }

        public List<SPLvsDistanceSettingsDTO> GetSplvsDistanceSettings()
        {
            List<SPLvsDistanceSettingsDTO> splvsDistanceSettingsList =
                new List<SPLvsDistanceSettingsDTO>();
            foreach (var kvp in _acoustic2DData.SplodSettingsDto)
            {
                // Going through the per-ID overload makes each list item a clone.
                var splodSettings = GetSplvsDistanceSettings(kvp.Key);
                splvsDistanceSettingsList.Add(splodSettings);
            }

            return splvsDistanceSettingsList;
        }

        public SPLvsDistanceSettingsDTO GetSplvsDistanceSettings(string systemGroupArrayId)
        {
            SPLvsDistanceSettingsDTO SplodSettings = null;
            // Null for an unknown ID, otherwise a clone of the stored settings.
            if (_acoustic2DData.SplodSettingsDto.TryGetValue(systemGroupArrayId, out var surfaceSettings))
            {
                SplodSettings = (SPLvsDistanceSettingsDTO)surfaceSettings.Clone();
            }
            return SplodSettings;
        }
    }
}
