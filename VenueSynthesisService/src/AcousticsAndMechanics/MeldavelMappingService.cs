using Newtonsoft.Json;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using Utilities;
using VenueSynthesisDataAccess.Interfaces.Acoustics2D;
using VenueSynthesisService.Interfaces;
using CommonSgfEnums;
using System.Linq;
using System.Reflection;
using static Infrastructure.AcousticStateSettings;
using PredictionDTO.RequestsDTO;

namespace VenueSynthesisService.AcousticsAndMechanics
{
    /// <summary>
    /// Service class responsible for MELDAVEL mapping operations and settings.
    /// </summary>
    public class MeldavelMappingService : IMeldavelMappingService
    {
        private readonly IMeldavelMappingDataAccess _meldavelMappingDataAccess;
        private readonly IMechanicsService _mechanicsService;
        private readonly IArraySystemsService _arraySystemsService;
        private readonly INewArrayLoaderService _newArrayLoaderService;
        /// <summary>
        /// Degrees-to-radians factor, about pi/180.
        /// </summary>
        const double _degToRad = 0.01745329;

        /// <summary>
        /// Initializes a new instance of the <see cref="MeldavelMappingService"/> class.
        /// </summary>
        /// <param name="meldavelMappingDataAccess">The data access object for MELDAVEL mapping settings.</param>
        public MeldavelMappingService(IMeldavelMappingDataAccess meldavelMappingDataAccess, IMechanicsService mechanicsService,
            IArraySystemsService arraySystemsService, INewArrayLoaderService newArrayLoaderService)
        {
            _meldavelMappingDataAccess = meldavelMappingDataAccess;
            _mechanicsService = mechanicsService;
            _arraySystemsService = arraySystemsService;
            _newArrayLoaderService = newArrayLoaderService;
        }

        /// <summary>
        /// Retrieves settings related to MELDAVEL mapping.
        /// </summary>
        /// <returns>An instance of SPLSettingsDTO containing the settings.</returns>
        public SPLSettingsDTO GetMeldavelMappingSettings()
        {
            return _meldavelMappingDataAccess.GetMeldavelMappingSettings();
        }

        /// <summary>
        /// Sets settings related to MELDAVEL mapping.
        /// </summary>
        /// <param name="directSPLSettingsDTO">The settings to be applied.</param>
        public void SetMeldavelMappingSettings(SPLSettingsDTO directSPLSettingsDTO)
        {
            try
            {
                _meldavelMappingDataAccess.SetMeldavelMappingSettings(directSPLSettingsDTO);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// Gets a value indicating whether the MELDAVEL mapping should be automatically calculated.
        /// </summary>
        /// <returns>True if the MELDAVEL mapping should be automatically calculated; otherwise, false.</returns>
        public bool GetAutoCalculate()
        {
            return _meldavelMappingDataAccess.GetAutoCalculate();
        }

        /// <summary>
        /// Sets the planes for mapping and their related options.
        /// </summary>
        /// <param name="body">The JSON data representing the planes and their options.</param>
        public void SetMapPlanes(string body)
        {
            try
            {
                // Deserialize the JSON data to get the planes and their options.
                var planesSplOptions = JsonConvert.DeserializeObject<PlanesSPLOptionsDTO>(body);
                _meldavelMappingDataAccess.SetMapPlanes(planesSplOptions.IncludeAudiance, planesSplOptions.IncludeVirtual,
                    planesSplOptions.IncludeArchitecture);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// Retrieves the planes and their options for mapping.
        /// </summary>
        /// <returns>The planes and their options.</returns>
        public PlanesSPLOptionsDTO GetMapPlanes()
        {
            return _meldavelMappingDataAccess.GetMapPlanes();
        }

        /// <summary>
        /// Calculates the delay for MELDAVEL based on cabinet coverage angle.
        /// </summary>
        /// <param name="coverageAngle">The coverage angle of the cabinet.</param>
        /// <returns>The system group ID of the MELDAVEL.</returns>
        public string CalculateDelay(int coverageAngle)
        {
            var systemGroupId = ActiveMeldavelSystemGroupId;
            try
            {
                double Distance, meldavel_coordinare_y, Distance_min;
                float speedOfSound = 343;
                int i = 0;
                List<UnitsRelativeAcoustics>? relativeAcoustics = default;
                List<string> arrayIds = _meldavelMappingDataAccess.GetArrayIdsInOrder(systemGroupId);
                Dictionary<string, double> meldavelCabinetRelativePositions;
                var hasSingleArrayInRowOrientation = HasSingleArrayInRowOrientation(arrayIds);
                // A single array in row orientation takes its cabinet offsets from locally held
                // cabinet data and fills relativeAcoustics. Any other layout uses one offset per
                // array.
                if (hasSingleArrayInRowOrientation)
                {
                    //No need to fetch array properties from ACE, just cabinet details used from LocalArrayDTOCollection
                    meldavelCabinetRelativePositions = _meldavelMappingDataAccess.GetMeldavelCabinetsPositions(arrayIds[0], out relativeAcoustics);
                }
                else
                {
                    var loudspeakerDTOs = _arraySystemsService.GetLoudSpeakerDTOs(arrayIds);
                    meldavelCabinetRelativePositions = _meldavelMappingDataAccess.GetMeldavelPositions(arrayIds, loudspeakerDTOs);
                }

                List<double> cabDelays = new List<double>();

                // Max throws on an empty position map, and the outer catch then leaves every delay
                // unchanged.
                double Depth_max = meldavelCabinetRelativePositions.Values.Max();

                double radInitAngl = coverageAngle / 2.0;

                // A coverage angle of 0 divides by zero here, giving an infinite radius and NaN
                // delays, which are later replaced by 0.
                Distance_min = Depth_max / Math.Sin(radInitAngl * _degToRad);
                double Distance_max = 0;

                foreach (var cab in meldavelCabinetRelativePositions)
                {
                    meldavel_coordinare_y = cab.Value;

                    // An offset larger than the radius makes the square root NaN, which is cleared
                    // to 0 further down.
                    Distance = (float)(Distance_min - Math.Sqrt(Distance_min * Distance_min - meldavel_coordinare_y * meldavel_coordinare_y));
                    cabDelays.Add((1000 * Distance) / speedOfSound);

                    // Despite its name, Distance_max tracks the minimum delay in milliseconds, so
                    // subtracting it leaves the nearest cabinet at 0.
                    if (i == 0)
                        Distance_max = cabDelays[0];
                    else if (Distance_max > cabDelays[i])
                        Distance_max = cabDelays[i];

                    i++;
                }
                for (int z = 0; z < cabDelays.Count; z++)
                {
                    cabDelays[z] = cabDelays[z] - Distance_max;
                    cabDelays[z] = double.IsNaN(cabDelays[z]) ? 0 : cabDelays[z];
                }

                // The delays line up with the cabinets by the dictionary's enumeration order,
                // which must match the order of arrayIds or units.
                if (hasSingleArrayInRowOrientation)
                {
                    ApplyDelayToCabinets(arrayIds[0], cabDelays, relativeAcoustics);
                }
                else
                {
                    ApplyDelayToCabinets(arrayIds, cabDelays);
                }
                ApplyCoverageAngleToMeldavel(systemGroupId, coverageAngle);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
            return systemGroupId;
        }

        /// <summary>
        /// Checks if the given system group array IDs represent a single array in a row orientation.
        /// </summary>
        /// <param name="systemGroupArrayIds">The system group array IDs to check.</param>
        /// <returns>True if the array has a single array in a row orientation; otherwise, false.</returns>
        private bool HasSingleArrayInRowOrientation(List<string> systemGroupArrayIds)
        {
            if (systemGroupArrayIds.Count == 1)
            {
                return _arraySystemsService.GetMeldavelOrientation
                    (systemGroupArrayIds[0]).Equals(SubWooferOrientation.Row);
            }
            return false;
        }

        /// <summary>
        /// Applies the specified coverage angle to MELDAVEL.
        /// </summary>
        /// <param name="meldavelSystemGroupId">The ID of the MELDAVEL system group.</param>
        /// <param name="coverageAngle">The coverage angle to apply.</param>
        private void ApplyCoverageAngleToMeldavel(string meldavelSystemGroupId, int coverageAngle)
        {
            _meldavelMappingDataAccess.ApplyCoverageAngleToMeldavel(meldavelSystemGroupId, coverageAngle);
        }

        /// <summary>
        /// Applies the specified delays to cabinets based on their system group array IDs.
        /// </summary>
        /// <param name="systemGroupArrayIds">The system group array IDs of the cabinets.</param>
        /// <param name="delays">The delays to be applied to the cabinets.</param>
        private void ApplyDelayToCabinets(List<string> systemGroupArrayIds, List<double> delays)
        {
            List<string> uniqueMechanicalIds = new List<string>();
            foreach (var systemGroupArrayId in systemGroupArrayIds)
            {
                uniqueMechanicalIds.Add(_mechanicsService.GetUniqueMechanicalId(systemGroupArrayId));
            }

            _meldavelMappingDataAccess.ApplyDelayToCabinets(uniqueMechanicalIds, delays);
            _newArrayLoaderService.UpdateCabinetDelayInLocalArrayDTOCollection(systemGroupArrayIds, delays);
        }

        /// <summary>
        /// Applies the specified delay to the cabinet.
        /// </summary>
        /// <param name="systemGroupArrayId">The ID of the system group array.</param>
        /// <param name="delays">The delay value to be applied.</param>
        /// <param name="units">Units Relative Acoustics</param>
        private void ApplyDelayToCabinets(string systemGroupArrayId, List<double> delays, List<UnitsRelativeAcoustics> units)
        {
            string uniqueMechanicalId = _mechanicsService.GetUniqueMechanicalId(systemGroupArrayId);
            _meldavelMappingDataAccess.ApplyDelayToCabinets(uniqueMechanicalId, delays);
            // Indexes delays with units, so it needs at least as many delays as there are units.
            for (int i = 0; i < units.Count; i++)
                _newArrayLoaderService.UpdateCabinetDelayInLocalArrayDTOCollection(systemGroupArrayId, units[i].Id, delays[i]);
        }

        /// <summary>
        /// Resets the delay for the MELDAVEL system and returns the system group ID.
        /// </summary>
        /// <param name="coverageAngle">The coverage angle of the MELDAVEL.</param>
        /// <returns>The system group ID of the MELDAVEL.</returns>
        public string ResetDelay(int coverageAngle)
        {
            var systemGroupId = ActiveMeldavelSystemGroupId;
            try
            {
                ApplyCoverageAngleToMeldavel(systemGroupId, coverageAngle);
                List<string> cabinetIds = _arraySystemsService.GetLoudspeakerIdsInSystemGroup(systemGroupId);

                List<double> cabDelays = new List<double>();
                // Zeroed delays, one for each loudspeaker in the group. The coverage angle is
                // still stored even though the delays are cleared.
                cabDelays.AddRange(new double[cabinetIds.Count]);

                ApplyDelayToCabinets(cabinetIds, cabDelays);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
            return systemGroupId;
        }

        /// <summary>
        /// Resets the delay for the specified system group and returns all array IDs associated with it.
        /// </summary>
        /// <param name="systemGroupId">The system group ID.</param>
        /// <returns>A list of array IDs associated with the system group.</returns>
        public List<string> ResetDelayAndGetAllArrayIds(string systemGroupId)
        {
            List<string> cabinetIds = _arraySystemsService.GetLoudspeakerIdsInSystemGroup(systemGroupId);

            List<double> delays = new List<double>(new double[cabinetIds.Count]);
            ApplyDelayToCabinets(cabinetIds, delays);
            return cabinetIds;
        }

        public int GetCoverageAngle(string meldavelSystemGroupId)
        {
            return _meldavelMappingDataAccess.GetCoverageAngle(meldavelSystemGroupId);
        }

        public string GetSystemGroupNameFromId(string systemGroupId)
        {
            return _arraySystemsService.GetSystemGroupNameFromId(systemGroupId);
        }

        public void SetIsMeldavel2dMappingCleared(bool value)
        {
            _meldavelMappingDataAccess.SetIsMeldavel2dMappingCleared(value);
        }

        public bool GetIsMeldavelSelected()
        {
            return _meldavelMappingDataAccess.GetIsMeldavelSelected();
        }

        public void SetIsMeldavelSelected(bool value)
        {
            _meldavelMappingDataAccess.SetIsMeldavelSelected(value);
        }
    }


}
