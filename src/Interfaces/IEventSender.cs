/*
 * Declares how response events are sent to one user or to a numbered group, and how a user joins
 * or leaves a group.
 */
using System.Threading;
using Sellerix.Protocol.RequestAndResponse;
using Sellerix.Types.Interfaces;

namespace Sellerix.SignalR.Integration.Interfaces;

public interface IEventSender
{
    /// <summary>
    /// The optional DTO travels with the event data; unlike the group send, this one also takes a
    /// cancellation token.
    /// </summary>
    public void SendUserEvent<TEventData>(long userId, TEventData eventData, CancellationToken cancellationToken,
        IBaseDTO? changePropertiesDto = null)
        where TEventData : IBaseResponse;

    public void SendGroupEvent<TEventData>(int groupId, TEventData eventData, IBaseDTO? changePropertiesDto = null)
        where TEventData : IBaseResponse;

    public void JoinGroup(long userId, int groupId);

    public void LeaveGroup(long userId, int groupId);
}
