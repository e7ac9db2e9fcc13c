/*
 * Contract for SpatHeadPropertiesHandler; adds nothing to IPropertyHandler.
 */
using PropertiesEngine;

namespace PredictionAPI.PropertiesProvider
{
    public interface ISpatHeadPropertiesHandler : IPropertyHandler
    {
    }
}
