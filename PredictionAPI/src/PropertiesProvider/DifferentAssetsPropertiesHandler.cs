/*
 * Supplies the property model used when a selection mixes asset kinds: a clone of the "Multiple"
 * template under the key "Multiple", whatever ids are passed. Neither update method is supported,
 * and both throw NotSupportedException.
 */
using PropertiesEngine;

namespace PredictionAPI.PropertiesProvider
{
    public class DifferentAssetsPropertiesHandler: IDifferentAssetsPropertiesHandler, IPropertyHandler
    {
        private readonly PropertyModel _defaultModel;
        public DifferentAssetsPropertiesHandler(IAssetPropertyMetadataProcessor assetPropertyMetadataProcessor)
        {
            var assetPropertyMetadataProcessor1 = assetPropertyMetadataProcessor;
            _defaultModel = assetPropertyMetadataProcessor1.GetProperty("Multiple");
        }

        public virtual Dictionary<string, List<PropertyModel>> GetPropertyModels(List<string> args, bool isPartial=false)
        {
            Dictionary<string, List<PropertyModel>> clonedModelsCollection = new Dictionary<string, List<PropertyModel>>();
            var clonedModels = new List<PropertyModel>();
            clonedModelsCollection.Add("Multiple", clonedModels);
            // A fresh clone per call keeps callers from changing the shared template.
            var clonedModel = (PropertyModel)_defaultModel.Clone();
            clonedModels.Add(clonedModel);
            return clonedModelsCollection;
        }

        public void UpdatePropertyModel(string systemGroupArrayId, Dictionary<string, string> properties, string requestId)
        {
            throw new NotSupportedException();
        }

        public void UpdatePropertyModels(List<string> assetIds, Dictionary<string, string> properties, string requestId)
        {
            throw new NotSupportedException();
        }
    }
}
