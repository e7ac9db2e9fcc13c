using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using PredictionSystems.Models;
using System.Collections.Generic;
using System.Linq;
using Utilities;

namespace PredictionSystems
{
  /// <summary>
  /// Model to hold different arrays supported by ground stack system
  /// </summary>  
  public class GroundStackArray
  {
    /// <summary>
    /// Identify if given system is enabled to use or not
    /// </summary>
    public bool Enabled { get; set; }

    /// <summary>
    /// Unique ID for each array 
    /// eg: 3YA008004
    /// </summary>
    public string ArrayID { get; set; }

    /// <summary>
    /// Property responsible for holding the information about Array Make
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public ArrayMakeType ArrayMake { get; set; }

    /// <summary>
    /// Dictionary to maintain the base plates that need to be set as default based on speaker names
    /// Dictionary's 
    /// Key : Speaker name
    /// Value : Pair of the default base plate name and its ID
    /// </summary>
    public Dictionary<string, KeyValuePair<string, string>> DefaultBasePlates { get; set; }

    /// <summary>
    /// Dictionary to hold the main speaker and the identical speaker if applicable
    /// This dictionary can have only 2 entries. 
    /// Key : AcousticUnitName
    /// Value : ArraySettings object having information about main and identical speakers
    /// </summary>
    public Dictionary<string, ArraySettings> AcousticUnits { get; set; }

    public bool AreBasePlatesDependent { get; set; }

    public DependentBasePlates DependentBasePlates { get; set; }

    public bool IsBPPinPositionNotAvailable { get; set; }

    /// <summary>
    /// Method to get the name of the primary acoustic unit
    /// </summary>
    public string GetPrimaryAcousticUnitName() => AcousticUnits[EnumHelper.GetEnumDescription(AcousticUnitType.PrimarySpeaker)].AcousticUnitName;


    /// <summary>
    /// Dictionary to hold Baseplates  
    /// This dictionary can have multiple entries based on number of speakers in the array.
    /// Key : Speaker (if there are more than 1 speaker in this array)                                 
    /// Value - A dictionary with the following properties
    ///  Key: baseplate key
    ///  value: BasePlate object
    /// </summary>
    public Dictionary<string, Dictionary<string, BasePlate>> BasePlates { get; set; } = new Dictionary<string, Dictionary<string, BasePlate>>();


    /// <summary>
    /// Method to Get hardware names associated with given speaker
    /// </summary>    
    public Dictionary<string, string> GetBasePlateNames(string speakername)
    {
      Dictionary<string, string> basePlateCollection = new Dictionary<string, string>();
      // An unknown speaker yields an empty map, not an error. Key is the plate key and value is
      // the plate ID.
      if (BasePlates.TryGetValue(speakername, out Dictionary<string, BasePlate> baseplates))
      {
        foreach (KeyValuePair<string, BasePlate> baseplate in baseplates)
          basePlateCollection.Add(baseplate.Key, baseplate.Value.BasePlateID);
      }
      return basePlateCollection;
    }

    /// <summary>
    /// Method to Get default hardware name of the primary speaker
    /// </summary> 
    public string GetDefaultBasePlateName()
    {
      string primaryAcousticUnit = GetPrimaryAcousticUnitName();
      // Throws when the primary speaker has no default base plate entry. Key is the plate name;
      // Value is its ID.
      return DefaultBasePlates[primaryAcousticUnit].Key;
    }

    /// <summary>
    /// Method to Get amplifier type of given array      
    /// </summary>    
    public string GetAmplifierType()
    {
      // Takes the first dictionary entry, not a lookup by key, so the result depends on the order
      // in which AcousticUnits was filled. An empty dictionary gives a default pair, and reading
      // its Value throws.
      var arraySettings = AcousticUnits.FirstOrDefault();
      var amplifieryType = arraySettings.Value.AmplifierType;
      return amplifieryType;
    }

    /// <summary>
    /// Throws KeyNotFoundException when the speaker has no base plates. GetBasePlateNames returns
    /// an empty map in that case instead.
    /// </summary>
    public List<BasePlate> GetBasePlates(string speakerName) => BasePlates[speakerName].Values.ToList();

    /// <summary>
    /// Method to Get baseplate object for given name
    /// </summary> 
    public BasePlate GetBasePlate(string speakerName, string plateName) => GetBasePlates(speakerName).Find(x => x.BasePlateName.Equals(plateName));

    /// <summary>
    /// Method to Get presets, circuit group and hardware name associated with given speaker
    /// </summary>
    public List<PresetAndCircuitGroupingModel> GetPresetAndCircuitGroup(bool isMixedWithIdenticalSpeaker = false)
    {
      List<PresetAndCircuitGroupingModel> collectionOfSpeakerPresetAndCircuit = new List<PresetAndCircuitGroupingModel>();
      foreach (var acousticUnit in AcousticUnits)
      {
        var acousticUnitValue = acousticUnit.Value;
        collectionOfSpeakerPresetAndCircuit.Add(new PresetAndCircuitGroupingModel()
        {
          ProductId = acousticUnitValue.ProductId,
          SpeakerName = acousticUnitValue.AcousticUnitName,
          Preset = acousticUnitValue.DefaultPresetID,
          CircuitGroup = acousticUnitValue.DefaultCircuitGrouping,
          PossibleCircuitGrouping = acousticUnitValue.CircuitGrouping,
          PossiblePresets = acousticUnitValue.Presets.Values.ToList(),
          PossiblePresetsIds = acousticUnitValue.Presets.Keys.ToList(),
          AmplificationMode = acousticUnitValue.DefaultAmplificationMode,
          PossibleAmplificationModes = acousticUnitValue.AmplificationMode,
          AcousticUnitType = acousticUnitValue.AcousticUnitType,
        });
        var identicalSpeaker = acousticUnitValue.IdenticalSpeaker;
        if (identicalSpeaker != null)
        {
          collectionOfSpeakerPresetAndCircuit.Add(new PresetAndCircuitGroupingModel()
          {
            ProductId = identicalSpeaker.ProductId,
            SpeakerName = identicalSpeaker.AcousticUnitName,
            Preset = identicalSpeaker.DefaultPresetID,
            CircuitGroup = acousticUnitValue.DefaultCircuitGrouping,
            PossibleCircuitGrouping = acousticUnitValue.CircuitGrouping,
            PossiblePresets = identicalSpeaker.Presets.Values.ToList(),
            PossiblePresetsIds = identicalSpeaker.Presets.Keys.ToList(),
            AcousticUnitType = identicalSpeaker.AcousticUnitType,
          });
        }

        // Mixing only applies when this unit has an identical primary speaker. Without one, the
        // presets stay separate.
        if (isMixedWithIdenticalSpeaker && identicalSpeaker != null && identicalSpeaker.AcousticUnitType.Equals(AcousticUnitType.IdenticalPrimarySpeaker))
        {
          // These lookups scan everything collected so far, not just this unit's entries, so they
          // return the first primary and identical models in the list.
          var primarySpeakerModel = collectionOfSpeakerPresetAndCircuit.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.PrimarySpeaker));
          var identicalSpeakerModel = collectionOfSpeakerPresetAndCircuit.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.IdenticalPrimarySpeaker));
          for (int i = 0; i < primarySpeakerModel.PossiblePresets.Count; i++)
          {
            // Joins the primary and identical presets pairwise by index, e.g. "A" and "B" become
            // "A/B". It assumes the identical speaker has at least as many presets as the primary,
            // or the index lookup throws.
            primarySpeakerModel.PossiblePresets[i] = $"{primarySpeakerModel.PossiblePresets[i]}/{identicalSpeakerModel.PossiblePresets[i]}";
          }

          // The identical model shares the same list instance as the primary, so a later edit to
          // one list shows in both.
          identicalSpeakerModel.PossiblePresets = primarySpeakerModel.PossiblePresets;
        }
      }
      
      return collectionOfSpeakerPresetAndCircuit;
    }

    /// <summary>
    /// Method to return all the productIds of type speaker in this array including the identical speaker
    /// </summary>
    public Dictionary<string, UnitTypeProductIdModel> GetAllAcousticUnitsOfArray()
    {
      Dictionary<string, UnitTypeProductIdModel> productIdCollection = new Dictionary<string, UnitTypeProductIdModel>();
      foreach (KeyValuePair<string, ArraySettings> speaker in AcousticUnits)
      {
        var speakerValue = speaker.Value;
        // Dictionary.Add throws if two units, or a unit and its identical or caster sub, share an
        // AcousticUnitName.
        productIdCollection.Add(speakerValue.AcousticUnitName, new UnitTypeProductIdModel
        {
          UnitType = speakerValue.AcousticUnitType,
          ProductId = speakerValue.ProductId,
          HasAmplicationMode = speakerValue.AmplificationMode.Any(),
          IsCasterSupported = speakerValue.IsCasterSupported
        });
        var identicalSpeaker = speakerValue.IdenticalSpeaker;
        if (identicalSpeaker != null)
        {
          productIdCollection.Add(identicalSpeaker.AcousticUnitName, new UnitTypeProductIdModel
          {
            UnitType = identicalSpeaker.AcousticUnitType,
            ProductId = identicalSpeaker.ProductId
          });
        }
        
        var castersSubwoofer = speakerValue.CasterSubwoofer;       
        if (castersSubwoofer != null)
        {
          productIdCollection.Add(castersSubwoofer.AcousticUnitName, new UnitTypeProductIdModel
          {
            UnitType = castersSubwoofer.AcousticUnitType,
            ProductId = castersSubwoofer.ProductId,
            IsCasterSupported = castersSubwoofer.IsCasterSupported
          });
        }
      }

      return productIdCollection;
    }

    /// <summary>
    /// Method to return all the productIds of type speaker in this array including the identical speaker
    /// </summary>
    public Dictionary<string, UnitTypeProductIdModel> GetAllAcousticUnitsOfArray(bool isCasterAdded)
    {
      Dictionary<string, UnitTypeProductIdModel> productIdCollection = new Dictionary<string, UnitTypeProductIdModel>();
      foreach (KeyValuePair<string, ArraySettings> speaker in AcousticUnits)
      {
        var speakerValue = speaker.Value;
        productIdCollection.Add(speakerValue.AcousticUnitName, new UnitTypeProductIdModel
        {
          UnitType = speakerValue.AcousticUnitType,
          ProductId = speakerValue.ProductId,
          HasAmplicationMode = speakerValue.AmplificationMode.Any(),
          IsCasterSupported = speakerValue.IsCasterSupported
        });
        var identicalSpeaker = speakerValue.IdenticalSpeaker;
        if (identicalSpeaker != null)
        {
          productIdCollection.Add(identicalSpeaker.AcousticUnitName, new UnitTypeProductIdModel
          {
            UnitType = identicalSpeaker.AcousticUnitType,
            ProductId = identicalSpeaker.ProductId
          });
        }
        
        // Caster subs are listed only on request. Otherwise this matches the parameterless
        // overload.
        if (isCasterAdded)
        {
          var castersSubwoofer = speakerValue.CasterSubwoofer;
          if (castersSubwoofer != null)
          {
            productIdCollection.Add(castersSubwoofer.AcousticUnitName, new UnitTypeProductIdModel
            {
              UnitType = castersSubwoofer.AcousticUnitType,
              ProductId = castersSubwoofer.ProductId,
              IsCasterSupported = castersSubwoofer.IsCasterSupported
            });
          }
        }
      }

      return productIdCollection;
    }

    public List<string> GetIdenticalSpeakerIds()
    {
      var identicalSpeakerProductIds = new List<string>();
      foreach (var speaker in AcousticUnits)
      {
        if (speaker.Value.IdenticalSpeaker != null)
        {
          identicalSpeakerProductIds.Add(speaker.Value.IdenticalSpeaker.ProductId);
        }
      }

      return identicalSpeakerProductIds;
    }

    /// <summary>
    /// Method to get the default value of the given array frame property of given baseplate
    /// </summary>
    public string GetArrayFramePropertyDefault(BasePlate basePlate, ArrayFrameOptionType arrayFrameProperty)
    {
      string arrayFramePropertyValue = string.Empty;
      // A property the plate lacks yields an empty string rather than an error.
      if (basePlate.ArrayFrameOptionProperties.ContainsKey(arrayFrameProperty))
        arrayFramePropertyValue = basePlate.ArrayFrameOptionProperties[arrayFrameProperty].DefaultOption;
      return arrayFramePropertyValue;
    }

    /// <summary>
    /// Method to get the options of the given array frame property of given baseplate
    /// </summary>
    public List<string> GetArrayFramePropertyOptions(BasePlate basePlate, ArrayFrameOptionType arrayFrameOption)
    {
      List<string> arrayFramePropertyValues = new List<string>();
      // Returns the plate's own Options list, not a copy, so callers that modify it change the
      // model.
      if (basePlate.ArrayFrameOptionProperties.ContainsKey(arrayFrameOption))
        arrayFramePropertyValues = basePlate.ArrayFrameOptionProperties[arrayFrameOption].Options;
      return arrayFramePropertyValues;
    }

    /// <summary>
    /// Method to Get BasePlates collections associated with given speaker
    /// </summary>
    public HardwareNames GetHardwareNames(string speakerName)
    {
      return new HardwareNames()
      {
        DefaultHardware = DefaultBasePlates.ContainsKey(speakerName) ? DefaultBasePlates[speakerName] : new KeyValuePair<string, string>(),
        HardwareCollection = GetBasePlateNames(speakerName)
      };
    }
  }

  public class DependentBasePlates
  {
    public string Speaker { get; set; }

    public string BasePlateID { get; set; }

    public Dictionary<string, Dictionary<string, BasePlate>> Dependents { get; set; }

    public Dictionary<string, KeyValuePair<string, string>> DefaultBasePlates { get; set; }

  }
}
