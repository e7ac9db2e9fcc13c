/*
 * A request names a loudspeaker, a unit, an operation type and a boolean state. The response
 * reports, per string key, the mute and solo state of the cabinets of one loudspeaker.
 */
namespace PredictionDTO.AcousticsDTO
{
    public class CabinetOperationsRequestDto
    {
        public string LoudSpeakerId { get; set; }
        public string AcousticUnitId { get; set; }
        public CabinetOperationType OperationType { get; set; }
        public bool State { get; set; }
    }

    public class CabinetOperationsResponse
    {
        public string LoudSpeakerId { get; set; }
        /// <summary>
        /// Both dictionaries start empty, so a response with no cabinets serialises as empty maps
        /// rather than null.
        /// </summary>
        public Dictionary<string, bool> CabinetsMuteState { get; set; } = new Dictionary<string, bool>();
        public Dictionary<string, bool> CabinetsSoloState { get; set; } = new Dictionary<string, bool>();
    }
}
