/*
 * Builds a QR-code payload for one suspended array from faked data access, then checks the
 * comma-separated record and the suspension-mode field. Provider gives QRCodeProvider the fake and
 * a QRCodeAdapter and asks for the data provider of m1 and SG_1. SuspendedAndGSQRCodeBuilder turns
 * that provider into the record.
 */
using PredictionDTO.ArrayTemplate;
using PredictionDTO.FEResponse;
using PredictionDTO.QRCode;
using PredictionQRCode.ConcreteImlementation;
using PredictionQRCode.Interfaces;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using PredictionTests.ArrayConfiguration;
using Xunit;

namespace PredictionTests.PredictionQRCode
{
    public class QRCodePayloadTests
    {
        private static IQRCodeDataProvider Provider(int suspensionMode)
        {
            // The project name contains a comma, the same character that separates the record's
            // fields. The ":0" key is a separate entry from the plain
            // GetSpeakerAndAccessoryDetails key and holds an accessory list.
            var dataAccess = Fake.Of<IQRCodeGeneratorDataAccess>(new Dictionary<string, object>
            {
                ["Initialize"] = true, ["IsSuspendedSystem"] = true, ["GetProjectName"] = "Hall, East", ["GetGroupName"] = "Main",
                ["GetSystemId"] = "none", ["GetSeriesType"] = "VTX A12", ["GetArrayDetails"] = new List<LoudSpeakerDTO>(),
                ["GetSpeakerAndAccessoryDetails"] = new List<QRCodeSpeakerDTO>(), ["GetSpeakerAndAccessoryDetails:0"] = new List<QRCodeAccessoryDTO>(),
                ["GetSuspensionMode"] = suspensionMode, ["GetArrayAttachmentSpan"] = 1.25f,
            });
            return new QRCodeProvider(dataAccess, new QRCodeAdapter()).GetDataProvider("m1", "SG_1", new ArrayPanelInfo { PanelInfo = new List<SuspendedOrGroundStackArrayPanelInfo>() });
        }

        [Fact]
        public void Build_WritesOneArrayAsDelimitedRecord()
        {
            var fields = new SuspendedAndGSQRCodeBuilder().Build(Provider(2)).Split(',');

            // The comma in "Hall, East" is written as #@$, so the record still splits into the
            // expected fields. The first five fields are "2.3", three zeros and the project name,
            // and the group name sits at index 10.
            Assert.Equal(new[] { "2.3", "0", "0", "0", "Hall#@$ East" }, fields.Take(5));
            Assert.Equal("Main", fields[10]);
            Assert.Contains("1.25", fields);
        }

        /// <summary>
        /// Mode 2 is written as "2", while mode 1 gives an empty field.
        /// </summary>
        [Theory]
        [InlineData(2, "2")]
        [InlineData(1, "")]
        public void SuspensionMode_IsWrittenOnlyForBumper(int mode, string expected)
        {
            Assert.Equal(expected, Provider(mode).GetSuspensionMode());
        }
    }
}
