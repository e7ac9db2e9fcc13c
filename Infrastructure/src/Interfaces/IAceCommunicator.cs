using Utilities;
namespace Infrastructure.Interfaces
{
    /// <summary>
    /// Defines the contract for communicating with the Prediction Module (PM).
    /// </summary>
    public interface IAceCommunicator
    {
        /// <summary>
        /// Sends raw GCF file data to the Prediction Module for processing and loading.
        /// </summary>
        /// <param name="fileName">Name of the GCF file loaded.</param>
        /// <param name="fileContent">The raw GCF file content loaded.</param>
        /// <param name="requestId">Unique request ID for PM loadVenue Response.</param>
        /// <param name="callback">Callback function to handle the response from the ME orchestrator.</param>
        void LoadVenue(string fileName, string fileContent, string requestId, Action<ACEDataStructure> callback);

        /// <summary>
        /// Sends DXF plane data to the Prediction Module (PM) for validation and processing.
        /// <para>
        /// This method initiates the validation of architectural planes provided in DXF format,
        /// ensuring that the data conforms to required formats and constraints before being used in the prediction pipeline.
        /// The request ensures correct unit settings and orientation to prevent misalignment errors.
        /// </para>
        /// </summary>
        /// <param name="gcfData">The plane data in GCF format to be validated.</param>
        /// <param name="requestID">Unique request id for PM planesvalidation response.</param>
        /// <param name="callback">Callback function to handle the response from the ME orchestrator.</param>
        void ValidatePlanes(string gcfData, string requestID, Action<ACEDataStructure> callback);

        /// <summary>
        /// Sends DXF data to the Prediction Module (PM) for validation and processing.
        /// <para>
        /// This method initiates the validation of architectural planes provided in DXF format,
        /// ensuring that the data conforms to required formats and constraints before being used in the prediction pipeline.
        /// The request ensures correct unit settings and orientation to prevent misalignment errors.
        /// </para>
        /// </summary>
        /// <param name="gcfData">The plane data in GCF format to be validated.</param>
        /// <param name="requestID">Unique request id for PM validateDXF response.</param>
        /// <param name="callback">Callback function to handle the response from the ME orchestrator.</param>
        void ValidateDXF(string gcfData, string requestID, Action<ACEDataStructure> callback);

        /// <summary>
        /// Sends a request to the Prediction Module (PM) to export venue data as a GCF file.
        /// <para>
        /// This method initiates the conversion of the venue data in the input body into a GCF file,
        /// which is then saved to the specified file path.
        /// </para>
        /// </summary>
        /// <param name="gcfData">The venue or project settings data to be exported in GCf format to the supplied file path in the body.</param>
        /// <param name="requestId">Unique request for PM exportGCF response.</param>
        /// <param name="callback">Callback function to handle the response from the ME orchestrator.</param>
        void ExportToGcf(string gcfData, string requestId, Action<ACEDataStructure> callback);

        /// <summary>
        /// Sends a loadSystemGroupArray request to the Prediction Module (PM) to load new or updated system group or array data.
        /// <para>
        /// This method initiates the loading of system group and array details, which include information such as positions, angles, and array settings, and their visualization files.
        /// It processes and validates the input data, then notifies the PM to load the specified array configurations.
        /// </para>
        /// </summary>
        /// <param name="arrayData">The details of the arrays to be loaded which needs to be sent to PM.</param>
        /// <param name="requestId">Unique request for PM loadsystemgrouparray response.</param>
        /// <param name="callback">Callback function to handle the response from the ME orchestrator.</param>
        void LoadArray(string arrayData, string requestId, Action<ACEDataStructure> callback);

        /// <summary>
        /// Sends SPL data to the Prediction Module (PM) and retrieves the PM response.
        /// <para>
        /// This method serializes the provided SPL data, determines the appropriate message type 
        /// (for new or silent mode in acoustics), and sends it to the PM. 
        /// Upon receiving the response, it triggers events and processes the data accordingly.
        /// </para>
        /// </summary>
        /// <param name="quickSplData">The data containing SPL information to be sent to the PM.</param>
        /// <param name="requestId">Unique request for PM quickSPL response.</param>
        /// <param name="callback">Callback function to handle the response from the ME orchestrator.</param>
        void SendQuickSplData(string quickSplData, string requestId, Action<ACEDataStructure> callback);

        /// <summary>
        /// Sends direct SPL data to the Prediction Module (PM) and handles the response asynchronously.
        /// <para>
        /// This method processes the given direct SPL data, determines the appropriate action based on the trigger type, 
        /// and sends it to the Prediction Module (PM) for calculations. 
        /// The results are received asynchronously using Azure Service Bus and forwarded to the Front End (FE) for visualization.
        /// </para>
        /// </summary>
        /// <param name="directSplData">A JSON string containing the direct SPL calculation data.</param>
        /// <param name="requestId">Unique request for PM direct spl response.</param>
        /// <param name="directSPLTrigger">Indicates the trigger event for the direct SPL calculation (e.g., generating or clearing an overlay).</param>
        /// <param name="callback">Callback function to handle the response from the ME orchestrator.</param>
        void SendDirectSplData(string directSplData, string requestId, DirectSPLTrigger directSPLTrigger, Action<ACEDataStructure> callback);

        /// <summary>
        /// Sends probes data to the Prediction Module (PM) for processing and visualization.
        /// <para>
        /// This method serializes the provided probe data and sends it to the PM.
        /// The PM response follows the same flow as the SPL response.
        /// </para>
        /// </summary>
        /// <param name="probesData">The serialized probe data to be sent to the PM.</param>
        /// <param name="requestId">Unique request id for PM probesDTO response.</param>
        /// <param name="callback">Callback function to handle the response from the ME orchestrator.</param>
        void SendProbesData(string probesData, string requestId, Action<ACEDataStructure> callback);

        /// <summary>
        /// Sends Acoustic 2D data to the Prediction Module (PM) and handles the response asynchronously.
        /// <para>
        /// This method processes the given Acoustic 2D data, sends it to the Prediction Module (PM) for calculations, 
        /// and receives the response asynchronously using Azure Service Bus. 
        /// The processed data is then forwarded to the Front End (FE) for visualization, 
        /// while temporary data is archived after a successful response.
        /// </para>
        /// </summary>
        /// <param name="acoustic2DData">A JSON string containing Acoustic 2D calculation data.</param>
        /// <param name="requestId">Unique request for PM acoustic2d response.</param>
        /// <param name="callback">Callback function to handle the response from the ME orchestrator.</param>
        void SendAcoustic2DData(string acoustic2DData, string requestId, Action<ACEDataStructure> callback);

        /// <summary>
        /// Sends SPLvs Distance data to the Prediction Module (PM) and handles the response asynchronously.
        /// <para>
        /// This method processes the given SPLvs Distance data, sends it to the Prediction Module (PM) for calculations,
        /// and receives the response asynchronously using Azure Service Bus.
        /// </para>
        /// </summary>
        /// <param name="splvsDistanceData">A JSON string containing SPLvs Distance calculation data.</param>
        /// <param name="requestId">Unique request for the PM SPLvs Distance response.</param>
        /// <param name="callback">Callback function to handle the response from the ME orchestrator.</param>
        void SendSplvsDistanceData(string splvsDistanceData, string requestId, Action<ACEDataStructure> callback);

        /// <summary>
        /// Sends Delay data to the Prediction Module (PM) and handles the response asynchronously.
        /// <para>
        /// This method processes the given Delay Optimizer data, sends it to the Prediction Module (PM) for calculations,
        /// and receives the response asynchronously using Azure Service Bus.
        /// </para>
        /// </summary>
        /// <param name="delayOptimizerData">A JSON string containing Delay Optimizer calculation data.</param>
        /// <param name="requestId">Unique request for the PM Delay Optimizer response.</param>
        /// <param name="callback">Callback function to handle the response from the ME orchestrator.</param>
        void SendDelayOptimizerData(string delayOptimizerData, string requestId, Action<ACEDataStructure> callback);

        /// <summary>
        /// Sends a cancel operation request to the Prediction Module (PM) for a specific request.
        /// This method is called when a user wants to cancel an ongoing operation in the PM.
        /// </summary>
        /// <param name="requestId">The unique identifier of the request to be cancelled.</param>
        void SendCancelOperation(string requestId);

        /// <summary>
        /// Registers a callback to receive progress updates from the Prediction Module (PM).
        /// </summary>
        /// <param name="progressCallback">The callback to be called when progress updates are available.</param>
        /// <param name="exceptionCallback">The callback to be called when an exception occurs.</param>
        /// <param name="optimalThreadCount">The expected number of threads for accurate progress calculation.</param>
        void RegisterCallback(Action<int> progressCallback, Action exceptionCallback, int optimalThreadCount = 0);
    }
}
