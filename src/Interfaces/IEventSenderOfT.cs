/*
 * Declares the queued counterpart of the awaited senders: typed responses go to one user, one
 * group or every client, and group joins and leaves take a long user id and a string group id.
 */
using Sellerix.Protocol.RequestAndResponse;
using Sellerix.Types.Interfaces;

namespace Sellerix.SignalR.Interfaces;

/// <summary>
/// Queues sends and group changes; each call returns at once.
/// </summary>
public interface IEventSender<TChangedDTO> where TChangedDTO : IBaseDTO
{
    void SendUserEvent<TEventData>(long userId, TEventData eventData, CancellationToken cancellationToken, TChangedDTO? changePropertiesDto = default) where TEventData : IBaseResponse;

    /// <summary>
    /// Unlike SendUserEvent, this and SendAllEvent take no cancellation token.
    /// </summary>
    void SendGroupEvent<TEventData>(string groupId, TEventData eventData, TChangedDTO? changePropertiesDto = default) where TEventData : IBaseResponse;

    void SendAllEvent<TEventData>(TEventData eventData, TChangedDTO? changePropertiesDto = default) where TEventData : IBaseResponse;

    void JoinGroup(long userId, string groupId);

    void LeaveGroup(long userId, string groupId);
}
