/*
 * Wraps mechanical configuration storage behind a service interface, passing most calls straight
 * to the data-access layer with the same arguments. Its own logic decides when a mechanical unit
 * gets the default angle from the mechanical model: after a primary position change, after a new
 * addition, and always after a type change. AddMechanicalUnitConfig also combines an acoustic unit
 * name from the prediction API with base plate defaults from a ground stack array before storing
 * them. The service holds no state beyond its three injected dependencies.
 */
using PredictionDTO.Mechanics;
using PredictionDTO.ArrayTemplate;
using PredictionSystems;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using VenueSynthesisService.Interfaces;
using PredictionSystems.Interfaces;
using PredictionMechanicalConfiguration;

namespace VenueSynthesisService.AcousticsAndMechanics
{
	public class MechanicalConfigurationService : IMechanicalConfigurationService
	{
		private readonly IMechanicalConfigurationDataAccess _mechanicalConfigurationDataAccess;
		/// <summary>
		/// Used only to resolve an acoustic unit name in AddMechanicalUnitConfig.
		/// </summary>
		private readonly IPredictionAccousticsAPIs _predictionAccousticsAPIs;
		/// <summary>
		/// Used only for GetDefaultAngleForSystem, so every default angle this service writes or
		/// returns comes from the same source.
		/// </summary>
		private readonly IMechanical _mechanical;

		public MechanicalConfigurationService(IMechanicalConfigurationDataAccess mechanicalConfigurationDataAccess, IPredictionAccousticsAPIs predictionAccousticsAPIs, IMechanical mechanical)
		{
			_mechanicalConfigurationDataAccess = mechanicalConfigurationDataAccess;
			_predictionAccousticsAPIs = predictionAccousticsAPIs;
			_mechanical = mechanical;
		}

		/// <summary>
		/// Forwards the new type together with its possible angles in a single data-access call.
		/// </summary>
		public void UpdateCabinetSpeakerType(string mechUnitId, string value,
			IList<double> possibleAngles, string uniqueMechanicalId)
		{
			_mechanicalConfigurationDataAccess.UpdateCabinetSpeakerType(mechUnitId, value, possibleAngles, uniqueMechanicalId);
		}

		public void UpdateCabinetAngles(string acousticUnitId, double value, string uniqueMechanicalId)
		{
			_mechanicalConfigurationDataAccess.UpdateCabinetAngles(acousticUnitId, value, uniqueMechanicalId);
		}

		public void UpdateMechanicalUnitAngles(string mechUnitId, double value, string uniqueMechanicalId)
		{
			_mechanicalConfigurationDataAccess.UpdateMechanicalUnitAngles(mechUnitId, value, uniqueMechanicalId);
		}

		public List<ArrayInputs> GetAllSavedArrayInputs()
		{
			return _mechanicalConfigurationDataAccess.GetAllSavedArrayInputs();
		}

		/// <summary>
		/// isOpenProject defaults to false and is forwarded unchanged alongside the system groups.
		/// </summary>
		public void SaveAllArrayInputs(List<ArrayInputs> arrayInputs, List<SystemGroupDTO> systemGroups, bool isOpenProject = false)
		{
			_mechanicalConfigurationDataAccess.SaveAllArrayInputs(arrayInputs, systemGroups, isOpenProject);
		}

		public List<AcousticUnitModel> GetAcousticUnits(string uniqueMechanicalId)
		{
			return _mechanicalConfigurationDataAccess.GetAcousticUnits(uniqueMechanicalId);
		}

		/// <summary>
		/// Same argument as GetAcousticUnits, but served by the data layer's separate clone call.
		/// </summary>
		public List<AcousticUnitModel> GetAcousticUnitsClone(string uniqueMechanicalId)
		{
			return _mechanicalConfigurationDataAccess.GetAcousticUnitsClone(uniqueMechanicalId);
		}

		public List<AcousticUnitModel> GetAcousticUnitsUnderSystemGroup(string systemGroupId)
		{
			return _mechanicalConfigurationDataAccess.GetAcousticUnitsUnderSystemGroup(systemGroupId);
		}

		public List<AcousticUnitModel> GetAllUnits(string uniqueMechanicalId, string systemGroupArrayId)
		{
			return _mechanicalConfigurationDataAccess.GetAllUnits(uniqueMechanicalId, systemGroupArrayId);
		}

		public List<MechanicalUnitModel> GetMechanicalUnits(string uniqueMechanicalId)
		{
			return _mechanicalConfigurationDataAccess.GetMechanicalUnits(uniqueMechanicalId);
		}

		public List<MechanicalUnitModel> GetUpdatableMechanicalUnits(string uniqueMechanicalId, string configuration)
		{
			return _mechanicalConfigurationDataAccess.GetUpdatableMechanicalUnits(uniqueMechanicalId, configuration);
		}

		public void UpdatePrimaryMechanicalUnitPosition(string hardwareId, string uniqueMechanicalId, int position)
		{
			// The stored position is read first so an unchanged position costs no write and keeps
			// the current angle; e.g. stored 2, requested 2 does nothing, while requested 3 moves
			// the unit and resets its angle.
			var primaryUnitPosition = _mechanicalConfigurationDataAccess.GetMechanicalUnitPosition(hardwareId, uniqueMechanicalId);
			if (primaryUnitPosition != position)
			{
				var mechanicalUnitId = _mechanicalConfigurationDataAccess.UpdatePrimaryMechanicalUnitPosition(hardwareId, uniqueMechanicalId, position);
				var defaultAngle = _mechanical.GetDefaultAngleForSystem(hardwareId);
				// The id returned by the position update, not hardwareId, selects which unit's
				// angle is reset, so the two calls must stay in this order.
				_mechanicalConfigurationDataAccess.UpdateMechanicalUnitAngles(mechanicalUnitId, defaultAngle, uniqueMechanicalId);
			}
		}

		public void UpdateOrientation(string acousticUnitId, string uniqueMechanicalId, int orientation)
		{
			_mechanicalConfigurationDataAccess.UpdateOrientation(acousticUnitId, uniqueMechanicalId, orientation);
		}

		public string AddOrUpdateMechanicalUnit(string uniqueMechanicalId, string productId, string parentProductId, int position, out bool isNewAddition)
		{
			var mechanicalUnitId = _mechanicalConfigurationDataAccess.AddOrUpdateMechanicalUnit(uniqueMechanicalId, productId, parentProductId, position, out isNewAddition);
			// Only a newly added unit gets the default angle; an existing unit keeps the angle it
			// already has, and isNewAddition is also handed back to the caller.
			if (isNewAddition)
			{
				var defaultAngle = _mechanical.GetDefaultAngleForSystem(productId);
				_mechanicalConfigurationDataAccess.UpdateMechanicalUnitAngles(mechanicalUnitId, defaultAngle, uniqueMechanicalId);
			}
			return mechanicalUnitId;
		}

		/// <summary>
		/// Takes a list of product ids; the string overload below takes a single parent product id
		/// instead.
		/// </summary>
		public void RemoveMechanicalUnit(string uniqueMechanicalId, List<string> productIds)
		{
			_mechanicalConfigurationDataAccess.RemoveMechanicalUnit(uniqueMechanicalId, productIds);
		}

		public void RemoveMechanicalUnit(string uniqueMechanicalId, string parentProductId)
		{
			_mechanicalConfigurationDataAccess.RemoveMechanicalUnit(uniqueMechanicalId, parentProductId);
		}

		public string GetParentProductId(string uniqueMechanicalId, string productId)
		{
			return _mechanicalConfigurationDataAccess.GetParentProductId(uniqueMechanicalId, productId);
		}

		public string UpdateMechanicalUnitType(string uniqueMechanicalId, string parentProductId, string hardwareId)
		{
			var mechanicalUnitId = _mechanicalConfigurationDataAccess.UpdateMechanicalUnitType(uniqueMechanicalId, parentProductId,
				hardwareId);

			//Set default angle for the new Mech unit
			var defaultAngle = _mechanical.GetDefaultAngleForSystem(hardwareId);
			// Unlike the position and addition paths, this reset runs after every type change,
			// overwriting any previous angle.
			_mechanicalConfigurationDataAccess.UpdateMechanicalUnitAngles(mechanicalUnitId, defaultAngle,
				uniqueMechanicalId);

			return mechanicalUnitId;
		}

		public void AddMechanicalUnitConfig(GroundStackArray groundStackArray, string uniqueMechanicalId, string basePlateName, string productId, string arrayId, string configuration, string mechanicalUnitId)
        {
            // The array name from the prediction API is the key under which the ground stack array
            // holds its base plates.
            var arrayName = _predictionAccousticsAPIs.GetAcousticUnitName(arrayId, configuration, productId);
            var basePlate = groundStackArray.GetBasePlate(arrayName, basePlateName);
            // When no base plate matches, the method returns without storing any configuration.
            if (basePlate != null)
            {
                var groundStackType = groundStackArray.GetArrayFramePropertyDefault(basePlate, ArrayFrameOptionType.GroundStackType);
                var extensionBarType = groundStackArray.GetArrayFramePropertyDefault(basePlate, ArrayFrameOptionType.ExtensionBarType);
                var extBarChain = groundStackArray.GetArrayFramePropertyDefault(basePlate, ArrayFrameOptionType.ExtensionBarChain);
                // The extension bar count is read from the BasePlates table under the same name
                // pair rather than from basePlate, so both lookups must agree on arrayName and
                // basePlateName.
                var extensionBarCount = groundStackArray.BasePlates[arrayName][basePlateName].ExtBarCount;
                _mechanicalConfigurationDataAccess.AddMechanicalUnitConfig(uniqueMechanicalId, mechanicalUnitId, groundStackType, extensionBarType, extensionBarCount, extBarChain);
            }
        }

		public void UpdateMechanicalUnitParent(string uniqueMechanicalId, string productId)
        {
            _mechanicalConfigurationDataAccess.UpdateMechanicalUnitParent(uniqueMechanicalId, productId);
        }

		public void RemoveMechanicalUnitConfig(string uniqueMechanicalId, string mechUnitId)
        {
            _mechanicalConfigurationDataAccess.RemoveMechanicalUnitConfig(uniqueMechanicalId, mechUnitId);
        }

		public string GetSupportedMechanicalUnitId(string systemGroupArrayId, string uniqueMechanicalId, string productId)
        {
            return _mechanicalConfigurationDataAccess.GetSupportedMechanicalUnitId(systemGroupArrayId, uniqueMechanicalId, productId);
        }

		public void SaveArrayInputs(ArrayInputs arrayInputs, string uniqueMechanicalId)
        {
            _mechanicalConfigurationDataAccess.SaveArrayInputs(arrayInputs, uniqueMechanicalId);
        }

		public bool IsSymmetryOnAndRowOrientation(string loudspeakerId)
        {
            return _mechanicalConfigurationDataAccess.IsSymmetryOnAndRowOrientation(loudspeakerId);
        }

		/// <summary>
		/// Returns the same default angle the update methods write, without touching storage.
		/// </summary>
		public double GetDefaultAngleForProduct(string productId)
        {
            return _mechanical.GetDefaultAngleForSystem(productId);
        }

		public IEnumerable<string> GetExistingUniqueAcousticUnits(string uniqueMechanicalId)
        {
            return _mechanicalConfigurationDataAccess.GetExistingUniqueAcousticUnits(uniqueMechanicalId);
        }
	}
}
