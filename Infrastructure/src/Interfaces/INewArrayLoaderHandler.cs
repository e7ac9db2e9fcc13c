using PredictionDTO.Ucf;
using System.Threading;

namespace Infrastructure.Interfaces
{
    /// <summary>
    /// Defines the contract for loading New array.
    /// </summary>
    public interface INewArrayLoaderHandler
    {
        /// <summary>
        /// Loads an array system based on the specified action.
        /// </summary>
        void LoadArray(NewAceArraysDto arraysDTO, string action, bool reloadArrayProperties, bool isFullUpdateRequired = false);

        /// <summary>
        /// Gets array data from local
        /// </summary>
        NewAceArraysDto GetArraysDataFromLocal(List<string> arrayIds);

        /// <summary>
        /// Sends system group limit indication visualization to the frontend.
        /// </summary>
        void SendSystemGroupLimitIndication(IEnumerable<string> systemGroupArrayIds, string status, string statusMessage);

        /// <summary>
        /// Synchronization point for waiting on load array completion.
        /// </summary>
        ManualResetEvent ArrayLoadComplete { get; set; }

        /// <summary>
        /// Resets limit indication to green by sending matching payload processed from FE/test/padding limits.
        /// </summary>
        void ResetLimitIndication(List<string> systemGroupArrayIds, string activeTab);
    }
}
