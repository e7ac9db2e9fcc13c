/*
 * Empty contract for lines-block property handlers; adds nothing to IPropertyHandler.
 */
using PropertiesEngine;

namespace PredictionAPI.PropertiesProvider
{
    public interface ILinesBlockPropertiesHandler : IPropertyHandler
    {
    }
}
