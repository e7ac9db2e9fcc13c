/*
 * Standalone contract, not an IPropertyHandler, that updates one asset's properties per request.
 */
namespace PredictionAPI.PropertiesProvider
{
    public interface ILoudSpeakerPropertiesHandler
    {
        void UpdatePropertyModel(string assetId, Dictionary<string, string> properties, string requestId);
    }
}
