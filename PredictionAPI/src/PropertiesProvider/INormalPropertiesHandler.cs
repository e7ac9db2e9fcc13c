/*
 * Empty contract for normal property handlers; adds nothing to IPropertyHandler.
 */
using PropertiesEngine;

namespace PredictionAPI.PropertiesProvider
{
    public interface INormalPropertiesHandler : IPropertyHandler
    {
    }
}
