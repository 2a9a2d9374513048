/*
 * Runs queued work on a single hosted loop. Enqueue wraps the delegate so that TService is
 * resolved in each job's own scope, and writes it to an unbounded channel. ExecuteAsync awaits the
 * jobs one by one in queue order, and each gets a token that is cancelled by shutdown or by its
 * own timeout.
 */
using System.Threading.Channels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Sellerix.BackgroundService.Interfaces;

namespace Sellerix.BackgroundTask;

/// <summary>
/// Runs queued tasks one at a time. A failing task is logged and the queue goes on.
/// </summary>
public class BackgroundServiceHelper : Microsoft.Extensions.Hosting.BackgroundService, IBackgroundServiceHelper
{
    /// <summary>
    /// Unbounded, so TryWrite in Enqueue never fails for lack of room.
    /// </summary>
    private readonly Channel<(Func<IServiceProvider, CancellationToken, Task> Task, string Name, string Description, int Timeout)> _queue =
        Channel.CreateUnbounded<(Func<IServiceProvider, CancellationToken, Task>, string, string, int)>();
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly ILogger<BackgroundServiceHelper> _logger;

    public BackgroundServiceHelper(IServiceScopeFactory scopeFactory, ILogger<BackgroundServiceHelper> logger)
    {
        _scopeFactory = scopeFactory;
        _logger = logger;
    }

    public void Enqueue<TService>(Func<TService, CancellationToken, Task> task, string name, string description, int timeout) where TService : notnull
    {
        // The service is resolved only when the job runs, so a missing registration is logged as
        // that job's failure instead of throwing from Enqueue.
        _queue.Writer.TryWrite(((services, token) => task(services.GetRequiredService<TService>(), token), name, description, timeout));
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        await foreach (var job in _queue.Reader.ReadAllAsync(stoppingToken))
        {
            try
            {
                await using var scope = _scopeFactory.CreateAsyncScope();
                using var cts = CancellationTokenSource.CreateLinkedTokenSource(stoppingToken);
                // 5000 cancels the token five seconds after the job starts, and -1 means no
                // timeout; a value below -1 makes CancelAfter throw, which is logged as a failure
                // of that job.
                cts.CancelAfter(job.Timeout);
                await job.Task(scope.ServiceProvider, cts.Token);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Background task {Name} ({Description}) failed", job.Name, job.Description);
            }
        }
    }
}
