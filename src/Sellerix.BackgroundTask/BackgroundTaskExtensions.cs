using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Sellerix.BackgroundService.Interfaces;

namespace Sellerix.BackgroundTask;

public static class BackgroundTaskExtensions
{
    /// <summary>
    /// Registers the one background helper, both as IBackgroundServiceHelper and as the hosted
    /// service that runs its queue.
    /// </summary>
    public static IServiceCollection AddBackgroundTask(this IServiceCollection services)
    {
        services.TryAddSingleton<BackgroundServiceHelper>();
        services.TryAddSingleton<IBackgroundServiceHelper>(sp => sp.GetRequiredService<BackgroundServiceHelper>());
        services.AddHostedService(sp => sp.GetRequiredService<BackgroundServiceHelper>());
        return services;
    }
}
