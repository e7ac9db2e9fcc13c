using System.Reflection;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Mechanics;
using PredictionSystems.Interfaces;
using Utilities;
using VenueSynthesisService.Interfaces;

namespace VenueSynthesisService.AcousticsAndMechanics
{
    public class Acoustic2DRaysService : IAcoustic2DRaysService
    {
        private readonly IMechanicalConfigurationService _mechanicalConfigurationService;
        private readonly IArraySystemsService _arraySystemsService;
        private readonly IMechanicsService _mechanicsService;
        private readonly IPredictionAccousticsAPIs _predictionAcousticsAPIs;
        private readonly ILoudSpeakerPropertiesService _loudSpeakerPropertyService;

        public Acoustic2DRaysService(IMechanicalConfigurationService mechanicalConfigurationService, IArraySystemsService arraySystemsService,
            IMechanicsService mechanicsService, IPredictionAccousticsAPIs predictionAcousticsAPIs, ILoudSpeakerPropertiesService loudSpeakerPropertyService)
        {
            _mechanicalConfigurationService = mechanicalConfigurationService;
            _arraySystemsService = arraySystemsService;
            _mechanicsService = mechanicsService;
            _predictionAcousticsAPIs = predictionAcousticsAPIs;
            _loudSpeakerPropertyService = loudSpeakerPropertyService;
        }

        /// <summary>
        /// Updates the angle values for the specified system group array ID and unit ID.
        /// </summary>
        /// <param name="systemGroupArrayId">The ID of the system group array to update.</param>
        /// <param name="unitId">The ID of the unit to update the angles for.</param>
        /// <param name="value">The angle value to update.</param>
        /// <param name="linkedSystemGroupArrayIds">A list of linked system group array IDs.</param>
        /// <returns>
        /// array data, if the update is successful; otherwise, returns an empty <see cref="ArrayDataInfo"/>.
        /// </returns>
        public ArrayDataInfo UpdateAngle(string systemGroupArrayId, string unitId, double value, out List<string> linkedSystemGroupArrayIds)
        {
            linkedSystemGroupArrayIds = null;

            try
            {
                var uniqueMechId = _mechanicsService.GetUniqueMechanicalId(systemGroupArrayId);
                linkedSystemGroupArrayIds = _arraySystemsService.GetAllSameGroupArrayIds(systemGroupArrayId);
                var configuration = _arraySystemsService.GetConfiguration(systemGroupArrayId);
                var acousticUnits = _mechanicalConfigurationService.GetAcousticUnits(uniqueMechId);
                var mechUnits = _mechanicalConfigurationService.GetUpdatableMechanicalUnits(uniqueMechId, configuration);
                var arrayId = _arraySystemsService.GetArrayIdUsingSystemGroupArrayId(systemGroupArrayId);
                var arrayAcousticUnits = _predictionAcousticsAPIs.GetAllAcousticUnitsOfArray(arrayId, configuration);
                // Point-source systems follow the suspended path; every other configuration is
                // treated as ground-stacked.
                var isSuspension = _predictionAcousticsAPIs.IsSuspendedSystem(configuration) ||
                                   _predictionAcousticsAPIs.IsPointSourceSystem(configuration);

                // Mechanical units are added to the cabinet section before the branch below,
                // because both handlers read unit order and unit types from acousticUnits.
                _loudSpeakerPropertyService.AddMechanicalUnitsForCabinetSection(acousticUnits, mechUnits, arrayAcousticUnits, arrayId, isSuspension);

                if (isSuspension)
                {
                    HandleSuspendedArrayAngleUpdate(systemGroupArrayId, value, acousticUnits, uniqueMechId, unitId);
                }
                else
                {
                    HandleGSAngleUpdate(systemGroupArrayId, value, acousticUnits, uniqueMechId, unitId);
                }

                // Linked arrays are refreshed and returned together, so one edit updates every
                // array in the same group.
                return UpdateArraysData(uniqueMechId, systemGroupArrayId, linkedSystemGroupArrayIds);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }

            return new ArrayDataInfo();
        }

        private ArrayDataInfo UpdateArraysData(string uniqueMechId, string systemGroupArrayId, List<string> linkedSystemGroupArrayIds)
        { 
            _mechanicsService.FetchAndUpdateMEData(linkedSystemGroupArrayIds, systemGroupArrayId, uniqueMechId,
                new KeyValuePair<string, string>("", ""), true, false);
            
            return _arraySystemsService.GetArraysData(linkedSystemGroupArrayIds);
        }

        /// <summary>
        /// This method will fetch the corresponding mechanical unit of the acoustic unit and updates the angle values for the corresponding mechanical unit.
        /// </summary>
        /// <param name="systemGroupArrayId">The ID of the system group array to update.</param>
        /// <param name="value">The angle value to update.</param>
        /// <param name="acousticUnits">The mechanical units to update the angle values from.</param>
        /// <param name="uniqueMechanicalId">The unique mechanical ID used for updating mechanical backend data</param>
        /// <param name="acousticUnitId">The ID of the unit to update the angles for.</param>
        private void HandleSuspendedArrayAngleUpdate(string systemGroupArrayId, double value, List<AcousticUnitModel> acousticUnits,
            string uniqueMechanicalId, string acousticUnitId)
        {
            // The first unit in a suspended array sets the whole array's vertical angle through
            // its system group instead of a splay angle.
            if (acousticUnits[0].AcousticUnitId.Equals(acousticUnitId))
            {
                var systemGroupId = _arraySystemsService.GetSGIdUsingSystemGroupArrayId(systemGroupArrayId);
                _mechanicsService.UpdateArrayVAngle(systemGroupId, value);
            }
            else if (IsAttachedToMechanicalUnit(acousticUnits, acousticUnitId, out string mechUnitId))
            {
                _mechanicalConfigurationService.UpdateMechanicalUnitAngles(mechUnitId, value, uniqueMechanicalId);
            }
            else
            {
                _mechanicalConfigurationService.UpdateCabinetAngles(acousticUnitId, value, uniqueMechanicalId);
            }
        }

        /// <summary>
        /// This method updates the angle values for the specified units in a GS array.
        /// </summary>
        /// <param name="systemGroupArrayId">The ID of the system group array to update.</param>
        /// <param name="value">The angle value to update.</param>
        /// <param name="acousticUnits">The mechanical units to update the angle values from.</param>
        /// <param name="uniqueMechanicalId">The unique mechanical ID used for updating mechanical backend data</param>
        /// <param name="acousticUnitId">The ID of the unit to update the angles for.</param>
        private void HandleGSAngleUpdate(string systemGroupArrayId, double value, List<AcousticUnitModel> acousticUnits,
            string uniqueMechanicalId, string acousticUnitId)
        {
            // First throws when the id is not in the list; the catch in UpdateAngle then logs it
            // and returns empty data.
            var acousticUnit = acousticUnits.First(x => x.AcousticUnitId.Equals(acousticUnitId));             
            // A unit with a mechanics unit directly after it sends its angle to the supported
            // mechanical unit for its product instead of to the cabinet.
            if (IsUnitAttachedToBP(acousticUnit, acousticUnits))
            {
                var mechUnitId = _mechanicalConfigurationService.GetSupportedMechanicalUnitId(systemGroupArrayId, uniqueMechanicalId, acousticUnit.ProductId);
                _mechanicalConfigurationService.UpdateMechanicalUnitAngles(mechUnitId, value, uniqueMechanicalId);
            }
            else
            {
                _mechanicalConfigurationService.UpdateCabinetAngles(acousticUnitId, value, uniqueMechanicalId);
            }
        }

        /// <summary>
        /// Determines if an acoustic unit is attached to a mechanical unit.
        /// </summary>
        /// <param name="acousticUnits">The units to check for measured angle parameters.</param>
        /// <param name="acousticUnitId">The ID of the unit to check.</param>
        /// <param name="mechUnitId">Mechanical unit ID.</param>
        /// <returns>True if the unit is attached; otherwise, false.</returns>
        private bool IsAttachedToMechanicalUnit(List<AcousticUnitModel> acousticUnits, string acousticUnitId, out string mechUnitId)
        {
            // Requires a unit before the requested one. An unknown id gives index -1 and the first
            // unit gives index 0; both read index -1, which throws ArgumentOutOfRangeException.
            var unitObj = acousticUnits.FirstOrDefault(x => x.AcousticUnitId.Equals(acousticUnitId));            
            var indexOfCurrentUnit = acousticUnits.IndexOf(unitObj);
            // The id of the preceding unit is returned even when it is not a mechanics unit;
            // callers use it only when the result is true.
            mechUnitId = acousticUnits[indexOfCurrentUnit - 1].AcousticUnitId;
            return acousticUnits[indexOfCurrentUnit - 1].UnitType.Equals((int)UnitType.Mechanical);
        }

        /// <summary>
        /// Checks if a given unit is attached to a base plate by determining if it is not the last unit in the array
        /// and has a base plate below it.
        /// </summary>
        /// <param name="acousticUnit">The acoustic unit to check.</param>
        /// <param name="acousticUnits">All acoustic units in the array.</param>
        /// <returns>True if the unit is attached to a base plate, otherwise false.</returns>
        private static bool IsUnitAttachedToBP(AcousticUnitModel acousticUnit, List<AcousticUnitModel> acousticUnits)
        {
            // IndexOf uses the same instance taken from this list, so equality here means a
            // reference match.
            var indexOfCurrentUnit = acousticUnits.IndexOf(acousticUnit);
            // The last-unit check must run first: the && short-circuits, so the lookup at index +
            // 1 never reads past the end.
            return IsNotLastUnitInArray(acousticUnits, indexOfCurrentUnit) && HasBasePlateBelowIt(acousticUnits, indexOfCurrentUnit);
        }

        /// <summary>
        /// Determines if the specified mechanical unit has a base plate below it.
        /// </summary>
        /// <param name="mechUnits">All mechanics units</param>
        /// <param name="indexOfCurrentUnit">Index current unit</param>
        /// <returns>
        /// <c>true</c> if the mechanical unit below the specified unit is of type <see cref="ObjectType.MechanicsObjectType"/>; otherwise, <c>false</c>.
        /// </returns>
        private static bool HasBasePlateBelowIt(List<AcousticUnitModel>  mechUnits, int indexOfCurrentUnit)
        {
            // The caller must ensure index + 1 is in range; ElementAt throws otherwise.
            return mechUnits.ElementAt(indexOfCurrentUnit + 1).UnitType.Equals((int)UnitType.Mechanical);
        }

        /// <summary>
        /// Checks if the specified index refers to a unit that is not the last in the array.
        /// </summary>
        /// <param name="mechUnits">All mechanics units</param>
        /// <param name="indexOfCurrentUnit">Index current unit</param>
        /// <returns>True if the unit is not the last in the array; otherwise, false.</returns>
        private static bool IsNotLastUnitInArray(List<AcousticUnitModel> mechUnits, int indexOfCurrentUnit)
        {
            // An empty list gives Count - 1 = -1, so the result is false for any index of zero or
            // more.
            return indexOfCurrentUnit < mechUnits.Count - 1;
        }
    }
}
