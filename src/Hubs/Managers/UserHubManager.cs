/*
 * Concrete hub manager that binds the base manager to UserHub, long user ids, string group ids and
 * byte[] payloads. Startup registers it as the scoped IBaseHubManager<long, string, byte[]>. Each
 * of the five overridden hooks returns a completed task, so this class adds no behaviour on top of
 * the base.
 */
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;
using Sellerix.SignalR.BaseHub.Hubs;
using Sellerix.SignalR.BaseHub.Hubs.Interfaces;
using Sellerix.SignalR.DAL.Repository;

namespace Sellerix.SignalR.Integration.Hubs.Managers;

public class UserHubManager : BaseHubManager<long, string, UserHub, byte[]>
{
    /// <summary>
    /// This constructor passes no IHubContext to the base.
    /// </summary>
    public UserHubManager(IGroupUserRepository groupUserRepository, IGroupConnectionRepository groupConnectionRepository,
        IConnectionRepository connectionRepository, ISignalRUnitOfWork unitOfWork, IMissedEventRepository missedEventRepository, ILogger<UserHubManager> logger) :
        base(groupUserRepository, groupConnectionRepository, connectionRepository, unitOfWork, missedEventRepository, logger)
    {
    }

    /// <summary>
    /// Microsoft's DI container picks the constructor with the most parameters it can satisfy. That
    /// is this one whenever IHubContext&lt;UserHub, IBaseHub&gt; can be resolved.
    /// </summary>
    public UserHubManager(IHubContext<UserHub, IBaseHub> hub, IGroupUserRepository groupUserRepository,
        IGroupConnectionRepository groupConnectionRepository, IConnectionRepository connectionRepository, ISignalRUnitOfWork unitOfWork, IMissedEventRepository missedEventRepository, ILogger<UserHubManager> logger) : 
        base(hub, groupUserRepository, groupConnectionRepository, connectionRepository, unitOfWork, missedEventRepository, logger)
    {
    }

    protected override Task OnJoinedGroupAsync(long userId, string groupId,
        CancellationToken cancellationToken)
    {
        // Returning Task.CompletedTask without async avoids an async state machine for a no-op
        // hook.
        return Task.CompletedTask;
    }

    protected override Task OnLeavedGroupAsync(long userId, string groupId,
        CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }

    protected override Task OnSentUserEventAsync(long userId, CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }

    protected override Task OnSentGroupEventAsync(string groupId, CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }

    protected override Task OnSentAllEventAsync(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }
}
