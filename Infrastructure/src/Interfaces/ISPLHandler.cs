using PredictionDTO.AcousticsDTO;

namespace Infrastructure.Interfaces
{
    /// <summary>
    /// Defines the contract for handling SPL Mapping
    /// </summary>
    public interface ISPLHandler
    {
        /// <summary>
        /// Sets the maping data from FE.
        /// </summary>
        void SetMappingRequest(string content);

        /// <summary>
        /// Gets the mapping data in SPLMappingDTO format.
        /// </summary>
        SPLMappingDTO GetMappingRequest(bool isMeldavel = false);

        /// <summary>
        /// Sends the SPLMappingDTO to Frontend.
        /// </summary>
        void SendMappingDTOToFE(SPLMappingDTO splMappingDTO);

        /// <summary>
        /// Gets the active system group array id.
        /// </summary>
        string GetActiveSystemGroupArrayIdRequest();

        /// <summary>
        /// Sets the active system group array id.
        /// </summary>
        void SetActiveSystemGroupArrayIdRequest(string systemGroupArrayId);

        /// <summary>
        /// Sets the active tab.
        /// </summary>
        void SetActiveModeRequest(string activeMode);

        /// <summary>
        /// Sets the ismapped flag.
        /// </summary>
        void SetIsMappedRequest(string content);

        /// <summary>
        /// Selects a MELDAVEL array as the target for level mapping.
        /// </summary>
        void SelectMeldavel(string meldavelSystemGroupId);

        /// <summary>
        /// Sets the projection surface options for SPL Mapping per FE
        /// </summary>
        void SetMapPlanesRequest(string body);

        /// <summary>
        /// Sends the projection surface options to FE
        /// </summary>
        void SendMapPlanesDTOToFE(PlanesSPLOptionsDTO planesSPLOptionsDTO);

        /// <summary>
        /// Specify if rays should be shadowed or overlay in Acoustic2D and 3DSpace
        /// </summary>
        void SetRayShadowing(string content);

        /// <summary>
        /// Fires spl progress event to display progress bar
        /// </summary>
        void ShowDirectSplProgressBar();

        /// <summary>
        /// primarily notifies FE to hide to progress bar
        /// </summary>
        void SendClearDirectSplSignalR();

        /// <summary>
        /// Sets the OffAxisEnabledState per array
        /// </summary>
        void SetIsOffAxisEnabledRequest(string body);

        /// <summary>
        /// Sets the OffAxisPositive state per array
        /// </summary>
        void SetIsOffAxisPositiveRequest(string body);

        /// <summary>
        /// Angle change event for offaxis
        /// </summary>
        void SetOffAxisAngle(string body);

        /// <summary>
        /// Gets is MELDAVEL selected flag
        /// </summary>
        bool GetIsMeldavelSelected();

        /// <summary>
        /// Sets is MELDAVEL selected flag
        /// </summary>
        void SetIsMeldavelSelected(bool value);
    }
}
