/*
 * Checks the prediction-systems lookups against a small inline catalogue. Apis deserializes that
 * catalogue into a model and hands it to a new PredictionAccousticsAPIs. The tests then query
 * cabinet counts, default mechanical properties, series and product lookups, array make type,
 * preset lists and configuration classification. Every test builds its own instance, so nothing
 * carries over between tests.
 */
using System.Collections.Generic;
using CommonSgfEnums;
using Newtonsoft.Json;
using PredictionSystems;
using PredictionSystems.Interfaces;
using Xunit;

namespace PredictionTests.PredictionSystems;

public class PredictionAccousticsAPIsTests
{
    /// <summary>
    /// Minimal model that only carries the deserialized catalogue.
    /// </summary>
    private class Model : IPredictionModel
    {
        public NewPredicitonSystems PredictionSystems { get; set; }
    }

    // A catalogue in the form of Backend/PredictionJson/NewPredictionSystems.json: one array id
    // with a suspended system (a standalone and two mixed arrays) and two plain systems, and one
    // with a ground-stacked system.
    private const string Catalogue = """
    { "PredictionSystems": { "VTX": { "Enabled": true, "ArraySystems": { "A12": [
      { "$type": "PredictionSystems.SuspendedSystem, PredictionSystems", "ArrayID": "A12", "Series": "VTX",
        "ArrayConfiguration": "Suspended Array", "PrimaryAcousticUnitName": "A12",
        "DefaultModeType": "Compression", "DefaultArrayMake": "Standalone",
        "DefaultAndMaxArrayCabinetCount": { "DefaultCabinetCount": 8, "MaxCabinetCount": 24 },
        "SuspendedArrays": { "Compression": {
          "Standalone": [ { "Enabled": true, "DefaultSuspensionType": "SinglePoint",
            "ArraySuspensions": { "SinglePoint": { "DefaultFrame": { "Key": "A12 AF", "Value": "AF1" },
              "Frames": { "A12 AF": { "ArrayFrameID": "AF1", "ArrayFrameName": "A12 AF", "ExtBarCount": 1 } } } },
            "AcousticUnits": { "PrimarySpeaker": { "AcousticUnitName": "A12", "AcousticUnitType": "PrimarySpeaker",
              "ProductId": "VTX_A12", "DefaultPresetID": "p1", "Presets": { "p1": "Std", "p2": "Far" },
              "IdenticalSpeaker": { "AcousticUnitName": "A12W", "AcousticUnitType": "IdenticalPrimarySpeaker",
                "ProductId": "VTX_A12W", "Presets": { "w1": "Wide", "w2": "Near" } } } } } ],
          "MixedArray": [ { "Enabled": true, "AcousticUnits": {
            "PrimarySpeaker": { "AcousticUnitName": "A12", "AcousticUnitType": "PrimarySpeaker", "ProductId": "VTX_A12" },
            "Subwoofer": { "AcousticUnitName": "B28", "AcousticUnitType": "Subwoofer", "ProductId": "VTX_B28",
              "DefaultPresetID": "s1", "Presets": { "s1": "Sub" },
              "CasterSubwoofer": { "AcousticUnitName": "B28 Caster", "AcousticUnitType": "CasterSubwoofer", "ProductId": "VTX_B28C" } } } },
            { "Enabled": true, "AcousticUnits": {
            "SecondarySpeaker": { "AcousticUnitName": "A12i", "AcousticUnitType": "SecondarySpeaker", "ProductId": "VTX_A12i",
              "Presets": { "i1": "Inf" }, "IdenticalSpeaker": { "AcousticUnitName": "A12iW",
                "AcousticUnitType": "IdenticalSecondarySpeaker", "ProductId": "VTX_A12iW", "Presets": { "j1": "InfW" } } },
            "PrimarySpeaker": { "AcousticUnitName": "A12", "AcousticUnitType": "PrimarySpeaker", "ProductId": "VTX_A12",
              "Presets": { "p1": "Std", "p2": "Far" }, "IdenticalSpeaker": { "AcousticUnitName": "A12W",
                "AcousticUnitType": "IdenticalPrimarySpeaker", "ProductId": "VTX_A12W", "Presets": { "w1": "Wide", "w2": "Near" } } } } } ] } } },
      { "ArrayID": "A12", "ArrayConfiguration": "Ground-stacked Array",
        "DefaultAndMaxArrayCabinetCount": { "DefaultCabinetCount": 2, "MaxCabinetCount": 6 } },
      { "ArrayID": "A12", "ArrayConfiguration": "Distributed Subwoofer Array" } ],
    "G1": [ { "$type": "PredictionSystems.GroundStackSystem, PredictionSystems", "ArrayID": "G1",
        "ArrayConfiguration": "Ground-stacked Array", "GroundStackArrays": { "MixedArray": [ { "AcousticUnits": {
          "SecondarySpeaker": { "AcousticUnitName": "A12i", "AcousticUnitType": "SecondarySpeaker", "ProductId": "VTX_A12i",
            "Presets": { "i1": "Inf" }, "IdenticalSpeaker": { "AcousticUnitName": "A12iW",
              "AcousticUnitType": "IdenticalSecondarySpeaker", "ProductId": "VTX_A12iW", "Presets": { "j1": "InfW" } } },
          "PrimarySpeaker": { "AcousticUnitName": "A12", "AcousticUnitType": "PrimarySpeaker", "ProductId": "VTX_A12",
            "Presets": { "p1": "Std" }, "IdenticalSpeaker": { "AcousticUnitName": "A12W",
              "AcousticUnitType": "IdenticalPrimarySpeaker", "ProductId": "VTX_A12W", "Presets": { "w1": "Wide" } } } } } ] } } ] } } } }
    """;

    /// <summary>
    /// TypeNameHandling.Auto turns the $type entries into SuspendedSystem and GroundStackSystem;
    /// entries without $type are built as the declared element type.
    /// </summary>
    private static PredictionAccousticsAPIs Apis() => new(new Model
    {
        PredictionSystems = JsonConvert.DeserializeObject<NewPredicitonSystems>(Catalogue,
            new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto })
    });

    [Theory]
    [InlineData("Suspended Array", 8, 24)]
    [InlineData("Ground-stacked Array", 2, 6)]
    public void CabinetCountsComeFromTheSystemOfTheConfiguration(string configuration, int defaultCount, int maxCount)
    {
        // The configuration text picks which of the A12 entries supplies the counts.
        var counts = Apis().GetDefaultAndMaxArrayCabinetCount("A12", configuration);

        Assert.Equal((defaultCount, maxCount), (counts.DefaultCabinetCount, counts.MaxCabinetCount));
    }

    [Theory]
    [InlineData("Suspended Array", ArrayType.SuspendedArray, ModeType.Compression, "AF1")]
    [InlineData("Ground-stacked Array", ArrayType.GroundStackArray, ModeType.VerticalMode, "")]
    [InlineData("Distributed Subwoofer Array", ArrayType.DistributedSubwooferArray, ModeType.VerticalMode, "")]
    public void DefaultMechanicalPropertiesFollowTheConfiguration(string configuration, ArrayType arrayType, ModeType mode, string hardwareId)
    {
        // Only the suspended entry has a default frame, whose Value AF1 becomes the hardware id.
        // The other two entries set no mode, yet are expected to come back with VerticalMode and
        // an empty id.
        var properties = Apis().GetDefaultArrayMechanicalProperties("A12", configuration);

        Assert.Equal((arrayType, mode, hardwareId), (properties.DefaultArrayType, properties.DefaultModeType, properties.DefaultHardwareID));
    }

    [Fact]
    public void LookupsFindTheSystemOrNothing()
    {
        var apis = Apis();

        // A configuration with no entry under A12 gives null, and so does an array id found in no
        // series.
        Assert.Null(apis.GetDefaultArrayMechanicalProperties("A12", "Point-Source Array"));
        Assert.Null(apis.GetSeriesNameByArrayId("V25"));
        Assert.Equal("VTX", apis.GetSeriesNameByArrayId("A12"));
        // A12W is the name of an IdenticalSpeaker, so this lookup reaches nested speakers and
        // returns their ProductId.
        Assert.Equal("VTX_A12W", apis.GetArrayIDByPrimarySpeakerName("A12W"));
    }

    [Theory]
    [InlineData(ArrayMakeType.Standalone)]
    [InlineData(ArrayMakeType.Standalone, "PrimarySpeaker", "IdenticalPrimarySpeaker")]
    [InlineData(ArrayMakeType.MixedArray, "PrimarySpeaker", "Subwoofer")]
    [InlineData(ArrayMakeType.MixedArray, "CasterSubwoofer")]
    public void ArrayIsMixedOnceAnyNonPrimaryUnitIsIn(ArrayMakeType expected, params string[] unitTypes)
    {
        // No unit types, or only the primary with its identical speaker, stay Standalone; a
        // subwoofer, or even a caster subwoofer alone, makes the array MixedArray.
        Assert.Equal(expected, Apis().GetArrayMakeType(new List<string>(unitTypes)));
    }

    [Fact]
    public void SubwooferSelectionPicksTheMixedArrayWithItsCasterFirst()
    {
        // Asking for A12 with B28 must select the first mixed entry, the only one that has a
        // subwoofer.
        var presets = Apis().GetPresetsForCurrentArray("A12", "Suspended Array", null,
            new Dictionary<string, string> { ["PrimarySpeaker"] = "A12", ["Subwoofer"] = "B28" });

        // The caster comes between the primary speaker and its subwoofer.
        Assert.Equal(new[] { "VTX_A12", "VTX_B28C", "VTX_B28" }, presets.ConvertAll(x => x.ProductId));
        // The caster has no presets of its own and is expected to list the subwoofer's Sub.
        Assert.Equal(new[] { "Sub" }, presets[1].PossiblePresets);
    }

    [Fact]
    public void MixingWithTheIdenticalSpeakerPairsThePresets()
    {
        // Only the primary is requested, yet the result is read at two positions, the second being
        // the identical speaker.
        var presets = Apis().GetPresetsForCurrentArray("A12", "Suspended Array", null,
            new Dictionary<string, string> { ["PrimarySpeaker"] = "A12" }, isMixedWithIdenticalSpeaker: true);

        // Presets are paired by position and joined with a slash: p1 Std with w1 Wide, p2 Far with
        // w2 Near.
        Assert.Equal(new[] { "Std/Wide", "Far/Near" }, presets[0].PossiblePresets);
        // Both speakers share the very same list instance.
        Assert.Same(presets[0].PossiblePresets, presets[1].PossiblePresets);
    }

    [Fact]
    public void MixingLeavesAnIdenticalSecondarySpeakerListedFirstApart()
    {
        var units = new Dictionary<string, string> { ["PrimarySpeaker"] = "A12", ["IdenticalPrimarySpeaker"] = "A12W", ["SecondarySpeaker"] = "A12i" };
        // The primary, its identical speaker and the secondary are all requested from the
        // suspended system.
        var presets = Apis().GetPresetsForCurrentArray("A12", "Suspended Array", null, units, isMixedWithIdenticalSpeaker: true);

        // The secondary speaker's presets stay unpaired even though it has an identical speaker
        // with InfW, and it comes first although the dictionary lists it last.
        Assert.Equal(new[] { "Inf" }, presets[0].PossiblePresets);
        // The primary, third in the result, still gets the paired list.
        Assert.Equal(new[] { "Std/Wide", "Far/Near" }, presets[2].PossiblePresets);
        presets = Apis().GetPresetsForCurrentArray("G1", "Ground-stacked Array", null, units, isMixedWithIdenticalSpeaker: true);
        // In G1 the primary and its identical speaker each have one preset, so the paired list has
        // one entry.
        Assert.Equal(new[] { "Std/Wide" }, presets[2].PossiblePresets);
    }

    [Theory]
    [InlineData("Suspended Array", true, false)]
    [InlineData("Suspended Subwoofer Array", true, true)]
    [InlineData("Distributed Subwoofer Array", false, true)]
    [InlineData("Ground-stacked Array", false, false)]
    public void ConfigurationTextClassifiesTheSystem(string configuration, bool suspended, bool subwoofer)
    {
        var apis = Apis();

        // The two answers depend only on the configuration text: the cases expect suspended for
        // both Suspended texts and subwoofer for both Subwoofer texts.
        Assert.Equal((suspended, subwoofer), (apis.IsSuspendedSystem(configuration), apis.IsSubwooferSystem(configuration)));
    }
}
