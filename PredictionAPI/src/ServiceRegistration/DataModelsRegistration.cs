/*
 * Registers the in-memory models for predictions, venue, acoustics and mechanics, 2D acoustics and
 * the loudspeaker clipboard, the undo/redo snapshot stores and the acoustics exporter. All are
 * singletons except the rigging PDF data, so undo/redo and export resolve the same model instances
 * that other services change. Startup calls it last among the registration classes.
 */
using GCFSPL;
using GCFSPL.Interfaces;
using PredictionSnapshots;
using PredictionSnapshots.Interfaces;
using PredictionSnapshots.PredictionUndoRedo;
using PredictionSystems;
using PredictionSystems.Interfaces;
using Infrastructure;
using Infrastructure.Interfaces;
using VenueSynthesisData;
using VenueSynthesisDataAccess.Acoustics;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using VenueSynthesisDataAccess.Acoustics.Loudspeakers;
using VenueSynthesisService.AcousticsAndMechanics;
using VenueSynthesisService.Interfaces;

namespace PredictionAPI.ServiceRegistration
{
    /// <summary>
    /// Handles registration of data models, snapshots, and data handling components.
    /// </summary>
    public static class DataModelsRegistration
    {
        public static IServiceCollection RegisterServices(IServiceCollection services)
        {
            //global
            _ = services.AddSingleton<IGCFSnapshots, GCFSnapshots>();

            _ = services.AddSingleton<IPredictionModel, PredictionModel>();

            _ = services.AddSingleton<IProjectSettingsSnapshot, ProjectSettingsSnapshot>();

            // Transient, so each resolve builds a fresh RiggingPDFData rather than reusing one.
            _ = services.AddTransient<IRiggingPDFData, RiggingPDFData>();

            _ = services.AddSingleton<IPredictionData, PredictionData>();

            _ = services
                .AddSingleton<IVenueData, VenueData>();

            _ = services
                .AddSingleton<IAcousticsAndMechanicsData, AcousticsAndMechanicsData>();

            _ = services
                .AddSingleton<IAcoustic2dData, Acoustic2dData>();

            _ = services
                .AddSingleton<ILoudspeakerOperationsClipboard, LoudspeakerOperationsClipboard>();

            //snapshots
            _ = services.AddSingleton<IVenueUndoRedo, VenueUndoRedo>();
            _ = services.AddSingleton<IAcousticUndoRedo, AcousticUndoRedo>();
            // IUndoRedo is registered separately from the venue and acoustic stores, so each of
            // the three interfaces gets its own singleton.
            _ = services.AddSingleton<IUndoRedo, UndoRedo>();

            //export
            _ = services.AddSingleton<IAcousticsExport, AcousticsExport>();
            return services;
        }
    }
}
