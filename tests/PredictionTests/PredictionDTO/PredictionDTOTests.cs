/*
 * Checks how prediction DTOs come out of Newtonsoft.Json serialization, and how one DTO rounds
 * values as they are assigned. It covers a cabinet operation message, the suspension mode field of
 * two array-unit types, and three.js plane data.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.FEResponse;
using PredictionDTO.GCFThreeJS;
using PredictionDTO.Mechanics;
using PredictionSystems;
using Xunit;

namespace PredictionTests.PredictionDTO;

public class PredictionDTOTests
{
    [Fact]
    public void CabinetOperationMessageCarriesTheStatesUnderData()
    {
        var response = new CabinetOperationsResponse { LoudSpeakerId = "ls1" };
        response.CabinetsMuteState["c1"] = true;

        // The object is serialized and parsed back as a JObject, so the assertions see the
        // property names actually written: the states list appears under "data", with
        // CabinetsMuteState keeping its member name.
        var json = JObject.Parse(JsonConvert.SerializeObject(new CabinetOperationResponseDto([response], "prediction.geometry.cabinetoperation", "SUCCESS")));

        Assert.Equal("prediction.geometry.cabinetoperation", (string)json["eventTypeName"]);
        Assert.True((bool)json["data"][0]["CabinetsMuteState"]["c1"]);
    }

    /// <summary>
    /// DoubleClamp and Unknown are expected to be left out, while QuadPoint writes 4 and
    /// SinglePoint writes 1. Both unit types are covered.
    /// </summary>
    [Theory]
    [InlineData(ArrayFrameSuspensionType.DoubleClamp, false, null)]
    [InlineData(ArrayFrameSuspensionType.QuadPoint, false, 4L)]
    [InlineData(ArrayFrameSuspensionType.Unknown, true, null)]
    [InlineData(ArrayFrameSuspensionType.SinglePoint, true, 1L)]
    public void SuspensionModeIsLeftOutWhenItMeansNone(ArrayFrameSuspensionType mode, bool forEaseGll, long? written)
    {
        object unit = forEaseGll ? new UnitInArrayForEaseGll { SuspensionPointsMode = mode } : new UnitInArray { SuspensionPointsMode = mode };

        var json = JObject.Parse(JsonConvert.SerializeObject(unit));

        // A missing key gives a null token, and casting that to long? gives null, so a null
        // expectation means the property was not written at all.
        Assert.Equal(written, (long?)json["suspension_points_mode"]);
    }

    [Fact]
    public void PlaneValuesAreRoundedToEightDecimals()
    {
        // Rounding happens on assignment: 0.1234567891 becomes 0.12345679, -2.1234567851 becomes
        // -2.12345679, and 1 stays 1.
        var plane = new ThreeJsPlaneData { Normals = [0.1234567891, -2.1234567851, 1], D = -2.123456789 };

        Assert.Equal(new[] { 0.12345679, -2.12345679, 1 }, plane.Normals);
        Assert.Equal(-2.12345679, plane.D);
    }
}
