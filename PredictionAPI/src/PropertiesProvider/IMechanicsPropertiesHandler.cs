/*
 * Empty contract for mechanics property handlers; adds nothing to IPropertyHandler.
 */
using PropertiesEngine;

namespace PredictionAPI.PropertiesProvider
{
    public interface IMechanicsPropertiesHandler : IPropertyHandler
    {
    }
}
