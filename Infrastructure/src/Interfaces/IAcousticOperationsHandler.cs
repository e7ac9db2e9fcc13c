/*
 * Declares copy and paste of array positions, group positions and cabinet angles, a cabinet-angle
 * reset, deletion of system groups with their arrays, and a SignalR send of MELDAVEL view points
 * for one loudspeaker group.
 */
namespace Infrastructure.Interfaces
{
    /// <summary>
    /// Defines the contract for handling different acoustic operations for array systems
    /// </summary>
    public interface IAcousticOperationsHandler
    {
        void CopyArrayPositions(string body, string action);
        void CopyGroupPositions(string body, string action);
        void ResetCabinetAngles(string body, string action);
        void PasteCabinetAngles(string body, string action);
        void CopyCabinetAngles(string body, string action);
        void PasteArrayPositions(string body, string action);
        void PasteGroupPositions(string body, string action);
        void DeleteSystemGroupAndArraysRequest(string body);
        void SendSignalRForMELDAVELViewPoints(string loudspeakerGroupId);
    }
}
