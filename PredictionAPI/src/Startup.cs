/*
 * Sets up the web host. The constructor picks the TCP port; ConfigureServices runs the
 * registration classes, reads appsettings.json into static settings and a singleton, and builds
 * the Serilog file logger; Configure wires middleware, controllers and the two SignalR hubs. The
 * port chosen in the constructor feeds the CORS origin, so it has to be set before
 * ConfigureServices runs. When the application stops, the signalling events service is disposed
 * and the log is flushed.
 */
using Common;
using GCFSPL;
using PredictionAPI.Hubs;
using PredictionAPI.ServiceRegistration;
using Serilog;
using Serilog.Events;
using System.IO;
using Utilities;

namespace PredictionAPI
{
    public class Startup
    {
        /// <summary>
        /// The same string names the policy in ConfigurationServicesRegistration and selects it in
        /// UseCors, so the two must match.
        /// </summary>
        private readonly string MyAllowSpecificOrigins = "_myAllowSpecificOrigins";

        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
            // TcpIpPort is loaded from command line configuration (--tcpIpPort) via Configuration.GetValue<int>()
            TcpIpPort = Configuration.GetValue<int>("tcpIpPort");

            // Set default port only if not specified via command line
            if (TcpIpPort == 0)
            {
                // GetValue<int> returns 0 when the key is missing, so 0 means no port was given;
                // an explicit --tcpIpPort 0 also falls back to the debug port.
                TcpIpPort = PredictionConstants.SOLROZO_TO_QT_PORT_DEBUG;
            }
        }

        public int TcpIpPort { get; set; }

        public IConfiguration Configuration { get; }

        /// <summary>
        /// Configure the services using all the interfaces & their derived classes.This is done like this to 
        /// control the object creation in code. Also make sure that   all the services are created as singletons
        /// </summary>
        /// <param name="serviceCollection"></param>
        public void ConfigureServices(IServiceCollection serviceCollection)
        {
            ConfigurationServicesRegistration.RegisterServices(serviceCollection, TcpIpPort, MyAllowSpecificOrigins);
            CoreServicesRegistration.RegisterServices(serviceCollection);
            HandlersRegistration.RegisterServices(serviceCollection);
            ServicesRegistration.RegisterServices(serviceCollection);
            DataAccessRegistration.RegisterServices(serviceCollection);
            DataModelsRegistration.RegisterServices(serviceCollection);
            // appsettings.json is read from the folder FilePathHelper returns; AddJsonFile without
            // the optional flag throws at Build if the file is absent.
            string folderName = FilePathHelper.GetFilePath();

            IConfigurationRoot appSettingsConfigurationRoot;

            appSettingsConfigurationRoot = new ConfigurationBuilder()
            .SetBasePath(folderName)
            .AddJsonFile("appsettings.json")
            .Build();

            // Each section is bound by name into a fresh object, so later edits to the file do not
            // reach these values.
            PropertiesEngine.MetadataStorageSettings metadataSettings = appSettingsConfigurationRoot.GetSection("MetadataStorageSettings").Get<PropertiesEngine.MetadataStorageSettings>();
            AppSupportSettings appSupportSettings = appSettingsConfigurationRoot.GetSection("AppSupportSettings").Get<AppSupportSettings>();
            PredictionDTO.VersionInformation predictionAPIVersionInfo = appSettingsConfigurationRoot.GetSection("VersionInformation").Get<PredictionDTO.VersionInformation>();

            // Explicitly register MetadataStorageSettings as singleton
            serviceCollection.AddSingleton(factory => metadataSettings);
            // These statics are read at runtime; ChunkSize is in megabytes in SignalRService, so
            // ChunkSize 2 streams any message over 2*1024*1024 = 2,097,152 bytes of UTF-8 JSON,
            // and 0 turns chunking off.
            AppSettingsHelper.RunTimers = appSupportSettings.RunTimers;
            AppSettingsHelper.ChunkSize = appSupportSettings.ChunkSize;
            AppSettingsHelper.SendProjectImageDataInChunks = appSupportSettings.SendProjectImageDataInChunks;
            AppSettingsHelper.ProjectThumbnailMaxDimension = appSupportSettings.ProjectThumbnailMaxDimension;

            // path stays empty when the registry gives no install path, or on a platform that is
            // neither Windows nor Unix.
            string path = string.Empty;
            var pathFromReg = FilePathHelper.GetInstallationPathFromRegistry();

            if (!string.IsNullOrEmpty(pathFromReg))
            {
                if (OperatingSystem.IsWindows())
                {
                    path = Path.Combine(FilePathHelper.GetWindowsDbPath(), "Logs/Venue Synthesis.txt").Replace(Path.DirectorySeparatorChar, '/');
                }

                // On macOS .NET reports PlatformID.Unix, so this branch picks the Mac user library
                // folder.
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                {
                    path = Path.Combine(FilePathHelper.GetMACUserLibraryFolderPath(), "Talvitra Pro/Venue Synthesis/Logs", "Venue Synthesis.txt");
                }

                // The chosen path is also written into the configuration under the SerilogRelease
                // file sink key; the logger below takes path directly.
                appSettingsConfigurationRoot["SerilogRelease:WriteTo:0:Args:path"] = path;
            }

            // Debug and above is logged, with ASP.NET Core routing, MVC, Kestrel and CORS raised
            // to Warning, hosting to Information and HTTPS policy to Error; files roll daily or at
            // 10,000,000 bytes, and 20 are kept.
            Log.Logger = new LoggerConfiguration()
                .MinimumLevel.Debug()
                .MinimumLevel.Override("Microsoft.AspNetCore.Routing", LogEventLevel.Warning)
                .MinimumLevel.Override("Microsoft.AspNetCore.Mvc", LogEventLevel.Warning)
                .MinimumLevel.Override("Microsoft.AspNetCore.Server.Kestrel", LogEventLevel.Warning)
                .MinimumLevel.Override("Microsoft.AspNetCore.Cors", LogEventLevel.Warning)
                .MinimumLevel.Override("Microsoft.AspNetCore.Hosting", LogEventLevel.Information)
                .MinimumLevel.Override("Microsoft.AspNetCore.HttpsPolicy", LogEventLevel.Error)
                .Enrich.FromLogContext()
                .WriteTo.File(path, restrictedToMinimumLevel: LogEventLevel.Debug, flushToDiskInterval: null, rollingInterval: RollingInterval.Day, rollOnFileSizeLimit: true, retainedFileCountLimit: 20, fileSizeLimitBytes: 10000000, outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}")
                .CreateLogger();
        }

        /// <summary>
        /// Configure the services used.
        /// </summary>
        /// <param name="app"></param>
        /// <param name="env"></param>
        /// <param name="applicationLifetime"></param>
        public void Configure(IApplicationBuilder app, IWebHostEnvironment env, IHostApplicationLifetime applicationLifetime)
        {
            if (env.IsDevelopment())
            {
                // The detailed exception page is used only in the Development environment.
                app.UseDeveloperExceptionPage();
            }

            // Subscribe to application stopping event for proper cleanup
            applicationLifetime.ApplicationStopping.Register(() => OnShutdown(app.ApplicationServices));

            // Add request-response logging middleware
            app.UseMiddleware<RequestResponseLoggingMiddleware>();

            app.UseRouting();

            // UseCors sits after UseRouting and before UseAuthorization and UseEndpoints, so
            // endpoint routing applies the policy named above.
            app.UseCors(MyAllowSpecificOrigins);

            app.UseAuthorization();

            // Map incoming requests to our controller methods
            // Used for receiving REST API calls
            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllers();
                // SignalRService pushes its messages through SOLROZOHub at /signalr; CASHub at
                // /cas is registered as transient in CoreServicesRegistration.
                endpoints.MapHub<SOLROZOHub>("/signalr");
                endpoints.MapHub<CASHub>("/cas");
            });
        }

        /// <summary>
        /// Runs from the ApplicationStopping callback, while the container can still resolve
        /// services; a disposal error is logged and does not stop the final log flush.
        /// </summary>
        private void OnShutdown(IServiceProvider serviceProvider)
        {
            // Dispose SignallingEvents to cancel background worker
            try
            {
                // Disposal happens only if the registered ISignallingEvents implementation also
                // implements IDisposable.
                if (serviceProvider.GetService(typeof(Infrastructure.Interfaces.ISignallingEvents)) is IDisposable disposable)
                {
                    disposable.Dispose();
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "Error disposing SignallingEvents during shutdown");
            }

            // Flush and close the logger
            Serilog.Log.CloseAndFlush();
        }
    }
}
