/*
 * Maps each venue, app-data, acoustics, loudspeaker and 2D acoustics data-access interface to its
 * implementation, plus the PredictionSystems acoustics API and the array visualization mapping.
 * Startup calls it after the core, handler and service registrations; since the container creates
 * objects only when first requested, the order of these calls matters only if a type is registered
 * twice, and then the later registration wins for a single resolve. Nearly every entry is a
 * singleton, so each data-access class is built once and shared by all consumers; the PDF
 * generator data access is the one transient.
 */
using AceProcessor;
using ArrayConfiguration;
using Infrastructure;
using Infrastructure.Interfaces;

namespace PredictionAPI.ServiceRegistration
{
    /// <summary>
    /// Handles registration of data access layer services including repositories and data access components.
    /// </summary>
    public static class DataAccessRegistration
    {
        /// <summary>
        /// Returns the collection it was given, so the call can be chained or its result discarded.
        /// </summary>
        public static IServiceCollection RegisterServices(IServiceCollection services)
        {
            // Names are fully qualified because no VenueSynthesisDataAccess namespace is imported
            // in this file.
            _ = services
                .AddSingleton<VenueSynthesisDataAccess.Interfaces.Venue.IVSVenueDataAccess, VenueSynthesisDataAccess.Venue.VSVenueDataAccess>();
            _ = services
                .AddSingleton<VenueSynthesisDataAccess.Interfaces.AppData.IUserProjectsAccess, VenueSynthesisDataAccess.AppData.UserProjectsAccess>();
            _ = services
                .AddSingleton<VenueSynthesisDataAccess.Interfaces.AppData.IProjectSettingsDataAccess, VenueSynthesisDataAccess.AppData.ProjectSettingsDataAccess>();
            _ = services
                .AddSingleton<VenueSynthesisDataAccess.Interfaces.AppData.IAppSettingsDataAccess, VenueSynthesisDataAccess.AppData.AppSettingDataAccess>();
            // Several interfaces sit in the Acoustics namespace while their implementations sit in
            // Acoustics.Loudspeakers; the registration binds across that split by interface type.
            _ = services
                .AddSingleton<VenueSynthesisDataAccess.Interfaces.Acoustics.IAcousticsDataAccess, VenueSynthesisDataAccess.Acoustics.Loudspeakers.AcousticsDataAccess>();
            _ = services
                .AddSingleton<VenueSynthesisDataAccess.Interfaces.Acoustics.ILoudspeakerGroupPropertyDataAccess, VenueSynthesisDataAccess.Acoustics.Loudspeakers.LoudSpeakerGroupPropertyDataAccess>();
            _ = services
                .AddSingleton<VenueSynthesisDataAccess.Interfaces.Acoustics.IMechanicalConfigurationDataAccess, VenueSynthesisDataAccess.Acoustics.Loudspeakers.MechanicalConfigurationDataAccess>();
            _ = services
                .AddSingleton<VenueSynthesisDataAccess.Interfaces.Acoustics.ICoverageDataAccess, VenueSynthesisDataAccess.Acoustics.CoverageDataAccess>();
            _ = services
                .AddSingleton<VenueSynthesisDataAccess.Interfaces.Acoustics.IDirectSPLDataAccess, VenueSynthesisDataAccess.Acoustics.DirectSPLDataAccess>();
            _ = services
                .AddSingleton<VenueSynthesisDataAccess.Interfaces.Acoustics.IDelaySpreadDataAccess, VenueSynthesisDataAccess.Acoustics.DelaySpreadDataAccess>();
            _ = services
                .AddSingleton<VenueSynthesisDataAccess.Interfaces.Acoustics2D.ISplodDataAccess, VenueSynthesisDataAccess.Acoustics2D.SplodDataAccess>();
            // Transient: each resolve yields a new PDFGeneratorDataAccess, but a singleton that
            // receives it through its constructor keeps that one instance for its own lifetime.
            _ = services
                .AddTransient<VenueSynthesisDataAccess.Interfaces.Acoustics.IPDFGeneratorDataAccess, VenueSynthesisDataAccess.Acoustics.PDFGeneratorDataAccess>();
            _ = services
                .AddSingleton<VenueSynthesisDataAccess.Interfaces.Acoustics.IQRCodeGeneratorDataAccess, VenueSynthesisDataAccess.Acoustics.QRCodeGeneratorDataAccess>();
            _ = services
                .AddSingleton<VenueSynthesisDataAccess.Interfaces.Acoustics.IMechanicsDataAccess, VenueSynthesisDataAccess.Acoustics.Loudspeakers.MechanicsDataAccess>();

            // These three loudspeaker registrations are singletons keyed by interface, exactly
            // like the multi-line ones around them.
            _ = services.AddSingleton<VenueSynthesisDataAccess.Interfaces.Acoustics.ILoudspeakerGeneralDataAccess, VenueSynthesisDataAccess.Acoustics.Loudspeakers.LoudSpeakerGeneralDataAccess>();
            _ = services.AddSingleton<VenueSynthesisDataAccess.Interfaces.Acoustics.ILoudspeakerPositionDataAccess, VenueSynthesisDataAccess.Acoustics.Loudspeakers.LoudspeakerPositionDataAccess>();
            _ = services.AddSingleton<VenueSynthesisDataAccess.Interfaces.Acoustics.ILoudspeakerGenericDataAccess, VenueSynthesisDataAccess.Acoustics.Loudspeakers.LoudSpeakerGenericDataAccess>();

            _ = services
               .AddSingleton<VenueSynthesisDataAccess.Interfaces.Acoustics2D.IMeldavelMappingDataAccess, VenueSynthesisDataAccess.Acoustics2D.MeldavelMappingDataAccess>();
            _ = services
                .AddSingleton<VenueSynthesisDataAccess.Interfaces.Acoustics.IArrayLoaderDataAccess, VenueSynthesisDataAccess.Acoustics.Loudspeakers.ArrayLoaderDataAccess>();

            _ = services
               .AddSingleton<VenueSynthesisDataAccess.Interfaces.Acoustics2D.IAutoSplayDataAccess, VenueSynthesisDataAccess.Acoustics2D.AutoSplayDataAccess>();
            // The interface is named ILoudspeakerPartialPropertyData while the implementation is
            // LoudspeakerPartialPropertyDataAccess; consumers must ask for the interface name as
            // written.
            _ = services
                .AddSingleton<VenueSynthesisDataAccess.Interfaces.Acoustics.ILoudspeakerPartialPropertyData, VenueSynthesisDataAccess.Acoustics.Loudspeakers.LoudspeakerPartialPropertyDataAccess>();
            _ = services
                .AddSingleton<VenueSynthesisDataAccess.Interfaces.Acoustics2D.IAcoustics2DCommonSettingsDataAccess, VenueSynthesisDataAccess.Acoustics2D.Acoustic2DCommonSettingsDataAccess>();
            _ = services
                .AddSingleton<VenueSynthesisDataAccess.Interfaces.Acoustics.ILoudspeakerOperationsDataAccess, VenueSynthesisDataAccess.Acoustics.Loudspeakers.LoudspeakerOperationsDataAccess>();
            _ = services
                .AddSingleton<VenueSynthesisDataAccess.Interfaces.Acoustics2D.IProbesDataAccess, VenueSynthesisDataAccess.Acoustics2D.ProbesDataAccess>();
            _ = services
                .AddSingleton<VenueSynthesisDataAccess.Interfaces.Acoustics.ILoudspeakersDataAccess, VenueSynthesisDataAccess.Acoustics.Loudspeakers.LoudspeakersDataAccess>();
            // The clipboard access lives in the Venue namespace although it serves loudspeaker
            // operations; DataModelsRegistration registers the clipboard model that sits on top of
            // it.
            _ = services
                .AddSingleton<VenueSynthesisDataAccess.Interfaces.Venue.IOperationsClipboardAccess, VenueSynthesisDataAccess.Venue.OperationsClipboardAccess>();

            // The PredictionSystems acoustics API is registered here with data access rather than
            // with the data models.
            _ = services
                .AddSingleton<PredictionSystems.Interfaces.IPredictionAccousticsAPIs, PredictionSystems.PredictionAccousticsAPIs>();

            // IArrayVisualizationMapping and its implementation come from the ArrayConfiguration
            // namespace imported above, so no qualification is needed.
            _ = services
                .AddSingleton<IArrayVisualizationMapping, ArrayVisualizationMapping>();

            // Returning the collection keeps this method shaped like the other registration
            // classes.
            return services;
        }
    }
}
