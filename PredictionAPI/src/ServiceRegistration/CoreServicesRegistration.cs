/*
 * Registers SignalR with detailed errors and long timeouts, the hosted background service, and the
 * shared prediction services for formatting, ACE communication, events, QR codes and PDF export.
 * Startup calls it second, right after controller and CORS setup. Every entry is a singleton
 * except the CAS hub, so one instance of each is shared for the life of the process.
 */
using AceProcessor;
using Solrozo;
using Infrastructure;
using Infrastructure.Events;
using Infrastructure.Interfaces;
using Microsoft.AspNetCore.SignalR;
using PredictionAdapter;
using PredictionAPI.Hubs;
using PredictionQRCode;
using PredictionQRCode.ConcreteImlementation;
using PredictionQRCode.Interfaces;

namespace PredictionAPI.ServiceRegistration
{
    /// <summary>
    /// Handles registration of core Prediction API services including SignalR, formatters, and background services.
    /// </summary>
    public static class CoreServicesRegistration
    {
        public static IServiceCollection RegisterServices(IServiceCollection services)
        {
            _ = services
                .AddSignalR(hubOptions =>
                {
                    // Detailed errors pass exception messages from hub methods back to the client.
                    hubOptions.EnableDetailedErrors = true;

                    // Set client timeout to handle large data transfers
                    hubOptions.ClientTimeoutInterval = TimeSpan.FromMinutes(5);
                    // Keep-alive pings go out every 15 seconds, so the 5 minute client timeout
                    // above spans twenty ping intervals and a client busy with a large transfer is
                    // not dropped quickly.
                    hubOptions.KeepAliveInterval = TimeSpan.FromSeconds(15);
                });

            // The host starts the hosted service when the application starts, after the container
            // has been built.
            _ = services
                .AddHostedService<HostedService>();
            _ = services
                .AddSingleton<OpenMPConfiguration>();

            _ = services
                .AddSingleton<ISolrozoManager, SolrozoManager>();
            _ = services
                .AddSingleton<IThreeJsFormatter, ThreeJsFormatter>();
            _ = services
                .AddSingleton<IGcfFormatter, GcfFormatter>();
            _ = services
                .AddSingleton<IAceCommunicator, AceCommunicator>();
            // Registered concretely as transient, so SignalR and code receiving CASHub by injection
            // each get their own instance, keeping per-call context separate.
            _ = services
                .AddTransient<CASHub, CASHub>();
            // Startup.OnShutdown resolves ISignallingEvents and disposes it if it implements
            // IDisposable; as a singleton, that is the same instance the rest of the app used.
            _ = services
                .AddSingleton<IPredictionEvents, PredictionEvents>();
            _ = services
                .AddSingleton<ISignallingEvents, SignallingEvents>();
            _ = services
                .AddSingleton<IQRCodeAdapter, QRCodeAdapter>();
            _ = services
                .AddSingleton<IQRCodeServiceProvider<string>, QRCodeProvider>();
            // The two PDF registrations come from PredictionPDFExport and are named fully because
            // that namespace is not imported here.
            _ = services
                .AddSingleton<PredictionPDFExport.Interfaces.ICreatePdf, PredictionPDFExport.CreatePdf>();
            _ = services
                .AddSingleton<PredictionPDFExport.Interfaces.IGeneratePdf, PredictionPDFExport.GeneratorPdf>();

            return services;
        }
    }
}
