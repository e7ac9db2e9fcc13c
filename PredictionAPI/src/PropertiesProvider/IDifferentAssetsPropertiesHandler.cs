/*
 * Empty contract for different-assets handlers; adds nothing to IPropertyHandler.
 */
using PropertiesEngine;

namespace PredictionAPI.PropertiesProvider
{
    public interface IDifferentAssetsPropertiesHandler : IPropertyHandler
    {
    }
}
