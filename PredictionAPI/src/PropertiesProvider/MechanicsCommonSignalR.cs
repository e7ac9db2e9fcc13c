/*
 * Forwards array panel info to the front end through ISolrozoManager, choosing the message name
 * from the array's configuration. Suspended, ground-stack and SpatialDemux arrays share one
 * message name, while point-source and distributed subwoofer arrays each have their own. Any other
 * configuration sends nothing.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using Solrozo;
using PredictionDTO.FEResponse;
using PredictionSystems;

namespace PredictionAPI.PropertiesProvider
{
    public class MechanicsCommonSignalR : IMechanicsCommonSignalR
    {
        private readonly ISolrozoManager _solrozoManager;
        public MechanicsCommonSignalR(ISolrozoManager solrozoManager)
        {
            _solrozoManager = solrozoManager;
        }
        /// <summary>
        /// To Update ArrayPanelInfo to FE using a common signalR
        /// </summary>
        public void SendArrayPanelInfoToFE(ArrayPanelInfo arrayPanelInfo)
        {
            // Each branch sends the same DTO type with status "SUCCESS" and an empty message
            // string; only the message name differs.
            if (arrayPanelInfo.Configuration == Configuration.SuspendedArray || arrayPanelInfo.Configuration == Configuration.GroundStackArray || arrayPanelInfo.Configuration == Configuration.SpatialDemux)
            {
                ArrayPanelInfoResponseDTO data = new ArrayPanelInfoResponseDTO(arrayPanelInfo, "prediction.geometry.suspendedorgroundstackarraypanelinfo", "SUCCESS", "");
                _solrozoManager.SendMessageAsync(data);
            }
            else if (arrayPanelInfo.Configuration == Configuration.PointSource)
            {
                ArrayPanelInfoResponseDTO data = new ArrayPanelInfoResponseDTO(arrayPanelInfo, "prediction.geometry.pointsourcepanelinfo", "SUCCESS", "");
                _solrozoManager.SendMessageAsync(data);
            }
            else if (arrayPanelInfo.Configuration == Configuration.DistributedSubwooferArray)
            {
                ArrayPanelInfoResponseDTO data = new ArrayPanelInfoResponseDTO(arrayPanelInfo, "prediction.geometry.distributedsubwooferarraypanelinfo", "SUCCESS", "");
                _solrozoManager.SendMessageAsync(data);
            }
        }
    }
}
