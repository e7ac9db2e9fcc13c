/*
 * Answers a suspended system's default and catalogue queries from its SuspendedArrays tree, which
 * is keyed by mode, then by array make, and ends in a list of arrays. The default queries pass
 * through GetDefaultSuspendedArray, which picks the first array under DefaultModeType and
 * DefaultArrayMake, and then ask that array or its default frame. The catalogue queries walk every
 * mode, make and array and merge the results, dropping duplicates by name or by product id.
 * Pullback names are resolved through a private PullbackAccessoriesBase, which the
 * PullbackAccessories property reads and replaces.
 */
using CommonSgfEnums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using PredictionSystems.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;
namespace PredictionSystems
{
    public class SuspendedSystem : ArraySystemBase
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public ModeType DefaultModeType { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public ArrayMakeType DefaultArrayMake { get; set; }
        /// <summary>
        /// The property below forwards to this object, so a value set there or deserialized into it
        /// is the one that GetPullbackFrameId reads.
        /// </summary>
        private PullbackAccessoriesBase _pullbackAccessories = new PullbackAccessoriesBase();
        public Dictionary<string, string> PullbackAccessories
        {
            get
            {
                return _pullbackAccessories.PullbackAccessories;
            }
            set
            {
                _pullbackAccessories.PullbackAccessories = value;
            }
        }
        public bool ShowSuspensionMode { get; set; }
        /// <summary>
        /// Starts empty; the lookups below index it directly by the default mode and make.
        /// </summary>
        public IDictionary<ModeType, Dictionary<ArrayMakeType, List<SuspendedArray>>> SuspendedArrays { get; set; } = new Dictionary<ModeType, Dictionary<ArrayMakeType, List<SuspendedArray>>>();
        public override bool HasDefaultBottomFrame()
        {
            var lastArray = this.GetDefaultSuspendedArray();
            return lastArray.HasBottomFrame(lastArray.GetDefaultArrayFrame());
        }
        public override string GetDefaultHardwareID()
        {
            var lastArray = this.GetDefaultSuspendedArray();
            return lastArray.GetDefaultArrayFrameID(lastArray.DefaultSuspensionType);
        }
        public override string GetDefaultHardwareName()
        {
            var lastArray = this.GetDefaultSuspendedArray();
            return lastArray.GetDefaultArrayFrameName(lastArray.DefaultSuspensionType);
        }
        /// <summary>
        /// The indexers throw KeyNotFoundException when the default mode or make has no entry. An
        /// empty list yields null, and every caller then dereferences it.
        /// </summary>
        public SuspendedArray GetDefaultSuspendedArray()
        {
            var defaultArray = SuspendedArrays[this.DefaultModeType][this.DefaultArrayMake].FirstOrDefault();
            return defaultArray;
        }
        public override IList<string> GetDefaultSpeakerPresets()
        {
            var lastArray = this.GetDefaultSuspendedArray();
            return lastArray.GetDefaultSpeakerPresets();
        }

        public override string GetDefaultPresetID()
        {
            var lastArray = this.GetDefaultSuspendedArray();
            return lastArray.GetDefaultPresetID();
        }

        public override string GetAmplifierType()
        {
            var lastArray = this.GetDefaultSuspendedArray();
            return lastArray.GetAmplifierType();
        }

        public override string GetDefaultCircuitGroup()
        {
            var lastArray = this.GetDefaultSuspendedArray();
            return lastArray.GetDefaultCircuitGroup();
        }
        /// <summary>
        /// Reverse-looks-up a preset display value to its id, first in the first unit's presets and
        /// then in that unit's identical speaker. A miss gives a default pair whose Key is null,
        /// which is why IsNullOrEmpty is the test. For example, with Presets {"p1":"Flat"}, the
        /// value "Flat" gives "p1". A merged label such as "A/C" matches neither map and returns
        /// null. The fallback throws if the unit has no identical speaker.
        /// </summary>
        public override string GetSpeakerPresetID(string presetValue)
        {
            var lastArray = this.GetDefaultSuspendedArray();
            var settings = lastArray.AcousticUnits.FirstOrDefault().Value;
            var presetID = settings.Presets.Where(x => x.Value.Equals(presetValue)).FirstOrDefault().Key;
            if (string.IsNullOrEmpty(presetID))
            {
                presetID = settings.IdenticalSpeaker.Presets.Where(x => x.Value.Equals(presetValue)).FirstOrDefault().Key;
            }
            return presetID;
        }
        public override string GetDefaultExtensionBarLocation()
        {
            var lastArray = this.GetDefaultSuspendedArray();
            return lastArray.GetArrayFramePropertyDefault(lastArray.GetDefaultArrayFrame(), ArrayFrameOptionType.ExtensionBarLocation);
        }
        public override string GetDefaultExtensionBarPosition()
        {
            var lastArray = this.GetDefaultSuspendedArray();
            return lastArray.GetArrayFramePropertyDefault(lastArray.GetDefaultArrayFrame(), ArrayFrameOptionType.ExtensionBarPosition);
        }
        public override bool HasDefaultExtensionBar()
        {
            var lastArray = this.GetDefaultSuspendedArray();
            return lastArray.HasExtensionBar(lastArray.GetDefaultArrayFrame());
        }
        public override List<string> GetDefaultHardwareNames()
        {
            var lastArray = this.GetDefaultSuspendedArray();
            return lastArray.GetArrayFramesName(lastArray.DefaultSuspensionType); ;
        }
        public override List<string> GetDefaultExtensionBarPostions()
        {
            var lastArray = this.GetDefaultSuspendedArray();
            return lastArray.GetArrayFramePropertyOptions(lastArray.GetDefaultArrayFrame(), ArrayFrameOptionType.ExtensionBarPosition);
        }
        public override List<string> GetDefaultExtensionBarLocations()
        {
            var lastArray = this.GetDefaultSuspendedArray();
            return lastArray.GetArrayFramePropertyOptions(lastArray.GetDefaultArrayFrame(), ArrayFrameOptionType.ExtensionBarLocation);
        }

        public override List<string> GetDefaultBottomFrameOptions()
        {
            var lastArray = this.GetDefaultSuspendedArray();
            return lastArray.GetArrayFramePropertyOptions(lastArray.GetDefaultArrayFrame(), ArrayFrameOptionType.BottomFrameType);
        }

        public override List<string> GetDefaultPullBackOptions()
        {
            var lastArray = this.GetDefaultSuspendedArray();
            return lastArray.GetArrayFramePropertyOptions(lastArray.GetDefaultArrayFrame(), ArrayFrameOptionType.PullBack);
        }
        /// <summary>
        /// Covers arrays under every mode and make, enabled or not, and keeps duplicate ids.
        /// </summary>
        public override List<string> GetAllArrayFrameIDs()
        {
            var arrayFrameIds = new List<string>();
            foreach (var arraySuspension in SuspendedArrays.Values)
            {
                foreach (var arrayMake in arraySuspension.Values)
                {
                    foreach (var array in arrayMake)
                    {
                        arrayFrameIds.AddRange(array.GetAllArrayFrameIDs());
                    }
                }
            }
            return arrayFrameIds;
        }
        /// <summary>
        /// Skips disabled arrays. On a name clash between arrays the first one found wins, whereas
        /// a clash inside one array throws in SuspendedArray.
        /// </summary>
        public override Dictionary<string, UnitTypeProductIdModel> GetAllAcousticUnitsOfArray()
        {
            var resultantSpeakers = new Dictionary<string, UnitTypeProductIdModel>();
            foreach (var arraySuspension in this.SuspendedArrays.Values)
            {
                foreach (var arrayMake in arraySuspension.Values)
                {
                    foreach (var array in arrayMake)
                    {
                        if (array.Enabled)
                        {
                            var speakers = array.GetAllAcousticUnitsOfArray();
                            foreach (var speaker in speakers)
                            {
                                if (!resultantSpeakers.ContainsKey(speaker.Key))
                                {
                                    resultantSpeakers.Add(speaker.Key, speaker.Value);
                                }
                            }
                        }                    
                    }
                }
            }
            return resultantSpeakers;
        }
        /// <summary>
        /// Same merge as above, but the caster flag is passed on to each array.
        /// </summary>
        public override Dictionary<string, UnitTypeProductIdModel> GetAllAcousticUnitsOfArray(bool isCasterAdded)
        {
            var resultantSpeakers = new Dictionary<string, UnitTypeProductIdModel>();
            foreach (var arraySuspension in this.SuspendedArrays.Values)
            {
                foreach (var arrayMake in arraySuspension.Values)
                {
                    foreach (var array in arrayMake)
                    {
                        if (array.Enabled)
                        {
                            var speakers = array.GetAllAcousticUnitsOfArray(isCasterAdded);
                            foreach (var speaker in speakers)
                            {
                                if (!resultantSpeakers.ContainsKey(speaker.Key))
                                {
                                    resultantSpeakers.Add(speaker.Key, speaker.Value);
                                }
                            }
                        }
                    }
                }
            }
            return resultantSpeakers;
        }

        /// <summary>
        /// Unlike the unit maps above, this includes disabled arrays and skips only null entries.
        /// GroupBy keeps groups in the order each product id first appears, so the first record
        /// found for each product id is kept, including a preset list already merged for that
        /// array.
        /// </summary>
        public override List<PresetAndCircuitGroupingModel> GetPresetAndCircuitGroup(bool isMixedWithIdenticalSpeaker = false)
        {
            var resultantPresetsAndCircuitGroup = new List<PresetAndCircuitGroupingModel>();
            foreach (var arraySuspension in this.SuspendedArrays.Values)
            {
                foreach (var arrayMake in arraySuspension.Values)
                {
                    foreach (var array in arrayMake)
                    {
                        if(array!= null)
                        {
                            resultantPresetsAndCircuitGroup.AddRange(array.GetPresetAndCircuitGroup(isMixedWithIdenticalSpeaker));
                        }
                    }
                }
            }
            return resultantPresetsAndCircuitGroup.GroupBy(x => x.ProductId).Select(x => x.First()).ToList();
        }

        /// <summary>
        /// Returns the mode keys as enum names, in the dictionary's enumeration order.
        /// </summary>
        public List<string> GetSuspensionModeType()
        {
            var suspensionModeType = new List<string>();
            foreach (var suspensionMode in SuspendedArrays)
            {
                suspensionModeType.Add(suspensionMode.Key.ToString());
            }
            return suspensionModeType;
        }

        public override string GetDefaultFrameOrientation()
        {
            var lastArray = this.GetDefaultSuspendedArray();
            return lastArray.GetArrayFramePropertyDefault(lastArray.GetDefaultArrayFrame(), ArrayFrameOptionType.ArrayFrameOrientation);
        }

        /// <summary>
        /// Returns the first array, under the given mode (or the default mode) and make, whose
        /// units include every selected name. It checks through the overload that also lists
        /// casters, and it considers disabled arrays too. For example, selected [X,Y] against units
        /// {X,Y,Z} leaves Except empty, so that array matches. An empty selection matches the first
        /// array. With no match, it returns a new SuspendedArray whose AcousticUnits is null.
        /// </summary>
        public SuspendedArray GetSuspendedArray(int? suspensionMode, List<string> selectedAcousticUnitNames, ArrayMakeType arrayMakeType)
        {
            var suspendedArray = new SuspendedArray();
            // An int that is not a key in SuspendedArrays fails at the indexer below with
            // KeyNotFoundException.
            var modeType = suspensionMode != null ? (ModeType)suspensionMode : this.DefaultModeType;
            var suspendedArrayList = SuspendedArrays[modeType][arrayMakeType];
            foreach (var array in suspendedArrayList)
            {
                var allAcousticUnitsInArray = array.GetAllAcousticUnitsOfArray();
                if (!selectedAcousticUnitNames.Except(allAcousticUnitsInArray.Keys.ToList()).Any())
                {
                    suspendedArray = array;
                    break;
                }
            }
            return suspendedArray;
        }

        /// <summary>
        /// This method and the next two read from the default array's default frame, or from the
        /// default array itself.
        /// </summary>
        public override int GetDefaultExtensionBarCount()
        {
            return this.GetDefaultSuspendedArray().GetDefaultArrayFrame().ExtBarCount;
        }
        public override int? GetDefaultFrameBarCount()
        {
            return this.GetDefaultSuspendedArray().GetDefaultArrayFrame().FrameBarCount;
        }
        public override ArrayFrameSuspensionType GetDefaultArrayFrameSuspensionType()
        {
            return this.GetDefaultSuspendedArray().DefaultSuspensionType;
        }

        public override List<string> GetIdenticalSpeakerIds()
        {
            var defaultArray = this.GetDefaultSuspendedArray();
            return defaultArray.GetIdenticalSpeakerIds();
        }

        /// <summary>
        /// Returns an empty string for an unknown pullback name.
        /// </summary>
        public override string GetPullbackFrameId(string pullbackName)
        {
            return _pullbackAccessories.GetPullbackFrameId(pullbackName);
        }

        public override bool GetDefaultIsRC500Compatible()
        {
            return this.GetDefaultSuspendedArray().GetDefaultArrayFrame().RC500Compatible;
        }
    }
}
