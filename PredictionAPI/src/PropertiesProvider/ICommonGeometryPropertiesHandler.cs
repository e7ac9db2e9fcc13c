/*
 * Empty contract for common geometry handlers; adds nothing to IPropertyHandler.
 */
using PropertiesEngine;

namespace PredictionAPI.PropertiesProvider
{
    public interface ICommonGeometryPropertiesHandler : IPropertyHandler
    {
    }
}
