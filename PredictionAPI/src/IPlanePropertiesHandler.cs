/*
 * Empty contract for plane property handlers; adds nothing to IPropertyHandler.
 */
using PropertiesEngine;

namespace PredictionAPI
{
    public interface IPlanePropertiesHandler : IPropertyHandler
    {
    }
}
