/*
 * Answers lookup queries about loudspeaker array systems held by the prediction model, such as
 * names, series, presets, hardware, acoustic units, off-axis angles and typed arrays (suspended,
 * ground-stack, point source). The data is the model's PredictionSystems dictionary of series;
 * each series maps an array id to a list of systems that differ by configuration string. Most
 * public methods resolve one system through GetArraySystem (array id plus configuration) and then
 * delegate to it or read one of its properties. Several lookups scan every series on a miss and
 * store the result, misses included, in per-instance ConcurrentDictionary caches that are never
 * cleared. Later changes to the model are therefore not seen for keys already looked up. Some
 * methods catch, log and return an empty value, while others let null-reference or missing-key
 * exceptions reach the caller.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CommonSgfEnums;
using Utilities;
using PredictionSystems;
using PredictionSystems.Interfaces;
using PredictionSystems.Models;

namespace PredictionSystems
{
    /// <summary>
    /// Each instance keeps its own caches, so two instances over the same model each do their own
    /// first scans.
    /// </summary>
    public class PredictionAccousticsAPIs : IPredictionAccousticsAPIs
    {
        /// <summary>
        /// The model's catalogue of series, read on every cache miss and by the methods that index
        /// a series directly.
        /// </summary>
        private readonly NewPredicitonSystems _predictionSystems;
        /// <summary>
        /// Used both to cut a series name down to its first word and to join that word to preset
        /// names.
        /// </summary>
        private const char SPACE = ' ';
        /// <summary>
        /// Prefix stripped from unit type names by GetUniqueSelectedAcousticUnitTypes before
        /// duplicates are removed.
        /// </summary>
        private const string IDENTICAL = "Identical";
        /// <summary>
        /// Second prefix stripped in the same pass, checked after IDENTICAL, so a name carrying
        /// both prefixes loses both.
        /// </summary>
        private const string CASTER = "Caster";
        /// <summary>
        /// Cache for GetArraySystems keyed by array id; an id that matches nothing caches an empty
        /// list, not null.
        /// </summary>
        private readonly ConcurrentDictionary<string, List<ArraySystemBase>> _arraySystems = new();
        /// <summary>
        /// May hold null for a speaker name that matched no unit, so a repeated miss returns null
        /// without scanning.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _arrayIdByPrimarySpeakerName = new();
        private readonly ConcurrentDictionary<string, string> _primarySpeakerNameByArrayId = new();
        /// <summary>
        /// Entries may be null for names that matched no system's primary unit.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _arrayNameByPrimarySpeakerName = new();
        /// <summary>
        /// Entries may be null for ids that are in no series.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _arrayNameByArrayId = new();
        private readonly ConcurrentDictionary<string, string> _displayNameByArrayId = new();
        private readonly ConcurrentDictionary<string, string> _seriesNameByArrayId = new();
        /// <summary>
        /// Cache for GetMeldavelProductIds keyed by series name; the cached list is handed out
        /// directly to every caller.
        /// </summary>
        private readonly ConcurrentDictionary<string, List<string>> _meldavelArrayIdsBySeriesName = new();
        /// <summary>
        /// Keyed by the system object resolved from id and configuration; the pair must resolve to
        /// a system, because a null key makes the dictionary lookup throw.
        /// </summary>
        private readonly ConcurrentDictionary<ArraySystemBase, List<ArrayAcousticUnit>> _acousticUnitsOfArray = new();
        /// <summary>
        /// Entries may be null for names with no matching unit; GetArrayOffAxisAngles passes such a
        /// null through to its caller.
        /// </summary>
        private readonly ConcurrentDictionary<string, ArrayOffAxisAngles> _arrayOffAxisAnglesByPrimarySpeakerName = new();

        /// <summary>
        /// PredictionSystems is read once here, so this instance keeps using that reference even if
        /// the model's property later returns another one.
        /// </summary>
        public PredictionAccousticsAPIs (IPredictionModel predictionModel)
        {
            _predictionSystems = predictionModel.PredictionSystems;
        }
        /// <summary>
        /// Returns the model's own dictionary, so any change a caller makes to it is also seen by
        /// the uncached lookups here.
        /// </summary>
        public Dictionary<string, ArraySeries> GetArraySeries()
        {
            return _predictionSystems.PredictionSystems;
        }

        /// <summary>
        /// On a miss it scans the series in dictionary order, and the first series whose
        /// ArraySystems has the id supplies the ArrayName of the first system in that list.
        /// </summary>
        public string GetArrayNamebyId(string arrayId)
        {
            string arrayname;
            if (_arrayNameByArrayId.TryGetValue(arrayId, out arrayname))
            {
                return arrayname;
            }

            // An id present in a series with an empty system list makes the [0] index throw before
            // anything is cached.
            foreach (ArraySeries value in _predictionSystems.PredictionSystems.Values)
            {
                if (value.ArraySystems.TryGetValue(arrayId, out var systems))
                {
                    arrayname = systems[0].ArrayName;
                    break;
                }
            }

            // An id found in no series stores and returns null, so later calls return null from
            // the cache.
            _arrayNameByArrayId[arrayId] = arrayname;
            return arrayname;
        }

        /// <summary>
        /// Same scan-and-cache pattern as GetArrayNamebyId, reading DisplayName from the first
        /// system under the id.
        /// </summary>
        public string GetDisplayNameBySystemId(string arrayId)
        {
            string displayName;
            if (_displayNameByArrayId.TryGetValue(arrayId, out displayName))
            {
                return displayName;
            }

            foreach (ArraySeries value in _predictionSystems.PredictionSystems.Values)
            {
                if (value.ArraySystems.TryGetValue(arrayId, out var systems))
                {
                    displayName = systems[0].DisplayName;
                    break;
                }
            }

            _displayNameByArrayId[arrayId] = displayName;
            return displayName;
        }

        /// <summary>
        /// Keys of a series' ArraySystems are array ids; an unknown series name throws
        /// KeyNotFoundException.
        /// </summary>
        public List<string> GetArraySystemIdsBySeries(string seriesName)
        {
            return _predictionSystems.PredictionSystems[seriesName].ArraySystems.Keys.ToList();
        }

        /// <summary>
        /// Returns the series' live dictionary; an unknown series name throws KeyNotFoundException.
        /// </summary>
        public Dictionary<string, List<ArraySystemBase>> GetArraySystemsBySeries(string seriesName)
        {
            return _predictionSystems.PredictionSystems[seriesName].ArraySystems;
        }

        /// <summary>
        /// Same scan-and-cache pattern as GetArrayNamebyId, reading the Series of the first system
        /// under the id; GetMeldavelPrimaryAcousticUnitNames relies on it.
        /// </summary>
        public string GetSeriesNameByArrayId(string arrayId)
        {
            if (_seriesNameByArrayId.TryGetValue(arrayId, out var seriesName))
            {
                return seriesName;
            }

            foreach (ArraySeries value in _predictionSystems.PredictionSystems.Values)
            {
                if (value.ArraySystems.TryGetValue(arrayId, out var systems))
                {
                    seriesName = systems[0].Series;
                    break;
                }
            }

            _seriesNameByArrayId[arrayId] = seriesName;
            return seriesName;
        }

        /// <summary>
        /// Returns an empty string when no system has this configuration or when the lookup throws,
        /// which is logged.
        /// </summary>
        public string GetDefaultHardware(string arrayId, string configuration)
        {
            string defaultHardwareId = string.Empty;
            try
            {
                ArraySystemBase system = GetArraySystem(arrayId, configuration);
                if (system != null)
                {
                    defaultHardwareId = system.GetDefaultHardwareID();
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }

            return defaultHardwareId;
        }

        /// <summary>
        /// Has no null check, so an id and configuration that resolve to no system throw
        /// NullReferenceException.
        /// </summary>
        public DefaultAndMaxArrayCabinetCount GetDefaultAndMaxArrayCabinetCount(string arrayId, string configuration)
        {
            ArraySystemBase system = GetArraySystem(arrayId, configuration);
            return system.DefaultAndMaxArrayCabinetCount;
        }

        /// <summary>
        /// Returns null when no system matches. If a getter throws after the object is created, the
        /// exception is logged and the partly filled object is returned.
        /// </summary>
        public DefaultArrayMechanicalProperties GetDefaultArrayMechanicalProperties(string arrayId,
            string configuration)
        {
            DefaultArrayMechanicalProperties defaultArrayMechanicalProperties = null;
            try
            {
                ArraySystemBase system = GetArraySystem(arrayId, configuration);
                // Only a SuspendedSystem carries a mode type; other system kinds, and a suspended
                // system without one, fall back to VerticalMode below.
                ModeType? modeType = (system as SuspendedSystem)?.DefaultModeType;

                if (system != null)
                {
                    defaultArrayMechanicalProperties = new DefaultArrayMechanicalProperties();
                    defaultArrayMechanicalProperties.DefaultArrayType = system.GetArrayType();
                    defaultArrayMechanicalProperties.DefaultModeType = modeType ?? ModeType.VerticalMode;
                    defaultArrayMechanicalProperties.DefaultHardwareID = system.GetDefaultHardwareID();
                    defaultArrayMechanicalProperties.HasPullBack = system.HasDefaultBottomFrame();
                    defaultArrayMechanicalProperties.DefaultPrimaryAcousticUnit =
                        system.PrimaryAcousticUnitName;
                    defaultArrayMechanicalProperties.DefaultPresetID = system.GetDefaultPresetID();
                    defaultArrayMechanicalProperties.DefaultCircuitGroup = system.GetDefaultCircuitGroup();
                    defaultArrayMechanicalProperties.DefaultExtensionBarOrientation =
                        system.GetDefaultExtensionBarLocation();
                    defaultArrayMechanicalProperties.DefaultExtensionBarPosition =
                        system.GetDefaultExtensionBarPosition();
                    defaultArrayMechanicalProperties.HasExtensionBar = system.HasDefaultExtensionBar();
                    defaultArrayMechanicalProperties.DefaultFrameOrientation =
                        system.GetDefaultFrameOrientation();
                    defaultArrayMechanicalProperties.DefaultExtBarCount = system.GetDefaultExtensionBarCount();
                    defaultArrayMechanicalProperties.FrameBarCount = system.GetDefaultFrameBarCount();
                    defaultArrayMechanicalProperties.ArrayFrameSuspensionType =
                        system.GetDefaultArrayFrameSuspensionType();
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }

            return defaultArrayMechanicalProperties;
        }

        /// <summary>
        /// Builds the suspended array with no suspension mode from the selected unit types, then
        /// asks it for the downfill entries of the given secondary unit.
        /// </summary>
        public Dictionary<string, string> GetDownfill(string arrayId, string configuration,
            Dictionary<string, string> selectedAcousticUnitTypes, string secondaryUnitId)
        {
            SuspendedArray downfillArray =
                GetSuspendedArray(arrayId, configuration, null, selectedAcousticUnitTypes);
            return downfillArray.GetDownfill(secondaryUnitId);
        }

        /// <summary>
        /// Uses the same suspended-array construction as GetDownfill, then maps a downfill id to
        /// its name.
        /// </summary>
        public string GetDownfillName(string arrayId, string configuration,
            Dictionary<string, string> selectedAcousticUnitTypes, string downfillId)
        {
            SuspendedArray suspendArray =
                GetSuspendedArray(arrayId, configuration, null, selectedAcousticUnitTypes);
            return suspendArray.GetDownfillName(downfillId);
        }

        /// <summary>
        /// Each preset is prefixed with the first word of the system's series; for example, series
        /// "ABC Line" and preset "Flat" give "ABC Flat".
        /// </summary>
        public IList<string> GetSpeakerPresets(string arrayId, string configuration)
        {
            IList<string> speakerPresets = new List<string>();
            try
            {
                ArraySystemBase system = GetArraySystem(arrayId, configuration);
                if (system != null)
                {
                    // A series name with no space is used whole as the prefix.
                    string seriesKey = system.Series.Split(SPACE)[0];
                    speakerPresets = system.GetDefaultSpeakerPresets().Select(x => seriesKey + SPACE + x)
                        .ToList();
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }

            return speakerPresets;
        }

        /// <summary>
        /// Resolves the system only to gate the work, then looks up all unit preset groups for the
        /// same id and configuration.
        /// </summary>
        public string GetSpeakerPresetDisplayName(string arrayId, string configuration, string presetId,
            bool isMixedWithIdenticalSpeaker = false)
        {
            string presetName = string.Empty;
            try
            {
                ArraySystemBase system = GetArraySystem(arrayId, configuration);
                if (system != null)
                {
                    List<PresetAndCircuitGroupingModel> presetsForAllUnits =
                        GetPresetsAndCircuitGroupForAllUnits(arrayId, configuration,
                            isMixedWithIdenticalSpeaker);
                    // The first group whose id list holds presetId is used; if none holds it,
                    // First throws, the exception is logged and an empty string is returned.
                    var preset = presetsForAllUnits.First(x => x.PossiblePresetsIds.Contains(presetId));
                    // Ids and display names are parallel lists; for example, ids ["p1","p2"] with
                    // names ["Flat","Long"] turn "p2" into index 1 and the name "Long".
                    int index = preset.PossiblePresetsIds.IndexOf(presetId);
                    if (index != -1)
                    {
                        presetName = preset.PossiblePresets[index];
                    }
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }

            return presetName;
        }

        /// <summary>
        /// Maps a preset value back to its id through the system; returns an empty string when no
        /// system matches or the call throws.
        /// </summary>
        public string GetSpeakerPresetID(string arrayId, string configuration, string presetValue)
        {
            string speakerPresetId = string.Empty;
            try
            {
                ArraySystemBase system = GetArraySystem(arrayId, configuration);
                if (system != null)
                {
                    speakerPresetId = system.GetSpeakerPresetID(presetValue);
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }

            return speakerPresetId;
        }

        /// <summary>
        /// Returns null when the id has no systems; otherwise it reads the first system found,
        /// whatever its configuration.
        /// </summary>
        public string GetDefaultPrimaryAcousticUnitName(string arrayId)
        {
            List<ArraySystemBase> arraySystems = GetArraySystems(arrayId);
            return arraySystems.FirstOrDefault()?.PrimaryAcousticUnitName;
        }

        /// <summary>
        /// Picks the first system under the id whose ArrayConfiguration equals the configuration
        /// string exactly (ordinal, case-sensitive); returns null when none does.
        /// </summary>
        private ArraySystemBase GetArraySystem(string arrayId, string configuration)
        {
            List<ArraySystemBase> arraySystems = GetArraySystems(arrayId);
            ArraySystemBase arraySystem = null;
            if (arraySystems != null)
            {
                arraySystem = arraySystems.Find(x => x.ArrayConfiguration.Equals(configuration));
            }

            return arraySystem;
        }
        /// <summary>
        /// Unlike the name lookups, this walks every series and every list and keeps every system
        /// whose ArrayID equals the id, in scan order.
        /// </summary>
        private List<ArraySystemBase> GetArraySystems (string arrayId)
        {
            // Caching the results for this particular function
            if (_arraySystems.TryGetValue(arrayId, out var cachedResult))
            {
                // The cached list object itself is returned, so a caller that adds to or removes
                // from it changes what every later call sees.
                return cachedResult;
            }

            var arraySystems = new List<ArraySystemBase>();
            foreach (ArraySeries arraySeries in _predictionSystems.PredictionSystems.Values)
            {
                foreach(List<ArraySystemBase> systems in arraySeries.ArraySystems.Values)
                {
                    foreach (ArraySystemBase system in systems)
                    {
                        if (system.ArrayID == arrayId)
                        {
                            arraySystems.Add(system);
                        }
                    }
                }
            }

            // Two threads missing at once both scan and the later write wins; both lists have the
            // same contents.
            _arraySystems[arrayId] = arraySystems;
            return arraySystems;
        }

        /// <summary>
        /// Returns an empty string when no system has this configuration.
        /// </summary>
        public string GetDefaultHardwareName(string arrayId, string configuration)
        {
            string hardwareName = string.Empty;
            ArraySystemBase system = GetArraySystem(arrayId, configuration);
            if (system != null)
            {
                hardwareName = system.GetDefaultHardwareName();
            }

            return hardwareName;
        }

        /// <summary>
        /// Throws NullReferenceException when no system matches or the match is not a
        /// SuspendedSystem.
        /// </summary>
        public SuspendedArray GetDefaultSuspendedArray(string arrayId, string configuration)
        {
            ArraySystemBase system = GetArraySystem(arrayId, configuration);
            var submodel = system as SuspendedSystem;
            return submodel.GetDefaultSuspendedArray();
        }

        /// <summary>
        /// On a miss it searches each system's acoustic units for a unit whose name key equals the
        /// speaker name, and returns that unit's ProductId as the array id.
        /// </summary>
        public string GetArrayIDByPrimarySpeakerName(string primarySpeakerName)
        {
            string arrayId;
            if (_arrayIdByPrimarySpeakerName.TryGetValue(primarySpeakerName, out arrayId))
            {
                return arrayId;
            }

            foreach (ArraySeries arraySeries in _predictionSystems.PredictionSystems.Values)
            {
                foreach (List<ArraySystemBase> systems in arraySeries.ArraySystems.Values)
                {
                    foreach (ArraySystemBase system in systems)
                    {
                        Dictionary<string, UnitTypeProductIdModel> acousticUnits = system.GetAllAcousticUnitsOfArray();
                        foreach (var unit in acousticUnits)
                        {
                            if (unit.Key == primarySpeakerName)
                            {
                                // The break only leaves the unit loop, so a later system in the
                                // same list that also has this unit name overwrites the id; the
                                // checks below stop the scan after that list.
                                arrayId = unit.Value.ProductId;
                                break;
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(arrayId))
                    {
                        break;
                    }
                }

                if (!string.IsNullOrEmpty(arrayId))
                {
                    break;
                }
            }

            // A name matched by no unit caches and returns null.
            _arrayIdByPrimarySpeakerName[primarySpeakerName] = arrayId;
            return arrayId;
        }

        /// <summary>
        /// On a miss it compares each system's PrimaryAcousticUnitName and returns the ArrayName of
        /// the first system that matches.
        /// </summary>
        public string GetArrayNameByPrimarySpeakerName(string primarySpeakerName)
        {
            string arrayName;
            if (_arrayNameByPrimarySpeakerName.TryGetValue(primarySpeakerName, out arrayName))
            {
                return arrayName;
            }

            foreach (ArraySeries arraySeries in _predictionSystems.PredictionSystems.Values)
            {
                foreach (List<ArraySystemBase> systems in arraySeries.ArraySystems.Values)
                {
                    foreach (ArraySystemBase system in systems)
                    {
                        if (system.PrimaryAcousticUnitName == primarySpeakerName)
                        {
                            arrayName = system.ArrayName;
                            // Here the break leaves the system loop, so within a list the first
                            // matching system wins; the two checks below then end the outer loops.
                            break;
                        }
                    }
                    if (!string.IsNullOrEmpty(arrayName))
                    {
                        break;
                    }                   
                }

                if (!string.IsNullOrEmpty(arrayName))
                {
                    break;
                }
            }

            // A name matched by no system caches and returns null.
            _arrayNameByPrimarySpeakerName[primarySpeakerName] = arrayName;
            return arrayName;
        }

        /// <summary>
        /// Reverse of GetArrayIDByPrimarySpeakerName: it finds a unit whose ProductId equals the id
        /// and returns that unit's name key.
        /// </summary>
        public string GetPrimarySpeakerNameByArrayID (string arrayId)
        {
            string primarySpeakerName;
            if (_primarySpeakerNameByArrayId.TryGetValue(arrayId, out primarySpeakerName))
            {
                return primarySpeakerName;
            }

            foreach (ArraySeries arraySeries in _predictionSystems.PredictionSystems.Values)
            {
                foreach (List<ArraySystemBase> systems in arraySeries.ArraySystems.Values)
                {
                    foreach (ArraySystemBase system in systems)
                    {
                        // Returns Primary speaker name
                        Dictionary<string, UnitTypeProductIdModel> acousticUnits = system.GetAllAcousticUnitsOfArray();
                        foreach (var unit in acousticUnits)
                        {
                            if (unit.Value.ProductId == arrayId)
                            {
                                // As in the forward lookup, a later system in the same list with a
                                // matching unit overwrites the name before the list loop ends.
                                primarySpeakerName = unit.Key;
                                break;
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(primarySpeakerName))
                    {
                        break;
                    }
                }

                if (!string.IsNullOrEmpty(primarySpeakerName))
                {
                    break;
                }
            }

            // An unmatched id caches null here. GetArrayOffAxisAngles then returns null for that
            // id.
            _primarySpeakerNameByArrayId[arrayId] = primarySpeakerName;
            return primarySpeakerName;
        }

        /// <summary>
        /// Returns 0 when no system has this configuration.
        /// </summary>
        public int GetSystemCapacity(string arrayId, string configuration)
        {
            int systemCapacity = 0;
            ArraySystemBase system = GetArraySystem(arrayId, configuration);
            if (system != null)
            {
                systemCapacity = system.Capacity;
            }

            return systemCapacity;
        }

        /// <summary>
        /// Returns an empty list when no system matches; otherwise it returns the system's own
        /// list.
        /// </summary>
        public List<string> GetDefaultHardwareNames(string arrayId, string configuration)
        {
            var hardwareNames = new List<string>();
            ArraySystemBase system = GetArraySystem(arrayId, configuration);
            if (system != null)
            {
                hardwareNames = system.GetDefaultHardwareNames();
            }

            return hardwareNames;
        }

        /// <summary>
        /// Throws NullReferenceException when no system matches or the match is not a
        /// GroundStackSystem.
        /// </summary>
        public GroundStackArray GetDefaultGroundStackArray(string arrayId, string configuration)
        {
            ArraySystemBase system = GetArraySystem(arrayId, configuration);
            var groundStackSystem = system as GroundStackSystem;
            return groundStackSystem.GetDefaultGroundStackArray();
        }

        /// <summary>
        /// This overload passes the caster flag through and is not cached, so each call builds a
        /// new list; an id and configuration with no system throw.
        /// </summary>
        public List<ArrayAcousticUnit> GetAllAcousticUnitsOfArray(string arrayId, string configuration,
            bool isCasterAdded)
        {
            ArraySystemBase system = GetArraySystem(arrayId, configuration);
            var acousticUnits = new List<ArrayAcousticUnit>();
            Dictionary<string, UnitTypeProductIdModel> acousticUnitsDictinary =
                system.GetAllAcousticUnitsOfArray(isCasterAdded);
            foreach (var unit in acousticUnitsDictinary)
            {
                acousticUnits.Add(new ArrayAcousticUnit()
                {
                    AcousticUnitName = unit.Key,
                    AcousticUnitType = unit.Value.UnitType,
                    ProductId = unit.Value.ProductId,
                    HasAmplicationMode = unit.Value.HasAmplicationMode,
                    IsCasterSupported = unit.Value.IsCasterSupported
                });
            }

            return acousticUnits;
        }

        /// <summary>
        /// Cached per resolved system, so repeat calls return the same list object; the id and
        /// configuration must resolve to a system, because a null key makes the cache lookup throw.
        /// </summary>
        public List<ArrayAcousticUnit> GetAllAcousticUnitsOfArray(string arrayId, string configuration)
        {           
            ArraySystemBase system = GetArraySystem(arrayId, configuration);
               
            if (_acousticUnitsOfArray.TryGetValue(system, out var cachedResult))
            {
                return cachedResult;
            }

            var acousticUnits = new List<ArrayAcousticUnit>();
            Dictionary<string, UnitTypeProductIdModel> acousticUnitsDictinary =
                system.GetAllAcousticUnitsOfArray();
            foreach (var unit in acousticUnitsDictinary)
            {
                acousticUnits.Add(new ArrayAcousticUnit()
                {
                    AcousticUnitName = unit.Key,
                    AcousticUnitType = unit.Value.UnitType,
                    ProductId = unit.Value.ProductId,
                    HasAmplicationMode = unit.Value.HasAmplicationMode,
                    IsCasterSupported = unit.Value.IsCasterSupported
                });
            }

            // Entries follow the enumeration order of the system's unit dictionary, keeping names,
            // types and product ids together.
            _acousticUnitsOfArray[system] = acousticUnits;
            return acousticUnits;
        }

        /// <summary>
        /// Returns an empty list when no system has this configuration.
        /// </summary>
        public List<PresetAndCircuitGroupingModel> GetPresetsAndCircuitGroupForAllUnits(string arrayId,
            string configuration, bool isMixedWithIdenticalSpeaker = false)
        {
            ArraySystemBase system = GetArraySystem(arrayId, configuration);
            var presetList = new List<PresetAndCircuitGroupingModel>();
            if (system != null)
            {
                presetList = system.GetPresetAndCircuitGroup(isMixedWithIdenticalSpeaker);
            }

            return presetList;
        }

        /// <summary>
        /// Gives the same result as GetPresetsAndCircuitGroupForAllUnits for the same arguments.
        /// </summary>
        public List<PresetAndCircuitGroupingModel> GetPresetsForCurrentConfiguration(string arrayId,
            string configuration, bool isMixedWithIdenticalSpeaker = false)
        {
            ArraySystemBase system = GetArraySystem(arrayId, configuration);
            var presetList = new List<PresetAndCircuitGroupingModel>();
            if (system != null)
            {
                presetList = system.GetPresetAndCircuitGroup(isMixedWithIdenticalSpeaker);
            }

            return presetList;
        }

        /// <summary>
        /// Throws NullReferenceException when no system has this configuration.
        /// </summary>
        public string GetPullbackFrameId(string arrayId, string pullbackName, string configuration)
        {
            ArraySystemBase system = GetArraySystem(arrayId, configuration);
            return system.GetPullbackFrameId(pullbackName);
        }

        /// <summary>
        /// Throws NullReferenceException when no system matches or the match is not a
        /// SuspendedSystem.
        /// </summary>
        public List<string> GetSuspensionModeType(string arrayId, string configuration)
        {
            ArraySystemBase system = GetArraySystem(arrayId, configuration);
            var suspendedSystem = system as SuspendedSystem;
            return suspendedSystem.GetSuspensionModeType();
        }

        /// <summary>
        /// Returns false both when no system matches and when the match is not a SuspendedSystem.
        /// </summary>
        public bool IsShowSuspensionMode(string arrayId, string configuration)
        {
            ArraySystemBase system = GetArraySystem(arrayId, configuration);
            var suspendedSystem = system as SuspendedSystem;
            return suspendedSystem?.ShowSuspensionMode ?? false;
        }

        /// <summary>
        /// Dictionary keys are unit types and values are unit names. The keys are copied into a new
        /// list before normalising, so the caller's dictionary is not changed, and the names are
        /// passed on in dictionary order.
        /// </summary>
        public GroundStackArray GetGroundStackArray(string arrayId, string configuration,
            Dictionary<string, string> selectedAcousticUnitTypesAndName)
        {
            ArraySystemBase system = GetArraySystem(arrayId, configuration);
            var groundStackSystem = system as GroundStackSystem;
            List<string> uniqueSelectedAcousticUnitTypes = GetUniqueSelectedAcousticUnitTypes(
                selectedAcousticUnitTypesAndName.Keys.ToList(),
                configuration);
            return groundStackSystem.GetGroundStackArray(GetArrayMakeType(uniqueSelectedAcousticUnitTypes),
                selectedAcousticUnitTypesAndName.Values.ToList());
        }

        /// <summary>
        /// Builds the ground-stack array from the selection, then reads the hardware names for one
        /// speaker; it throws wherever GetGroundStackArray throws.
        /// </summary>
        public HardwareNames GetHardwares(string arrayId, string configuration,
            Dictionary<string, string> selectedAcousticUnitTypesAndName, string speakerName)
        {
            GroundStackArray system =
                GetGroundStackArray(arrayId, configuration, selectedAcousticUnitTypesAndName);
            return system.GetHardwareNames(speakerName);
        }

        /// <summary>
        /// Always looks under the ground-stack configuration; returns an empty string for an
        /// unknown baseplate id and throws when no ground-stack system exists for the id.
        /// </summary>
        public string GetBasePlateName(string arrayId, string baseplateId)
        {
            ArraySystemBase system = GetArraySystem(arrayId, Configuration.GroundStackArray.GetEnumDescription());
            var groundStackSystem = system as GroundStackSystem;
            var baseplateName = string.Empty;
            if (groundStackSystem.AllBasePlates.TryGetValue(baseplateId, out var basePlate))
            {
                baseplateName = basePlate;
            }

            return baseplateName;
        }

        /// <summary>
        /// For point-source systems the productId is not consulted and the system's primary unit
        /// name is returned; otherwise the first unit with that ProductId is used, and an empty
        /// string is returned when none matches.
        /// </summary>
        public string GetAcousticUnitName(string arrayId, string configuration, string productId)
        {
            string primarySpeakerName = string.Empty;
            if (IsPointSourceSystem(configuration))
            {
                PointSource system = GetPointSourceSystem(arrayId);
                primarySpeakerName = system.PrimaryAcousticUnitName;
            }
            else
            {
                List<ArrayAcousticUnit> system = GetAllAcousticUnitsOfArray(arrayId, configuration);
                ArrayAcousticUnit unit = system.FirstOrDefault(i => i.ProductId == productId);
                if (unit != null)
                {
                    primarySpeakerName = unit.AcousticUnitName;
                }
            }

            return primarySpeakerName;
        }

        /// <summary>
        /// The "as" cast gives null both when no point-source system exists and when the match is
        /// another type.
        /// </summary>
        public PointSource GetPointSourceSystem(string arrayId)
        {
            return GetArraySystem(arrayId, Configuration.PointSource.GetEnumDescription()) as PointSource;
        }

        /// <summary>
        /// Throws NullReferenceException when no system has this configuration, as do the next
        /// three property readers.
        /// </summary>
        public bool IsConfigurablePinPosition(string arrayId, string configuration)
        {
            ArraySystemBase system = GetArraySystem(arrayId, configuration);
            return system.ConfigurablePinPosition;
        }

        public bool AreBaseplatesShared(string arrayId, string configuration)
        {
            ArraySystemBase system = GetArraySystem(arrayId, configuration);
            return system.SharedBaseplates;
        }

        /// <summary>
        /// Returns false when the system has no rear map or the product id is not in it; only a
        /// stored true gives true.
        /// </summary>
        public bool IsRearAllowed(string arrayId, string configuration, string productId)
        {
            ArraySystemBase system = GetArraySystem(arrayId, configuration);
            return system.ProductIdAndRearAllowed != null && system.ProductIdAndRearAllowed.ContainsKey(productId) &&
                   system.ProductIdAndRearAllowed[productId];
        }

        public bool IsAutoSplayDisabled(string arrayId, string configuration)
        {
            ArraySystemBase system = GetArraySystem(arrayId, configuration);
            return system.IsAutoSplayDisabled;
        }

        /// <summary>
        /// Configuration checks compare with enum descriptions using exact string equality; a null
        /// configuration throws NullReferenceException.
        /// </summary>
        public bool IsSuspendedSystem(string configuration)
        {
            return configuration.Equals(Configuration.SuspendedArray.GetEnumDescription()) ||
                   configuration.Equals(Configuration.SuspendedSubwooferArray.GetEnumDescription());
        }

        public bool IsGroundStackArray(string configuration)
        {
            return configuration.Equals(Configuration.GroundStackArray.GetEnumDescription());
        }

        public bool IsPointSourceSystem(string configuration)
        {
            return configuration.Equals(Configuration.PointSource.GetEnumDescription());
        }

        public bool IsDistributedSubwooferSystem(string configuration)
        {
            return configuration.Equals(Configuration.DistributedSubwooferArray.GetEnumDescription());
        }

        /// <summary>
        /// Covers both subwoofer configurations, so a suspended subwoofer array is also counted by
        /// IsSuspendedSystem.
        /// </summary>
        public bool IsSubwooferSystem(string configuration)
        {
            return configuration.Equals(Configuration.SuspendedSubwooferArray.GetEnumDescription()) ||
                   configuration.Equals(Configuration.DistributedSubwooferArray.GetEnumDescription());
        }

        /// <summary>
        /// Selected unit type keys are normalised to decide standalone or mixed, and the unit names
        /// are passed in dictionary order together with the optional suspension mode.
        /// </summary>
        public SuspendedArray GetSuspendedArray(string arrayId, string configuration, int? suspensionMode,
            Dictionary<string, string> selectedAcousticUnitTypes)
        {
            ArraySystemBase system = GetArraySystem(arrayId, configuration);
            var suspendedSystem = system as SuspendedSystem;
            List<string> uniqueSelectedAcousticUnitTypes =
                GetUniqueSelectedAcousticUnitTypes(selectedAcousticUnitTypes.Keys.ToList(),
                    configuration);
            return suspendedSystem.GetSuspendedArray(suspensionMode, selectedAcousticUnitTypes.Values.ToList(),
                GetArrayMakeType(uniqueSelectedAcousticUnitTypes));
        }

        /// <summary>
        /// Suspended configurations always build the array with no suspension mode. Point source
        /// uses the point-source system, and every other configuration, distributed subwoofer
        /// included, takes the ground-stack path.
        /// </summary>
        public List<PresetAndCircuitGroupingModel> GetPresetsForCurrentArray(string arrayId,
            string configuration, int? suspensionMode, Dictionary<string, string> selectedAcousticUnitTypes,
            bool isMixedWithIdenticalSpeaker = false)
        {
            List<PresetAndCircuitGroupingModel> system;
            if (IsSuspendedSystem(configuration))
            {
                SuspendedArray suspendedArray = GetSuspendedArray(arrayId, configuration, null,
                    selectedAcousticUnitTypes);
                system = suspendedArray.GetPresetAndCircuitGroup(isMixedWithIdenticalSpeaker);
            }
            else if (IsPointSourceSystem(configuration))
            {
                PointSource pointSourceSystem = GetPointSourceSystem(arrayId);
                system = pointSourceSystem.GetPresetAndCircuitGroup(isMixedWithIdenticalSpeaker);
            }
            else
            {
                GroundStackArray groundStackArray =
                    GetGroundStackArray(arrayId, configuration, selectedAcousticUnitTypes);
                system = groundStackArray.GetPresetAndCircuitGroup(isMixedWithIdenticalSpeaker);
            }

            return system;
        }

        /// <summary>
        /// Subwoofer configurations short-circuit to a single entry built from the enum name, not
        /// its description. Otherwise the passed list is rewritten in place, duplicates are removed
        /// and the rest is sorted.
        /// </summary>
        private List<string> GetUniqueSelectedAcousticUnitTypes(List<string> selectedAcousticUnitTypes,
            string configuration)
        {
            if (IsSubwooferSystem(configuration))
            {
                return new List<string> { AcousticUnitType.PrimarySpeaker.ToString() };
            }

            for (var i = 0; i < selectedAcousticUnitTypes.Count; i++)
            {
                // For example, ["IdenticalSecondarySpeaker","PrimarySpeaker","SecondarySpeaker"]
                // becomes ["SecondarySpeaker","PrimarySpeaker","SecondarySpeaker"], then distinct
                // and sorted ["PrimarySpeaker","SecondarySpeaker"].
                if (selectedAcousticUnitTypes[i].StartsWith(IDENTICAL))
                {
                    string s = selectedAcousticUnitTypes[i].Remove(0, IDENTICAL.Length);
                    // Replacing the whole string with its stripped tail leaves just that tail;
                    // "CasterSubwoofer" becomes "Subwoofer".
                    selectedAcousticUnitTypes[i] = selectedAcousticUnitTypes[i]
                        .Replace(selectedAcousticUnitTypes[i], s);
                }

                if (selectedAcousticUnitTypes[i].StartsWith(CASTER))
                {
                    string s = selectedAcousticUnitTypes[i].Remove(0, CASTER.Length);
                    selectedAcousticUnitTypes[i] = selectedAcousticUnitTypes[i]
                        .Replace(selectedAcousticUnitTypes[i], s);
                }
            }

            var distinctList = selectedAcousticUnitTypes.Distinct().ToList();
            // Sort uses the default string comparer, so the order depends on the current culture.
            distinctList.Sort();
            return distinctList;
        }

        /// <summary>
        /// MixedArray when the list contains the description of any of the five listed unit types;
        /// any other list, an empty one included, gives Standalone.
        /// </summary>
        public ArrayMakeType GetArrayMakeType(List<string> uniqueAcousticUnitType)
        {
            ArrayMakeType arrayMakeType = ArrayMakeType.Standalone;
            if (uniqueAcousticUnitType.Contains(AcousticUnitType.SecondarySpeaker.GetEnumDescription()) ||
                uniqueAcousticUnitType.Contains(AcousticUnitType.IdenticalSecondarySpeaker
                    .GetEnumDescription()) ||
                uniqueAcousticUnitType.Contains(AcousticUnitType.Subwoofer.GetEnumDescription()) ||
                uniqueAcousticUnitType.Contains(AcousticUnitType.IdenticalSubwoofer.GetEnumDescription()) ||
                uniqueAcousticUnitType.Contains(AcousticUnitType.CasterSubwoofer.GetEnumDescription()))
            {
                arrayMakeType = ArrayMakeType.MixedArray;
            }

            return arrayMakeType;
        }

        /// <summary>
        /// Returns the descriptions of the suspension types in the dictionary's key order; the
        /// frame values are not used.
        /// </summary>
        public List<string> GetSuspensionPoints(Dictionary<ArrayFrameSuspensionType, ArrayFrames> arraySuspensions)
        {
            var suspensionPoints = new List<string>();
            foreach (var type in arraySuspensions.Keys)
            {
                suspensionPoints.Add(type.GetEnumDescription());
            }

            return suspensionPoints;
        }

        /// <summary>
        /// True only when the unit list has both a primary and an identical primary unit; throws
        /// when id and configuration resolve to no system.
        /// </summary>
        public bool IsPrimaryAndIdenticalAvailable(string arrayId, string configuration)
        {
            List<ArrayAcousticUnit> acousticUnits = GetAllAcousticUnitsOfArray(arrayId, configuration);
            ArrayAcousticUnit primaryUnit = acousticUnits.FirstOrDefault(x =>
                x.AcousticUnitType.Equals(AcousticUnitType.PrimarySpeaker));
            ArrayAcousticUnit identicalPrimaryUnit = acousticUnits.FirstOrDefault(x =>
                x.AcousticUnitType.Equals(AcousticUnitType.IdenticalPrimarySpeaker));

            if (primaryUnit != null && identicalPrimaryUnit != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Finds the id's series, then gathers primary unit names of enabled distributed-subwoofer
        /// systems in that series. An id in no series gives a null series name, which makes the
        /// indexer throw.
        /// </summary>
        public List<string> GetMeldavelPrimaryAcousticUnitNames(string arrayId)
        {
            var primaryAcousticUnit = new List<string>();
            string seriesName = GetSeriesNameByArrayId(arrayId);
            foreach (var systems in _predictionSystems.PredictionSystems[seriesName].ArraySystems.Values)
            {
                foreach (ArraySystemBase system in systems)
                {
                    if (system.ArrayConfiguration.Equals(Configuration.DistributedSubwooferArray
                            .GetEnumDescription()) &&
                        system.Enabled)
                    {
                        primaryAcousticUnit.Add(system.PrimaryAcousticUnitName);
                    }
                }
            }

            return primaryAcousticUnit;
        }

        /// <summary>
        /// Collects the ids of enabled distributed-subwoofer systems in the series and caches them
        /// per series name; an unknown series throws KeyNotFoundException.
        /// </summary>
        public List<string> GetMeldavelProductIds(string seriesName)
        {
            if (_meldavelArrayIdsBySeriesName.TryGetValue(seriesName, out var cachedMeldavelProductIds))
            {
                return cachedMeldavelProductIds;
            }

            var meldavelProductIds = new List<string>();

            foreach (var systems in _predictionSystems.PredictionSystems[seriesName].ArraySystems.Values)
            {
                foreach (ArraySystemBase system in systems)
                {
                    if (system.ArrayConfiguration.Equals(Configuration.DistributedSubwooferArray
                            .GetEnumDescription()) &&
                        system.Enabled)
                    {
                        meldavelProductIds.Add(system.ArrayID);
                    }
                }
            }

            _meldavelArrayIdsBySeriesName[seriesName] = meldavelProductIds;
            return meldavelProductIds;
        }

        /// <summary>
        /// Throws NullReferenceException when no system has this configuration.
        /// </summary>
        public string GetAmplifierType(string arrayId, string configuration)
        {
            ArraySystemBase system = GetArraySystem(arrayId, configuration);
            return system.GetAmplifierType();
        }

        /// <summary>
        /// Always reads the distributed-subwoofer configuration of the id; throws when the id has
        /// none.
        /// </summary>
        public bool IsMixAllowedForMeldavel(string arrayId)
        {
            ArraySystemBase system =
                GetArraySystem(arrayId, Configuration.DistributedSubwooferArray.GetEnumDescription());
            return system.IsMixAllowed;
        }

        /// <summary>
        /// True when any system under the id, in any configuration, has at least one unit with an
        /// amplification mode; an unknown id gives false.
        /// </summary>
        public bool HasBiAmp(string arrayId)
        {
            bool hasBiAmp = false;
            var disctionaryOfAcousticUnits = new Dictionary<string, UnitTypeProductIdModel>();
            List<ArraySystemBase> systems = GetArraySystems(arrayId);
            foreach (ArraySystemBase sysytem in systems)
            {
                // FirstOrDefault on a dictionary yields a default pair with a null Key when no
                // unit qualifies, which the next check detects.
                KeyValuePair<string, UnitTypeProductIdModel> unitTypeProductId = sysytem.GetAllAcousticUnitsOfArray()
                    .FirstOrDefault(x => x.Value.HasAmplicationMode);
                if (unitTypeProductId.Key != null)
                {
                    disctionaryOfAcousticUnits[unitTypeProductId.Key] = unitTypeProductId.Value;
                }
            }

            if (disctionaryOfAcousticUnits.Count != 0)
            {
                hasBiAmp = true;
            }

            return hasBiAmp;
        }

        /// <summary>
        /// Concatenates the identical speaker ids of every system under the id, so ids repeated
        /// across configurations appear more than once; an unknown id gives an empty list.
        /// </summary>
        public List<string> HasIdenticalSpeaker(string arrayId)
        {
            var idenProductIds = new List<string>();
            List<ArraySystemBase> arraySystems = GetArraySystems(arrayId);
            foreach (ArraySystemBase system in arraySystems)
            {
                idenProductIds.AddRange(system.GetIdenticalSpeakerIds());
            }

            return idenProductIds;
        }

        public bool IsAngleCompensationRequired(string arrayId, string configuration)
        {
            ArraySystemBase system = GetArraySystem(arrayId, configuration);
            return system.AngleCompensationRequired;
        }

        public Dictionary<string, string> GetSupportedModels(string arrayId, string configuration)
        {
            ArraySystemBase system = GetArraySystem(arrayId, configuration);
            return system.SupportedModels;
        }

        /// <summary>
        /// Parses the system's orientation text, case-sensitive; text that does not parse leaves
        /// the enum's default value, and no matching system throws.
        /// </summary>
        public HornOrientation GetHornOrientation(string loudSpeakerSystemId, string configuration)
        {
            ArraySystemBase system = GetArraySystem(loudSpeakerSystemId, configuration);
            Enum.TryParse(system.HornOrientation, out HornOrientation orientation);
            return orientation;
        }

        /// <summary>
        /// Reads the first system under the id; an unknown id gives an empty list, and indexing it
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public string GetGllModelName(string arrayId)
        {
            List<ArraySystemBase> arraySystems = GetArraySystems(arrayId);
            return arraySystems[0].GllModelName;
        }

        /// <summary>
        /// Same first-system read as GetGllModelName, with the same throw for an unknown id.
        /// </summary>
        public bool IsEBValuesReversedInPickPoint(string arrayId)
        {
            List<ArraySystemBase> arraySystems = GetArraySystems(arrayId);
            return arraySystems[0].IsPickpointReversed;
        }

        /// <summary>
        /// On a miss it finds the first unit, across all series and systems, whose name key equals
        /// the speaker name and copies its product id and four off-axis angles.
        /// </summary>
        private ArrayOffAxisAngles GetOffAxisAngleByPrimarySpeakerName(string primarySpeakerName)
        {
            ArrayOffAxisAngles unitType;
            if (_arrayOffAxisAnglesByPrimarySpeakerName.TryGetValue(primarySpeakerName, out unitType))
            {
                return unitType;
            }

            foreach (ArraySeries arraySeries in _predictionSystems.PredictionSystems.Values)
            {
                foreach (List<ArraySystemBase> systems in arraySeries.ArraySystems.Values)
                {
                    foreach (ArraySystemBase system in systems)
                    {
                        Dictionary<string, UnitTypeProductIdModel> acousticUnits = system.GetAllAcousticUnitsOfArray();
                        foreach (var unit in acousticUnits)
                        {
                            if (unit.Key == primarySpeakerName)
                            {
                                unitType = new ArrayOffAxisAngles()
                                {
                                    ProductId = unit.Value.ProductId,
                                    OffAxisAngle = unit.Value.OffAxis,
                                    OffAxisVAngle = unit.Value.OffAxisV,
                                    OffAxisAngleWhenRolledObs90Deg = unit.Value.OffAxisWhenRolledObs90Deg,
                                    OffAxisVAngleWhenRolledObs90Deg = unit.Value.OffAxisVWhenRolledObs90Deg
                                };
                                // Unlike the id and name lookups, each loop level stops as soon as
                                // a unit is found, so the first match in scan order wins.
                                break;
                            }
                        }

                        if (unitType != null)
                        {
                            break;
                        }
                    }

                    if (unitType != null)
                    {
                        break;
                    }
                }

                if (unitType != null)
                {
                    break;
                }
            }

            // Unmatched names cache and return null.
            _arrayOffAxisAnglesByPrimarySpeakerName[primarySpeakerName] = unitType;
            return unitType;
        }

        /// <summary>
        /// An id with systems takes its angles from the first system. Otherwise the id is treated
        /// as a unit product id: its unit name is found, and that unit's angles are returned, or
        /// null.
        /// </summary>
        public ArrayOffAxisAngles GetArrayOffAxisAngles(string arrayId)
        {
            var model = new ArrayOffAxisAngles();
            List<ArraySystemBase> systems = GetArraySystems(arrayId);
            if (systems.Count > 0)
            {
                ArraySystemBase system = systems[0];
                // ProductId is set to the requested id here; in the fallback it comes from the
                // matched unit instead.
                model.ProductId = arrayId;
                model.OffAxisAngle = system.OffAxisAngle;
                model.OffAxisVAngle = system.OffAxisVAngle;
                model.OffAxisAngleWhenRolledObs90Deg = system.OffAxisAngleWhenRolledObs90Deg;
                model.OffAxisVAngleWhenRolledObs90Deg = system.OffAxisVAngleWhenRolledObs90Deg;
            }
            else
            {
                string primarySpeakerName = GetPrimarySpeakerNameByArrayID(arrayId);
                model = primarySpeakerName == null ? null : GetOffAxisAngleByPrimarySpeakerName(primarySpeakerName);
            }

            return model;
        }
    }
}
