/*
 * Empty contract for revolution property handlers; adds nothing to IPropertyHandler.
 */
using PropertiesEngine;

namespace PredictionAPI.PropertiesProvider
{
    public interface IRevolutionPropertiesHandler : IPropertyHandler
    {
    }
}
