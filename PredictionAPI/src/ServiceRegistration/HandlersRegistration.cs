/*
 * Registers the prediction API's handler types, along with several helper types, in the dependency
 * injection container, each as a singleton. Most entries bind an interface to one implementation,
 * so consumers ask for the interface and the container builds a single shared instance on first
 * request. It fills that instance's constructor parameters from other registrations, including
 * those made by ServicesRegistration. RegisterServices must run during startup, before the service
 * provider is built, and it hands back the collection it was given.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using Interfaces;
using PredictionAPI.PropertiesProvider;
using PredictionAPIHandler.Handlers;
using PropertiesEngine;

namespace PredictionAPI.ServiceRegistration;

public static class HandlersRegistration
{
    /// <summary>
    /// The argument is used without a null check, so the first AddSingleton extension call throws
    /// ArgumentNullException if it is null; otherwise the passed collection itself is mutated.
    /// </summary>
    public static IServiceCollection RegisterServices(IServiceCollection services)
    {
        // These two are registered by concrete type only, so they can be injected as
        // CASCommandHandler and PropertySystemQueryHandler but not through any interface.
        services.AddSingleton<CASCommandHandler>();
        services.AddSingleton<PropertySystemQueryHandler>();
        // From here on each entry maps an interface to a class; if the same interface were
        // registered again later, single resolution would return the later binding, while
        // IEnumerable injection would yield both.
        services.AddSingleton<ISpecialObjectHandler, SpecialObjectHandler>();
        services.AddSingleton<IImportHandler, ImportHandler>();
        services.AddSingleton<IPlanesHandler, PlanesHandler>();
        services.AddSingleton<IProjectsHandler, ProjectsHandler>();
        services.AddSingleton<IExportHandler, ExportHandler>();
        services.AddSingleton<IProjectSettingsHandler, ProjectSettingsHandler>();
        services.AddSingleton<IAppSettingsHandler, AppSettingsHandler>();
        services.AddSingleton<IUndoRedoHandler, UndoRedoHandler>();
        services.AddSingleton<IOperationsHandler, OperationsHandler>();
        services.AddSingleton<IAppInformationHandler, AppInformationHandler>();
        services.AddSingleton<IArrayVisualizationHandler, ArrayVisualizationHandler>();
        services.AddSingleton<IArraySystemsHandler, ArraySystemsHandler>();
        services.AddSingleton<IAcoustic2DRaysHandler, Acoustic2DRaysHandler>();
        services.AddSingleton<ILoudSpeakerGroupPropertiesHandler, LoudSpeakerGroupPropertiesHandler>();
        services.AddSingleton<ILoudSpeakerPropertiesHandler, LoudSpeakerPropertiesHandler>();
        services.AddSingleton<ILoudSpeakerPlusMinusHandler, LoudSpeakerPlusMinusHandler>();
        // Consumers that inject IPropertyHandler receive PropertiesHandler; the interface and
        // class names differ in plurality, so search by the interface when tracing callers.
        services.AddSingleton<IPropertyHandler, PropertiesHandler>();
        services.AddSingleton<IPlanePropertiesHandler, PlanePropertiesHandler>();
        services.AddSingleton<IDifferentAssetsPropertiesHandler, DifferentAssetsPropertiesHandler>();
        services.AddSingleton<IBalconyPropertiesHandler, BalconyPropertiesHandler>();
        services.AddSingleton<ISOPlanePropertiesHandler, SOPlanePropertiesHandler>();
        services.AddSingleton<IQuickSPLHandler, QuickSPLHandler>();
        services.AddSingleton<ISPLHandler, SPLHandler>();
        services.AddSingleton<INormalPropertiesHandler, NormalPropertiesHandler>();
        services.AddSingleton<IRevolutionPropertiesHandler, RevolutionPropertiesHandler>();
        services.AddSingleton<IDirectSPLHandler, DirectSPLHandler>();
        services.AddSingleton<IAcoustic2DHandler, Acoustic2DHandler>();
        services.AddSingleton<ISplvsDistanceHandler, SplvsDistanceHandler>();
        services.AddSingleton<IAcousticStateHandler, AcousticStateHandler>();
        services.AddSingleton<IDelayOptimizerHandler, DelayOptimizerHandler>();
        services.AddSingleton<IQRCodeHandler, QRCodeHandler>();
        services.AddSingleton<IPdfHandler, PdfHandler>();
        services.AddSingleton<IProbesHandler, ProbesHandler>();
        services.AddSingleton<IMechanicsHandler, MechanicsHandler>();
        services.AddSingleton<IMechanicsPropertiesHandler, MechanicsPropertiesHandler>();
        services.AddSingleton<ICircuitGroupHandler, CircuitGroupHandler>();
        services.AddSingleton<IMeldavel2dMappingHandler, Meldavel2dMappingHandler>();
        services.AddSingleton<INewArrayLoaderHandler, NewArrayLoaderHandler>();
        services.AddSingleton<IAutoSplayHandler, AutoSplayHandler>();
        services.AddSingleton<ISplPersistencyHandler, SplPersistencyHandler>();
        services.AddSingleton<IAcousticOperationsHandler, AcousticOperationsHandler>();
        services.AddSingleton<ITagsHandler, TagsHandler>();
        services.AddSingleton<ISpecialGeometryHandler, SpecialGeometryHandler>();
        services.AddSingleton<ISpatHeadPropertiesHandler, SpatHeadPropertiesHandler>();
        services.AddSingleton<ILinesBlockPropertiesHandler, LinesBlockPropertiesHandler>();
        services.AddSingleton<ICommonGeometryPropertiesHandler, CommonGeometryPropertiesHandler>();
        // Singleton lifetime means one instance serves every caller for the container's lifetime,
        // so a scoped dependency taken in one of these constructors would be captured permanently
        // and shared across requests.
        services.AddSingleton<ISPLRouter, SPLRouter>();
        services.AddSingleton<ISCL, SCL>();
        services.AddSingleton<ISuspendedArraySCL, SuspendedArraySCL>();
        services.AddSingleton<IGroundStackArraySCL, GroundStackArraySCL>();
        services.AddSingleton<ISuspendedSubwooferArraySCL, SuspendedSubwooferArraySCL>();
        services.AddSingleton<IAssetPropertyMetadataProcessor, AssetPropertyMetadataProcessor>();
        services.AddSingleton<IMechanicsCommonSignalR, MechanicsCommonSignalR>();
        services.AddSingleton<IThreeDSpaceViewOptionsHandler, ThreeDSpaceViewOptionsHandler>();

        // Returning the same instance allows the registration calls to be chained.
        return services;
    }
}
