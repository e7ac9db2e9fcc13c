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
    /// class for venue related models for speaker, speaker array, venue
    /// </summary>
    public class AcousticsAndMechanicsData:IAcousticsAndMechanicsData
    {

        /// <summary>
        /// array definitions
        /// </summary>
        public ConcurrentDictionary<string, ArrayDefinition> ArrayDefinition { get; set; } = new ConcurrentDictionary<string, ArrayDefinition>();

        /// <summary>
        /// Array Limit State
        /// </summary>
        public Dictionary<string, ArrayLimitIndication> _arrayLimitState { get; set; } = new Dictionary<string, ArrayLimitIndication>();


        /// <summary>
        /// System Group's Limit State
        /// </summary>
        public Dictionary<string, bool> _systemGroupLimitState { get; set; } = new Dictionary<string, bool>();

        /// <summary>
        /// Collection to have array data with respect to array id
        /// </summary>
        public Dictionary<string, NewACEArrayDTO> _arrayDTOCollection { get; set; } = new Dictionary<string, NewACEArrayDTO>();

        /// <summary>
        /// To store whether master bypass is applied per system group
        /// TRUE : NOT APPLIED
        /// </summary>
        public ConcurrentDictionary<string, bool> _masterBypassCollection { get; set; } = new ConcurrentDictionary<string, bool>();

        /// <summary>
        /// Repository of Array Size Compensation Count
        /// </summary>
        public ConcurrentDictionary<string, ArraySizeCompensation> ArraySizeCompensation { get; set; } = new ConcurrentDictionary<string, ArraySizeCompensation>();

        /// <summary>
        /// Filter lists keyed by string id. Like the other ConcurrentDictionary stores here, the
        /// dictionary is thread-safe for adds and removes, but the List values are not, so
        /// concurrent edits to one list need their own locking.
        /// </summary>
        public ConcurrentDictionary<string, List<Filter>> GALNELIXFilters { get; set; } = new ConcurrentDictionary<string, List<Filter>>();
        /// <summary>
        /// Mechanical inputs per array, one entry per key, starting empty.
        /// </summary>
        public ConcurrentDictionary<string, ArrayInputsMechanical> ArrayInputsMechanical { get; set; } = new ConcurrentDictionary<string, ArrayInputsMechanical>();
        /// <summary>
        /// Acoustic unit inputs, a list per key. An absent key and an empty list are two different
        /// states.
        /// </summary>
        public ConcurrentDictionary<string, List<AcousticUnitsInputToME>> AcousticsUnitInputToME { get; set; } = new ConcurrentDictionary<string, List<AcousticUnitsInputToME>>();
        /// <summary>
        /// Mechanical unit inputs, a list per key, kept next to the acoustic inputs above.
        /// </summary>
        public ConcurrentDictionary<string, List<MechanicalUnitsInputToME>> MechanicalUnitInputToME { get; set; } = new ConcurrentDictionary<string, List<MechanicalUnitsInputToME>>();
        /// <summary>
        /// Mechanical unit configurations, a list per key.
        /// </summary>
        public ConcurrentDictionary<string, List<MechanicalUnitConfig>> MechanicalUnitConfig { get; set; } = new ConcurrentDictionary<string, List<MechanicalUnitConfig>>();
        /// <summary>
        /// Frame options per array. A lookup of a missing key throws with the indexer, so use
        /// TryGetValue.
        /// </summary>
        public ConcurrentDictionary<string, ArrayFrameOptionsDTO> ArrayFrameOptions { get; set; } = new ConcurrentDictionary<string, ArrayFrameOptionsDTO>();
        /// <summary>
        /// Statistics per array, held as OtherDetails values.
        /// </summary>
        public ConcurrentDictionary<string, OtherDetails> ArrayStatistics { get; set; } = new ConcurrentDictionary<string, OtherDetails>();
        /// <summary>
        /// Mechanical outputs of frame units, a list per key.
        /// </summary>
        public ConcurrentDictionary<string, List<MechanicalUnitOutput>> FrameUnitsMEOutput { get; set; } = new ConcurrentDictionary<string, List<MechanicalUnitOutput>>();
        /// <summary>
        /// Presets and circuit groups, a list per key.
        /// </summary>
        public ConcurrentDictionary<string, List<PresetsAndCircuitGroup>> PresetsAndCircuitGroups { get; set; } = new ConcurrentDictionary<string, List<PresetsAndCircuitGroup>>();

        /// <summary>
        /// Cabinet /Acoustics unit circuit group info repository
        /// </summary>
        public ConcurrentDictionary<string, List<AcousticUnitCircuitGroupModel>> CircuitGroupInfo { get; set; } = new ConcurrentDictionary<string, List<AcousticUnitCircuitGroupModel>>();

        /// <summary>
        /// Hold ordered list of system groups
        /// </summary>
        public LinkedList<string> SystemGroupIdLinkedList { get; set; } = new LinkedList<string>();
        /// <summary>
        /// System groups by id. The order lives only in SystemGroupIdLinkedList, so adding or
        /// removing a group must update both stores or they drift apart.
        /// </summary>
        public ConcurrentDictionary<string, SystemGroupDTO> SystemGroups { get; set; } = new ConcurrentDictionary<string, SystemGroupDTO>();
        /// <summary>
        /// Relative acoustic data per key, a list of entries.
        /// </summary>
        public ConcurrentDictionary<string, List<UnitsRelativeAcoustics>> UnitsRelativeAcoustics { get; set;} = new ConcurrentDictionary<string, List<UnitsRelativeAcoustics>>();
        /// <summary>
        /// Relative mechanical data per key, a list of entries.
        /// </summary>
        public ConcurrentDictionary<string, List<UnitsRelativeMechanical>> UnitsRelativeMechanical { get; set; } = new ConcurrentDictionary<string, List<UnitsRelativeMechanical>>();

        ///<summary>
        ///Cabinets Mute Solo State
        /// </summary>
        public ConcurrentDictionary<string, List<AcousticUnitMuteSoloStateModel>> CabinetsMuteSoloState { get; set; } = new ConcurrentDictionary<string, List<AcousticUnitMuteSoloStateModel>>();

        /// <summary>
        /// Settings for DelaySpread Overlay
        /// </summary>
        public SPLSettingsDTO DelaySpreadSPLSettingsData { get; set; } = new SPLSettingsDTO();

        /// <summary>
        /// Settings for Direct SPL Overlay
        /// </summary>
        public SPLSettingsDTO DirectSPLSettingsData { get; set; } = new SPLSettingsDTO();

        /// <summary>
        /// Planes SPL Options data 
        /// </summary>
        public PlanesSPLOptionsDTO PlanesSPLOptionsData { get; set; } = new PlanesSPLOptionsDTO();
        /// <summary>
        /// Array positions as a flat list of doubles, with no key, so list order is the only link
        /// to whatever each value belongs to.
        /// </summary>
        public List<double> ArrayPositions { get; set; } = new List<double>();
        /// <summary>
        /// Group positions, created non-null at construction.
        /// </summary>
        public GroupPositionsModel GroupPositions { get; set; } = new GroupPositionsModel();
        /// <summary>
        /// Angle lists keyed by string. This is a plain Dictionary, not thread-safe, unlike most
        /// stores here.
        /// </summary>
        public Dictionary<string, List<double>> ConfigAndAngles { get; set; } = new Dictionary<string, List<double>>();

        /// <summary>
        /// Coverage Option for the EAPD
        /// </summary>
       public CoverageOption CoverageOption { get; set; }
    }
}
