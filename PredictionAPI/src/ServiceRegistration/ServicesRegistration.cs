/*
 * Registers the service layer in the dependency injection container, each entry a singleton bound
 * to an interface: a SignalR service, geometry, projects, settings, acoustics, loudspeaker
 * properties, mechanics and related types. The container creates each implementation lazily on
 * first resolution and supplies its constructor arguments from registered services, so the order
 * of lines within the method does not matter. Each service has one shared instance for the
 * container's lifetime, and any state it keeps is visible to all concurrent callers.
 * RegisterServices must run before the service provider is built, and it returns the collection it
 * received.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using Interfaces;
using PredictionAPIHandler.Interfaces;
using PredictionMechanicalConfiguration;
using VenueSynthesisService.AcousticsAndMechanics;
using VenueSynthesisService.AcousticsAndMechanics.LoudspeakerProperties;
using VenueSynthesisService.AcousticsAndMechanics.LoudSpeakerProperties;
using VenueSynthesisService.Factory;
using VenueSynthesisService.General;
using VenueSynthesisService.Interfaces;
using PredictionAPI.Services;

namespace PredictionAPI.ServiceRegistration;

public static class ServicesRegistration
{
    public static IServiceCollection RegisterServices(IServiceCollection services)
    {
        // Listing SignalRService first does not make it be created first; creation order follows
        // constructor dependencies at resolution time.
        services.AddSingleton<ISignalRService, SignalRService>();
        services.AddSingleton<IComponentAsService, ComponentAsService>();
        // Fully qualifying GeometryService pins the binding to the class in
        // VenueSynthesisService.Interfaces, even if another imported namespace declares a type
        // with the same name; SpecialObjectService on the next line is qualified the same way.
        services.AddSingleton<IGeometryService, VenueSynthesisService.Interfaces.GeometryService>();
        services.AddSingleton<ISpecialObjectService, VenueSynthesisService.Interfaces.SpecialObjectService>();
        services.AddSingleton<IProjectsService, ProjectsService>();
        services.AddSingleton<IExportService, ExportService>();
        // The implementation name is singular, ProjectSettingService, while the interface is
        // IProjectSettingsService.
        services.AddSingleton<IProjectSettingsService, ProjectSettingService>();
        services.AddSingleton<IAppSettingsService, AppSettingsService>();
        services.AddSingleton<IArrayVisualizationService, ArrayVisualizationService>();
        services.AddSingleton<IVenueService, VenueService>();
        services.AddSingleton<IUndoRedoService, UndoRedoService>();
        services.AddSingleton<IOperationsService, OperationsService>();
        services.AddSingleton<IAppInformationService, AppInformationService>();
        // Requests for IArraySystemsService are served by SystemGroupsService; because the names
        // do not match, tracing callers means searching by the interface.
        services.AddSingleton<IArraySystemsService, SystemGroupsService>();
        services.AddSingleton<IAcoustic2DRaysService, Acoustic2DRaysService>();
        services.AddSingleton<IAcousticsService, AcousticsService>();
        services.AddSingleton<ILoudSpeakerGroupPropertiesService, LoudSpeakerGroupPropertiesService>();
        services.AddSingleton<ILoudSpeakerPropertiesService, LoudSpeakerPropertiesService>();
        services.AddSingleton<ILoudSpeakerCabinetsPropertyService, LoudSpeakerCabinetsPropertyService>();
        services.AddSingleton<ICabinetSectionCommonService, CabinetSectionCommonService>();
        services.AddSingleton<ILoudSpeakerSpacingPropertyService, LoudSpeakerSpacingPropertyService>();
        services.AddSingleton<ICoverageService, CoverageService>();
        services.AddSingleton<IMechanicalConfigurationService, MechanicalConfigurationService>();
        services.AddSingleton<ISPLService, SPLService>();
        services.AddSingleton<IDirectSPLService, DirectSPLService>();
        services.AddSingleton<ISPLvsDistanceService, SPLvsDistanceService>();
        services.AddSingleton<IDelaySpreadService, DelaySpreadService>();
        services.AddSingleton<IDelayOptimizerService, DelayOptimizerService>();
        services.AddSingleton<IQRCodeService, QRCodeService>();
        services.AddSingleton<IPdfService, PdfService>();
        services.AddSingleton<IProbesService, ProbesService>();
        services.AddSingleton<IMechanicsService, MechanicsService>();
        services.AddSingleton<ICircuitGroupService, CircuitGroupService>();
        services.AddSingleton<IImportService, ImportService>();
        services.AddSingleton<ILoudSpeakerGeneralPropertyService, LoudSpeakerGeneralPropertyService>();
        services.AddSingleton<ILoudSpeakerPositionPropertyService, LoudSpeakerPositionPropertyService>();
        services.AddSingleton<ILoudSpeakerAmplificationPropertyService, LoudSpeakerAmplificationPropertyService>();
        services.AddSingleton<ILoudSpeakerOrientationPropertyService, LoudSpeakerOrientationPropertyService>();
        services.AddSingleton<IMechanicsPropertyService, MechanicsPropertyService>();
        services.AddSingleton<IMeldavelPropertiesService, MeldavelPropertiesService>();
        services.AddSingleton<ISubWooferPropertyService, SubWooferPropertyService>();
        services.AddSingleton<IMeldavelMappingService, MeldavelMappingService>();
        services.AddSingleton<IPartialPropertyService, PartialPropertyService>();
        services.AddSingleton<INewArrayLoaderCommonService, NewArrayLoaderCommonService>();
        services.AddSingleton<IAssetIdService, AssetIdService>();
        services.AddSingleton<INewArrayLoaderService, NewArrayLoaderService>();
        services.AddSingleton<IAcoustic2DService, Acoustic2DService>();
        services.AddSingleton<IAutoSplayService, AutoSplayService>();
        services.AddSingleton<IAcoustics2DDataService, Acoustics2DDataService>();
        services.AddSingleton<IHeadroomService, HeadroomService>();
        services.AddSingleton<IAcousticOperationsService, AcousticOperationsService>();
        services.AddSingleton<ITagsService, TagsService>();
        services.AddSingleton<ICommonSOAndPlanesService, CommonSOAndPlanesService>();
        services.AddSingleton<IVenueUtilityService, VenueUtilityService>();
        services.AddSingleton<IAESeriesPropertyService, AESeriesPropertyService>();
        services.AddSingleton<ISpecialGeometryService, SpecialGeometryService>();
        services.AddSingleton<ILinesBlockService, LinesBlockService>();
        // Each AddSingleton call with an implementation type makes its own instance, so a class
        // registered under two interfaces would exist twice, and state set through one interface
        // would not appear through the other.
        services.AddSingleton<ISCLUpdate, SCLUpdate>();
        services.AddSingleton<IMechanical, Mechanical>();
        services.AddSingleton<IDxfMechanical, DxfMechanical>();
        services.AddSingleton<ILoudSpeakerRule, LoudSpeakerRule>();
        services.AddSingleton<ILoudSpeakerGroupPropertyFactory, LoudSpeakerGroupPropertyFactory>();
        services.AddSingleton<ILoadArraysNotifier, LoadArraysNotifier>();
        // Adding a service takes one line here. If a registered class needs a dependency that
        // nothing registers, resolution fails when the class is first requested, or when the
        // provider is built if build-time validation is enabled.
        services.AddSingleton<IThreeDSpaceViewOptionsService, ThreeDSpaceViewOptionsService>();

        // Returns the caller's collection unchanged in identity, so registration calls can be
        // chained.
        return services;
    }
}
