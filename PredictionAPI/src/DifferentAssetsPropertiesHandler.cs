/*
 * Returns one property model for requests covering different assets, loaded once by the name
 * "Multiple" when the handler is built. Each GetPropertyModels call clones that model and wraps it
 * under the same key. The requested ids and the partial flag do not affect the result. Both update
 * methods throw instead of changing anything.
 */
using Microsoft.AspNetCore.SignalR;
using PropertiesEngine;
using PredictionAPI.PropertiesProvider;
using VenueSynthesisService.Interfaces;

namespace PredictionAPI
{
    public class DifferentAssetsPropertiesHandler : IDifferentAssetsPropertiesHandler
    {
        private PropertyModel _defaultModel;
        private IArraySystemsService _arraySystemsService;
        public DifferentAssetsPropertiesHandler(IAssetPropertyMetadataProcessor assetPropertyMetadataProcessor, IArraySystemsService arraySystemsService)
        {
            IAssetPropertyMetadataProcessor processor = assetPropertyMetadataProcessor;
            _arraySystemsService = arraySystemsService;
            // The lookup runs once here, so every later result comes from this single cached
            // model.
            _defaultModel = processor.GetProperty("Multiple");
        }
        public virtual Dictionary<string, List<PropertyModel>> GetPropertyModels(List<string> args, bool isPartial = false)
        {
            // The result always has exactly one key, "Multiple", with a one-item list, even when
            // args is empty or null.
            Dictionary<string, List<PropertyModel>> properties = new Dictionary<string, List<PropertyModel>>();
            var clonedModels = new List<PropertyModel>();
            properties.Add("Multiple", clonedModels);
            PropertyModel model = (PropertyModel)_defaultModel.Clone();

            clonedModels.Add(model);
            return properties;
        }

        public void UpdatePropertyModel(string systemGroupArrayId, Dictionary<string, string> properties, string requestId)
        {
            // Callers must not send edits through this handler; both update paths throw
            // NotSupportedException.
            throw new NotSupportedException();
        }

        public void UpdatePropertyModels(List<string> assetIds, Dictionary<string, string> properties, string requestId)
        {
            throw new NotSupportedException();
        }
    }
}
