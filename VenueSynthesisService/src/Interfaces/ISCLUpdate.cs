/*
 * Declares three handlers for a speaker type change, split into suspended, suspended subwoofer and
 * ground-stacked arrays. Each takes the same five strings and returns a list of strings.
 */
namespace VenueSynthesisService.Interfaces
{
    /// <summary>
    /// Interface for sitemapping service
    /// </summary>
    public interface ISCLUpdate
    {      
        List<string> HandleSpeakerTypeChangesForSuspended(string acousticUnitId, string value, string systemGroupArrayId, string uniqueMechanicalId, string configuration);
        List<string> HandleSpeakerTypeChangesForSuspendedSubwoofer(string acousticUnitId, string value, string systemGroupArrayId, string uniqueMechanicalId, string configuration);
        List<string> HandleSpeakerTypeChangesForGroundStacked(string acousticUnitId, string value, string systemGroupArrayId, string uniqueMechanicalId, string configuration);
    }
}
