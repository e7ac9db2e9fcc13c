using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Mechanics;
using PredictionDTO.Ucf;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Utilities;

namespace VenueSynthesisData
{
    /// <summary>
    /// Store for array, mechanical and acoustic unit data. Some members are plain Dictionary or
    /// LinkedList and some are ConcurrentDictionary, so only the concurrent ones tolerate parallel
    /// access.
    /// </summary>
    public interface IAcousticsAndMechanicsData
    {

        /// <summary>
        /// array definitions
        /// </summary>
        public ConcurrentDictionary<string, ArrayDefinition> ArrayDefinition { get; set; }

        /// <summary>
        /// Array Limit State
        /// </summary>
        public Dictionary<string, ArrayLimitIndication> _arrayLimitState { get; set; }


        /// <summary>
        /// System Group's Limit State
        /// </summary>
        public Dictionary<string, bool> _systemGroupLimitState { get; set; }

        /// <summary>
        /// Collection to have array data with respect to array id
        /// </summary>
        public Dictionary<string, NewACEArrayDTO> _arrayDTOCollection { get; set; }

        /// <summary>
        /// To store whether master bypass is applied per system group
        /// TRUE : NOT APPLIED
        /// </summary>
        public ConcurrentDictionary<string, bool> _masterBypassCollection { get; set; }

        /// <summary>
        /// Repository of Array Size Compensation Count
        /// </summary>
        public ConcurrentDictionary<string, ArraySizeCompensation> ArraySizeCompensation { get; set; }

        /// <summary>
        /// Filter lists per key. The stored lists are mutable and not synchronized.
        /// </summary>
        public ConcurrentDictionary<string, List<Filter>> GALNELIXFilters { get; set; }
        /// <summary>
        /// Mechanical inputs per array.
        /// </summary>
        public ConcurrentDictionary<string, ArrayInputsMechanical> ArrayInputsMechanical { get; set; }
        /// <summary>
        /// Acoustic unit inputs per key.
        /// </summary>
        public ConcurrentDictionary<string, List<AcousticUnitsInputToME>> AcousticsUnitInputToME { get; set; }
        /// <summary>
        /// Mechanical unit inputs per key.
        /// </summary>
        public ConcurrentDictionary<string, List<MechanicalUnitsInputToME>> MechanicalUnitInputToME { get; set; }
        /// <summary>
        /// Mechanical unit configurations per key.
        /// </summary>
        public ConcurrentDictionary<string, List<MechanicalUnitConfig>> MechanicalUnitConfig { get; set; }
        /// <summary>
        /// Frame options per array.
        /// </summary>
        public ConcurrentDictionary<string, ArrayFrameOptionsDTO> ArrayFrameOptions { get; set; }
        /// <summary>
        /// Statistics per array.
        /// </summary>
        public ConcurrentDictionary<string, OtherDetails> ArrayStatistics { get; set; }
        /// <summary>
        /// Mechanical outputs of frame units per key.
        /// </summary>
        public ConcurrentDictionary<string, List<MechanicalUnitOutput>> FrameUnitsMEOutput { get; set; }
        /// <summary>
        /// Presets and circuit groups per key.
        /// </summary>
        public ConcurrentDictionary<string, List<PresetsAndCircuitGroup>> PresetsAndCircuitGroups { get; set; }

        /// <summary>
        /// Cabinet /Acoustics unit circuit group info repository
        /// </summary>
        public ConcurrentDictionary<string, List<AcousticUnitCircuitGroupModel>> CircuitGroupInfo { get; set; }

        /// <summary>
        /// Hold ordered list of system groups
        /// </summary>
        public LinkedList<string> SystemGroupIdLinkedList { get; set; }
        /// <summary>
        /// Groups by id. Their order is held separately in SystemGroupIdLinkedList, so keep both in
        /// step.
        /// </summary>
        public ConcurrentDictionary<string, SystemGroupDTO> SystemGroups { get; set; }
        /// <summary>
        /// Relative acoustic entries per key.
        /// </summary>
        public ConcurrentDictionary<string, List<UnitsRelativeAcoustics>> UnitsRelativeAcoustics { get; set; }
        /// <summary>
        /// Relative mechanical entries per key.
        /// </summary>
        public ConcurrentDictionary<string, List<UnitsRelativeMechanical>> UnitsRelativeMechanical { get; set; }
        /// <summary>
        /// Mute and solo state per key, a list per entry.
        /// </summary>
        public ConcurrentDictionary<string, List<AcousticUnitMuteSoloStateModel>> CabinetsMuteSoloState { get; set; }
        /// <summary>
        /// Settings for DelaySpread Overlay
        /// </summary>
        public SPLSettingsDTO DelaySpreadSPLSettingsData { get; set; }

        /// <summary>
        /// Settings for Direct SPL Overlay
        /// </summary>
        public SPLSettingsDTO DirectSPLSettingsData { get; set; }

        /// <summary>
        /// Planes SPL Options data 
        /// </summary>
        public PlanesSPLOptionsDTO PlanesSPLOptionsData { get; set; } 
        /// <summary>
        /// Flat list of positions with no key. Index order carries the meaning.
        /// </summary>
        public List<double> ArrayPositions { get; set; }
        /// <summary>
        /// Group positions model.
        /// </summary>
        public GroupPositionsModel GroupPositions { get; set; } 
        /// <summary>
        /// Angle lists per key, in a plain Dictionary that is not thread-safe.
        /// </summary>
        public Dictionary<string, List<double>> ConfigAndAngles { get; set; } 

        /// <summary>
        /// Coverage Option for the EAPD
        /// </summary>
        public CoverageOption CoverageOption { get; set; }


    }
}
