/*
 * Declares a lookup that returns a loudspeaker group property processor for a property key.
 */
using VenueSynthesisService.Interfaces;

namespace VenueSynthesisService.Factory
{
    public interface ILoudSpeakerGroupPropertyFactory
    {
        ILoudSpeakerGroupPropertyProcessor GetPropertyServiceFactory(string propertyKey);
    }
}
