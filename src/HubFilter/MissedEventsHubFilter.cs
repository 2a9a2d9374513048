/*
 * Hub filter that logs each hub method call and replays events stored for a user while they were
 * offline. On connect, it reads the user id, lets the rest of the pipeline run, and then fetches
 * the stored events. It sends them oldest first and finally removes them in one unit of work. The
 * non-generic subclass fixes the payload to byte[] for registration in startup.
 */
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;
using Sellerix.ByteParser.DataTypes;
using Sellerix.SignalR.BaseHub.Hubs.Interfaces;
using Sellerix.SignalR.DAL.Repository;

namespace Sellerix.SignalR.Integration.HubFilter;

public class MissedEventsHubFilter : MissedEventsHubFilter<byte[]>
{
    public MissedEventsHubFilter(IMissedEventRepository missedEventRepository, ISignalRUnitOfWork unitOfWork, IBaseHubManager<long, string, byte[]> userHubManager,
        ILogger<MissedEventsHubFilter> logger) : base(missedEventRepository, unitOfWork, userHubManager, logger)
    {
    }
}

public class MissedEventsHubFilter<TData> : IHubFilter
    where TData : class
{
    private readonly IMissedEventRepository _missedEventRepository;
    private readonly ISignalRUnitOfWork _unitOfWork;
    private readonly IBaseHubManager<long, string, TData> _userHubManager;
    private readonly ILogger<MissedEventsHubFilter> _logger;

    public MissedEventsHubFilter(IMissedEventRepository missedEventRepository, ISignalRUnitOfWork unitOfWork, IBaseHubManager<long, string, TData> userHubManager,
        ILogger<MissedEventsHubFilter> logger)
    {
        _missedEventRepository = missedEventRepository;
        _unitOfWork = unitOfWork;
        _userHubManager = userHubManager;
        _logger = logger;
    }
    
    public async ValueTask<object?> InvokeMethodAsync(
        HubInvocationContext invocationContext, Func<HubInvocationContext, ValueTask<object?>> next)
    {
        _logger.LogInformation($"Calling hub method '{invocationContext.HubMethodName}'");
        try
        {
            // The filter does not change the result; it only logs the call around it.
            return await next(invocationContext);
        }
        catch (Exception ex)
        {
            _logger.LogError($"Exception calling '{invocationContext.HubMethodName}': {ex}");
            // A bare throw keeps the original stack trace, and the exception still reaches
            // SignalR.
            throw;
        }
    }
    
    public async Task OnConnectedAsync(
        HubLifetimeContext context, Func<HubLifetimeContext, Task> next)
    {
        var userId = GetUserId(context.Context);
        await next(context);
        // Replay starts only after next has completed the hub's own connect handling. It uses no
        // cancellation token.
        await SendMissedEvents(userId, CancellationToken.None);
    }

    public async Task OnDisconnectedAsync(
        HubLifetimeContext context, Exception? exception, Func<HubLifetimeContext, Exception?, Task> next)
    {
        await next(context, exception);
    }
    
    private long GetUserId(HubCallerContext context)
    {
        // The TryParse result is ignored. A missing or non-numeric UserIdentifier leaves userId at
        // 0, so missed events are then looked up for user "0".
        long.TryParse(context.UserIdentifier, out var userId);
        return userId;
    }

    private async Task SendMissedEvents(long userId, CancellationToken cancellationToken)
    {
        // The repository is queried by the user id as a string.
        var missedEvents = await _missedEventRepository.GetMissedEventsByUserId(userId.ToString(), cancellationToken);
        if (missedEvents.Count != 0)
        {
            // Events are sorted by CreatedAt so the client receives them in the order they were
            // stored.
            var bytes = missedEvents.OrderBy(x => x.CreatedAt).Select(x => x.Data).ToList(); 
            _logger.LogWarning($"Missed event: userId={userId}, count={missedEvents.Count}");
            foreach (var data in bytes)
            {
                // For byte[] payloads the stored data passes through as is; otherwise it is
                // converted with ToDataType.
                var message = data as TData ?? data.ToDataType<TData>();
                // Replayed events are sent with trackMissedEvents set to true.
                await _userHubManager.SendUserEventAsync(userId, message, true, cancellationToken);
            }
            // Removal happens only after every send has finished. If a send throws, nothing is
            // removed, and the events are offered again on the next connect.
            _missedEventRepository.Remove(missedEvents);
            await _unitOfWork.SaveChangesAsync(cancellationToken);
        }
    }
}
