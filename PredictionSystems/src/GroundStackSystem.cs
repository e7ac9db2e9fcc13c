using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using PredictionSystems.Models;
using System.Collections.Generic;
using System.Linq;
using Utilities;

namespace PredictionSystems
{
  /// <summary>
  /// Model to hold ground stack arrays
  /// </summary>  
  public class GroundStackSystem : ArraySystemBase
  {
    public GroundStackSystem()
    {
      // Ground stacks are not splayed automatically, so auto splay is off from construction.
      IsAutoSplayDisabled = true;
    }
    /// <summary>    
    /// Dictionary to hold the arrays supported by ground stack system
    /// This dictionary can have multiple entries one for each make. 
    /// Key : ArrayMake
    /// Value - A sub collection of GroundStackArray with the all the array properties 
    /// </summary>
    public IDictionary<ArrayMakeType, List<GroundStackArray>> GroundStackArrays { get; set; } = new Dictionary<ArrayMakeType, List<GroundStackArray>>();

    /// <summary>
    /// This IDictionary is for array design tool - To get Hardware id for selected hardware
    /// key: BasePlate Name, Value: BasePlate Id
    /// </summary>
    public IDictionary<string, string> AllBasePlates { get; set; } = new Dictionary<string, string>();

    /// <summary>
    /// Property responsible for holding the information about Default array Make
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public ArrayMakeType DefaultArrayMake { get; set; }

    /// <summary>
    /// Method to Get Hardware ID for given speaker
    /// </summary>   
    public override string GetDefaultHardwareID()
    {
      var defaultArray = GetDefaultGroundStackArray();
      return defaultArray.DefaultBasePlates[PrimaryAcousticUnitName].Value;
    }

    /// <summary>
    /// Method to Get Hardware Name for given speaker
    /// </summary>   
    public override string GetDefaultHardwareName()
    {
      var defaultArray = GetDefaultGroundStackArray();
      return defaultArray.GetDefaultBasePlateName();
    }

    /// <summary>
    /// Method to Get default array from default make
    /// </summary>    
    public GroundStackArray GetDefaultGroundStackArray() => GroundStackArrays[DefaultArrayMake][0];

    /// <summary>
    /// Method to Get default presets for Main Speaker
    /// </summary>   
    public override IList<string> GetDefaultSpeakerPresets()
    {
      var defaultArray = GetDefaultGroundStackArray();
      return defaultArray.AcousticUnits[EnumHelper.GetEnumDescription(AcousticUnitType.PrimarySpeaker)].Presets.Values.ToList();
    }

    /// <summary>
    /// Method to default presets Id of Main Speaker
    /// </summary>   
    public override string GetDefaultPresetID()
    {
      var defaultArray = GetDefaultGroundStackArray();
      // Uses the first unit in dictionary order, which is not necessarily the primary speaker.
      var arraySettings = defaultArray.AcousticUnits.FirstOrDefault();
      var presetId = arraySettings.Value.DefaultPresetID;
      return presetId;
    }

    /// <summary>
    /// Method to Get amplifier type of given array      
    /// </summary>    
    public override string GetAmplifierType()
    {
      var defaultArray = GetDefaultGroundStackArray();
      return defaultArray.GetAmplifierType();
    }

    /// <summary>
    /// Method to Get default circuit grouping
    /// </summary> 
    public override string GetDefaultCircuitGroup()
    {
      var defaultArray = GetDefaultGroundStackArray();
      var arraySettings = defaultArray.AcousticUnits.FirstOrDefault();
      var grouping = arraySettings.Value.DefaultCircuitGrouping;
      return grouping;
    }

    /// <summary>
    /// Method to get preset ID from preset.
    /// </summary> 
    public override string GetSpeakerPresetID(string presetValue)
    {
      var defaultArray = GetDefaultGroundStackArray();
      var selectedAcousticUnit = defaultArray.AcousticUnits.FirstOrDefault();
      // A missing preset gives a default pair with a null Key, which then triggers the fallback to
      // the identical speaker.
      var presetId = selectedAcousticUnit.Value.Presets.FirstOrDefault(x => x.Value.Equals(presetValue)).Key;
      if (string.IsNullOrEmpty(presetId))
      {
        // Throws NullReferenceException when the preset is not found and the first unit has no
        // identical speaker, and returns null when neither has it.
        presetId = selectedAcousticUnit.Value.IdenticalSpeaker.Presets.FirstOrDefault(x => x.Value.Equals(presetValue)).Key;
      }

      return presetId;
    }

    /// <summary>
    /// Method to Get default hardware names for Main Speaker
    /// </summary>   
    public override List<string> GetDefaultHardwareNames()
    {
      var defaultArray = GetDefaultGroundStackArray();
      return defaultArray.GetBasePlateNames(PrimaryAcousticUnitName).Values.ToList();
    }

    /// <summary>
    ///  Method to Get presets, circuit group and hardware name associated with given speaker from each array
    /// </summary>
    public override List<PresetAndCircuitGroupingModel> GetPresetAndCircuitGroup(bool isMixedWithIdenticalSpeaker = false)
    {
      List<PresetAndCircuitGroupingModel> collectionOfSpeakerPresetAndCircuit = new List<PresetAndCircuitGroupingModel>();
      foreach (var groundstackArraylists in this.GroundStackArrays.Values)
      {
        foreach (var groundstackArray in groundstackArraylists)
        {
          collectionOfSpeakerPresetAndCircuit.AddRange(groundstackArray.GetPresetAndCircuitGroup(isMixedWithIdenticalSpeaker));
        }
      }

      // Keeps one entry per ProductId, the first one met while walking the makes and their arrays
      // in order, so earlier arrays take priority.
      return collectionOfSpeakerPresetAndCircuit.GroupBy(x => x.ProductId).Select(x => x.First()).ToList();
    }

    /// <summary>
    /// Method to get subarray with all the specified speakers.
    /// </summary>    
    public GroundStackArray GetGroundStackArray(ArrayMakeType arrayMakeType, List<string>selectedAcousticUnitNames)
    {
      // When no array holds every selected name, an empty array is returned instead of null, so
      // its dictionaries other than BasePlates are null.
      GroundStackArray subArray = new GroundStackArray();
      var selectedGroundStackArrays = this.GroundStackArrays[arrayMakeType];
      foreach (var gsArray in selectedGroundStackArrays)
      {
        var productIdCollection = gsArray.GetAllAcousticUnitsOfArray();
        // Matches the first array whose unit names, including caster subs, cover every selected
        // name. An empty selection matches the first array.
        if(!selectedAcousticUnitNames.Except(productIdCollection.Keys.ToList()).Any())
        {
          subArray = gsArray;
          break;
        }
      }

      return subArray;
    }

    /// <summary>
    /// Method to return all the productIds of type speaker in this array including the identical speaker and caster-subs
    /// </summary>
    public override Dictionary<string, UnitTypeProductIdModel> GetAllAcousticUnitsOfArray()
    {
      Dictionary<string, UnitTypeProductIdModel> productIdCollection = new Dictionary<string, UnitTypeProductIdModel>();
      foreach (var array in this.GroundStackArrays.Values)
      {
        foreach (var groundstackArray in array)
        {
          // Disabled arrays are skipped, and the first array to list a unit name wins, so
          // duplicates across arrays do not throw.
          if (groundstackArray.Enabled)
          {
            var productTypeCollection = groundstackArray.GetAllAcousticUnitsOfArray();
            foreach (var productType in productTypeCollection)
            {
              if (!productIdCollection.ContainsKey(productType.Key))
              {
                productIdCollection.Add(productType.Key, productType.Value);
              }
            }
          }
        }
      }

      return productIdCollection;
    }

    /// <summary>
    /// Method to return all the productIds of type speaker in this array including the identical speaker and caster-subs based on the availability of Caster-subs
    /// </summary>
    public override Dictionary<string, UnitTypeProductIdModel> GetAllAcousticUnitsOfArray(bool isCasterAdded)
    {
      Dictionary<string, UnitTypeProductIdModel> productIdCollection = new Dictionary<string, UnitTypeProductIdModel>();
      foreach (var array in this.GroundStackArrays.Values)
      {
        foreach (var groundstackArray in array)
        {
          if (groundstackArray.Enabled)
          {
            var productTypeCollection = groundstackArray.GetAllAcousticUnitsOfArray(isCasterAdded);
            foreach (var productType in productTypeCollection)
            {
              if (!productIdCollection.ContainsKey(productType.Key))
              {
                productIdCollection.Add(productType.Key, productType.Value);
              }
            }
          }
        }
      }

      return productIdCollection;
    }

    /// <summary>
    /// Method to get default ExtensionBarPosition option of given baseplate
    /// </summary>
    public override string GetDefaultExtensionBarPosition()
    {
      var defaultArray = GetDefaultGroundStackArray();
      // Looks up the primary speaker's default plate by name within its plate map, and throws if
      // either key is missing. The sibling methods below rely on the same lookup.
      return defaultArray.GetArrayFramePropertyDefault(defaultArray.BasePlates[PrimaryAcousticUnitName][defaultArray.DefaultBasePlates[PrimaryAcousticUnitName].Key], ArrayFrameOptionType.ExtensionBarPosition);
    }

    /// <summary>
    /// Method to Get ExtensionBar Location
    /// </summary>
    public override string GetDefaultExtensionBarLocation()
    {
      var defaultArray = GetDefaultGroundStackArray();
      return defaultArray.GetArrayFramePropertyDefault(defaultArray.BasePlates[PrimaryAcousticUnitName][defaultArray.DefaultBasePlates[PrimaryAcousticUnitName].Key], ArrayFrameOptionType.ExtensionBarLocation);
    }

    /// <summary>
    /// Method to default FrameOrientation value for left speaker
    /// </summary>
    public override string GetDefaultFrameOrientation()
    {
      var defaultArray = GetDefaultGroundStackArray();
      return defaultArray.GetArrayFramePropertyDefault(defaultArray.BasePlates[PrimaryAcousticUnitName][defaultArray.DefaultBasePlates[PrimaryAcousticUnitName].Key], ArrayFrameOptionType.ArrayFrameOrientation);
    }

    /// <summary>
    /// Method to default ExtensionBar Count value for left speaker
    /// </summary>
    public override int GetDefaultExtensionBarCount()
    {
      var defaultArray = GetDefaultGroundStackArray();
      return defaultArray.BasePlates[PrimaryAcousticUnitName][defaultArray.DefaultBasePlates[PrimaryAcousticUnitName].Key].ExtBarCount;
    }

    /// <summary>
    /// Method to default FrameBar Count value for left speaker
    /// </summary>
    public override int? GetDefaultFrameBarCount()
    {
      var defaultArray = GetDefaultGroundStackArray();
      // Returns a nullable count, so a plate without frame bars can give null instead of zero.
      return defaultArray.BasePlates[PrimaryAcousticUnitName][defaultArray.DefaultBasePlates[PrimaryAcousticUnitName].Key].FrameBarCount;
    }

    /// <summary>
    /// To Get Identical Speaker Product Ids from the default groundstack array
    /// </summary>
    public override List<string> GetIdenticalSpeakerIds()
    {
      var defaultArray = GetDefaultGroundStackArray();
      return defaultArray.GetIdenticalSpeakerIds();
    }
  }
}
