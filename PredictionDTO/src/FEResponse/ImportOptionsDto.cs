/*
 * Front-end response that carries import options: a flag that disables units and a selected unit
 * number. Because of NullValueHandling.Ignore, the importOptions key is left out of the JSON
 * entirely when no options object is given.
 */
namespace PredictionDTO.FEResponse
{
    public class ImportOptionsDto : FEResponseDTO
    {
        public ImportOptionsDto(ImportOptions importOptions, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            ImportOptions = importOptions;
        }

        [JsonProperty("importOptions", NullValueHandling = NullValueHandling.Ignore)]
        public ImportOptions ImportOptions { get; set; }
    }
    public class ImportOptions {
        public bool DisableUnits { get; set; }
        public int SelectedUnit { get; set;}
    }
}
