/*
 * Picks which loudspeaker group property processor handles a change, based only on the text of the
 * property key, and resolves that processor from the dependency injection container. The switch
 * arms are tried top to bottom, so prefix tests run before exact names. A key that matches no arm
 * yields null.
 */
using Microsoft.Extensions.DependencyInjection;
using VenueSynthesisService.Interfaces;

namespace VenueSynthesisService.Factory
{
    public class LoudSpeakerGroupPropertyFactory : ILoudSpeakerGroupPropertyFactory
    {
        /// <summary>
        /// Container used to resolve each processor on every call.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;

        public LoudSpeakerGroupPropertyFactory(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Returns null for unknown keys, and also when the matched processor interface has no
        /// registration, since GetService returns null in that case. A null key throws at the first
        /// StartsWith call.
        /// </summary>
        public ILoudSpeakerGroupPropertyProcessor GetPropertyServiceFactory(string propertyKey)
        {
            // Keys starting with "a_" are routed by their tail. If the last comma segment starts
            // with "uRel_", they go to cabinets, so "a_1,uRel_2" resolves the cabinets service.
            // Otherwise the last space-separated word decides: "SubwooferType" goes to subwoofer,
            // "totalCabinets" to cabinets, and anything else to position.
            return propertyKey switch
            {
                _ when propertyKey.StartsWith("a_") => propertyKey.Split(",").Last().StartsWith("uRel_")
                    ? _serviceProvider.GetService<ILoudSpeakerCabinetsPropertyService>()
                    : (propertyKey.Split(' ').Last() == "SubwooferType"
                        ? _serviceProvider.GetService<ISubWooferPropertyService>()
                        :(propertyKey.Split(' ').Last() == "totalCabinets"
                        ? _serviceProvider.GetService<ILoudSpeakerCabinetsPropertyService>()
                        :_serviceProvider.GetService<ILoudSpeakerPositionPropertyService>())),
                _ when propertyKey.StartsWith("acousticunit_") || propertyKey.StartsWith("mechunit_") || propertyKey.Equals("totalCabinets") =>
                    _serviceProvider.GetService<ILoudSpeakerCabinetsPropertyService>(),
                "systemGroupColor" or "systemGroupName" or "arrayName" or "boundaryPlanePosition" or "offset" or "totalArrays" or "rearCaster" =>
                    _serviceProvider.GetService<ILoudSpeakerGeneralPropertyService>(),
                "OrientationAngle" or "methodTabSwitch" or "spacingProperty" or "GroupGain" or "length"
                    or "hAngle" or "vAngle" or "rAngle" or "GroupDelay" or "symmetryState" or "SpacingMethod"
                    or "axisAlignmentTabSwitch"
                    or "groupPositionX" or "groupPositionY" or "groupPositionZ" or "MeldavelOrientation" or "posX" or "posY"
                    or "posZ" or "gain" or "delay" =>
                    _serviceProvider.GetService<ILoudSpeakerPositionPropertyService>(),
                "MeldavelPreset" or "SubwooferSpeakerPreset" or "SecondarySpeakerPreset" or "PrimarySpeakerPreset"
                    or "IdenticalPrimarySpeakerPreset" or "PrimarySpeakerCircuitGrouping"
                    or "SecondarySpeakerCircuitGrouping" or "PrimarySpeakerAmplificationMode"
                    or "SubwooferCircuitGrouping"
                    or "SecondarySpeakerAmplificationMode" or "SubwooferAmplificationMode" => _serviceProvider
                    .GetService<ILoudSpeakerAmplificationPropertyService>(),
                "AllowMixedSubwoofers" =>
                    _serviceProvider.GetService<ISubWooferPropertyService>(),
                "totalCabinetsGroupLevel" =>
                    _serviceProvider.GetService<ILoudSpeakerCabinetsPropertyService>(),
                "hornOrientation" or "speakerModel" =>
                    _serviceProvider.GetService<IAESeriesPropertyService>(),
                _ => null
            };
        }
    }
}
