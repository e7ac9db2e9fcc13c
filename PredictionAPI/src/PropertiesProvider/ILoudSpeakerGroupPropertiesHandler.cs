/*
 * Empty contract for loudspeaker group handlers; adds nothing to IPropertyHandler.
 */
using PropertiesEngine;

namespace PredictionAPI.PropertiesProvider
{
    public interface ILoudSpeakerGroupPropertiesHandler : IPropertyHandler
    {
    }
}
