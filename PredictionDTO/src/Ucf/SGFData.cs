/*
 * Export record for one array that adds to ArrayInputDTOExport a name, humidity and temperature,
 * amplification type and subwoofer orientation as strings, a speaker count, top, bottom and mean
 * positions, three angles, the export filters and the speaker list. Every property here has an
 * explicit camel-case JSON name.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PredictionDTO.Ucf
{
    public class SGFData : ArrayInputDTOExport
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("humidity")]
        public double Humidity { get; set; }

        [JsonProperty("temperature")]
        public double Temperature { get; set; }

        /// <summary>
        /// Stored as a string here, whereas LoadArraysAceInput keeps the amplification type as a
        /// CommonSgfEnums value.
        /// </summary>
        [JsonProperty("amplificationType")]
        public string AmplificationType { get; set; }

        [JsonProperty("subwooferOrientation")]
        public string SubwooferOrientation { get; set; }

        [JsonProperty("speakersInArray")]
        public int SpeakersInArray { get; set; }

        [JsonProperty("topPosX")]
        public double TopPosX { get; set; }

        [JsonProperty("topPosY")]
        public double TopPosY { get; set; }

        [JsonProperty("topPosZ")]
        public double TopPosZ { get; set; }

        [JsonProperty("bottomPosX")]
        public double BottomPosX { get; set; }

        [JsonProperty("bottomPosY")]
        public double BottomPosY { get; set; }

        [JsonProperty("bottomPosZ")]
        public double BottomPosZ { get; set; }

        [JsonProperty("meanPosX")]
        public double MeanPosX { get; set; }

        [JsonProperty("meanPosY")]
        public double MeanPosY { get; set; }

        [JsonProperty("meanPosZ")]
        public double MeanPosZ { get; set; }

        [JsonProperty("hAngle")]
        public double HAngle { get; set; }

        [JsonProperty("vAngle")]
        public double VAngle { get; set; }

        /// <summary>
        /// The roll angle is written as "rAngle" here, while LoadArraysAceInput names it RollAngle.
        /// </summary>
        [JsonProperty("rAngle")]
        public double RAngle { get; set; }

        [JsonProperty("filters")]
        public FiltersExport Filters { get; set; } = new FiltersExport();

        /// <summary>
        /// Speakers use UnitsRelativeInputExport, whose preset is an object rather than the plain
        /// string used in UnitsRelativeInput.
        /// </summary>
        [JsonProperty("speakers")]
        public IList<UnitsRelativeInputExport> UnitsRelatives { get; set; } = new List<UnitsRelativeInputExport>();
    }
}
