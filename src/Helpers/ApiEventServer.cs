/*
 * Turns an event response and a changed-properties DTO into bytes by passing both through the
 * inherited ProcessResponse, then serializing the result with the serializer also given to the
 * base server.
 */
using Sellerix.Protocol.Http.Events;
using Sellerix.Protocol.Http.RequestAndResponse;
using Sellerix.Protocol.Http.Server;
using Sellerix.Protocol.RequestAndResponse;
using Sellerix.Protocol.Types.Interfaces;
using Sellerix.SignalR.Interfaces;
using Sellerix.Types.Interfaces;

namespace Sellerix.SignalR.Integration.Helpers;

public class ApiEventServer<TChangedDTO> : HttpEventServer<TChangedDTO, 
    CustomHttpEventData>, IApiEventServer<TChangedDTO> where TChangedDTO : IBaseDTO
{
    private readonly IProtocolSerializer _serializer;
    public ApiEventServer(IProtocolSerializer serializer, BaseHttpEvents events) : base(serializer, events)
    {
        _serializer = serializer;
    }

    public byte[] EventToBytes<TEventData>(TEventData eventData, TChangedDTO changePropertiesDto) where TEventData : IBaseResponse
    {
        var result = ProcessResponse(eventData, changePropertiesDto);
        // Uses the result's runtime type, not its declared type, so the serializer works from the
        // concrete type ProcessResponse returned.
        return _serializer.Serialize(result, result.GetType());
    }
}
