/*
 * Declares how a response and an optional changed-properties object become one byte payload ready
 * to send.
 */
using Sellerix.Protocol.RequestAndResponse;
using Sellerix.Types.Interfaces;

namespace Sellerix.SignalR.Interfaces;

public interface IApiEventServer<TChangedDTO> where TChangedDTO : IBaseDTO
{
    byte[] EventToBytes<TEventData>(TEventData eventData, TChangedDTO changePropertiesDto) where TEventData : IBaseResponse;
}
