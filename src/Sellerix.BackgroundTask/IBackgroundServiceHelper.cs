namespace Sellerix.BackgroundService.Interfaces;

public interface IBackgroundServiceHelper
{
    /// <summary>
    /// Queues task and returns at once. Queued tasks run one at a time in the order queued, each
    /// in its own scope with TService resolved there; the token is cancelled after timeout
    /// milliseconds or at shutdown.
    /// </summary>
    void Enqueue<TService>(Func<TService, CancellationToken, Task> task, string name, string description, int timeout) where TService : notnull;
}
