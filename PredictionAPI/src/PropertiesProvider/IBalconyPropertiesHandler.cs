/*
 * Empty contract for balcony property handlers; adds nothing to IPropertyHandler.
 */
using PropertiesEngine;

namespace PredictionAPI.PropertiesProvider
{
    public interface IBalconyPropertiesHandler : IPropertyHandler
    {
    }
}
