/*
 * Empty contract for SOPlane property handlers; adds nothing to IPropertyHandler.
 */
using PropertiesEngine;

namespace PredictionAPI.PropertiesProvider
{
    public interface ISOPlanePropertiesHandler : IPropertyHandler
    {
    }
}
