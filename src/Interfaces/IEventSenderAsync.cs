/*
 * Adds typed overloads to the byte-payload sender: the caller gives a response and an optional
 * changed-properties object for one user or one group, and awaits the returned task.
 */
using Sellerix.Protocol.RequestAndResponse;
using Sellerix.Types.Interfaces;

namespace Sellerix.SignalR.Interfaces;

/// <summary>
/// Sends responses as envelopes, awaited.
/// </summary>
public interface IEventSenderAsync<TChangedDTO> : IGenericEventSenderAsync<byte[]> where TChangedDTO : IBaseDTO
{
    Task SendUserEventAsync<TEventData>(long userId, TEventData eventData, CancellationToken cancellationToken, TChangedDTO? changePropertiesDto = default) where TEventData : IBaseResponse;

    Task SendGroupEventAsync<TEventData>(string groupId, TEventData eventData, CancellationToken cancellationToken, TChangedDTO? changePropertiesDto = default) where TEventData : IBaseResponse;
}
