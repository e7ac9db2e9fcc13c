/*
 * Adds MVC controllers, an open-generic mapping so any Lazy<T> is resolved through
 * LazilyResolved<T>, and a named CORS policy, then returns the same collection. Startup calls it
 * first, passing the listening port and the policy name that UseCors later selects.
 */
using Microsoft.AspNetCore.Cors.Infrastructure;

namespace PredictionAPI.ServiceRegistration
{
    /// <summary>
    /// Handles registration of core API services like controllers, CORS, and version information.
    /// </summary>
    public static partial class ConfigurationServicesRegistration
    {
        public static IServiceCollection RegisterServices(IServiceCollection services, int tcpIpPort, string allowSpecificOrigins)
        {
            // AddControllersAsServices makes the container build the controllers, so their own
            // registrations and lifetimes apply.
            _ = services
                .AddControllers().AddControllersAsServices();

            // Register Lazy<T> resolution from the DI container
            _ = services.AddSingleton(typeof(Lazy<>), typeof(LazilyResolved<>));

            _ = services.AddCors(options =>
            {
                options.AddPolicy(
                                  name: allowSpecificOrigins,
                                  builder =>
                                  {
                                      _ = builder.WithOrigins($"http://localhost:{tcpIpPort}", "file://")
                                             .AllowCredentials()
                                             .AllowAnyHeader().AllowAnyMethod();
                                  });
            });

            return services;
        }
    }
}
