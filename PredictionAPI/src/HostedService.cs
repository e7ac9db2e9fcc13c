/*
 * Hosted service whose StartAsync and StopAsync finish at once; its constructor registers a
 * callback on the host's ApplicationStarted token, so the manager's OnHostStarted runs once the
 * application has fully started.
 */
using Infrastructure;
using Microsoft.Extensions.Hosting;
using System.Threading;
using System.Threading.Tasks;
namespace PredictionAPI;

public sealed class HostedService : IHostedService
{
    private readonly ISolrozoManager _manager;
    public HostedService(IHostApplicationLifetime appLifetime, ISolrozoManager manager)
    {
        _manager = manager;
        appLifetime.ApplicationStarted.Register(OnStarted);
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {

        return Task.CompletedTask;
    }



    private void OnStarted()
    {
        _manager.OnHostStarted();
    }
}
