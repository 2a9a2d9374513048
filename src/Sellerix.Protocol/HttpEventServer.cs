/*
 * Wraps a response in an envelope and serializes it. The generic base names the envelope after the
 * response's runtime type and stores the response and the changed-properties object in it. The
 * class over CustomHttpEventData implements IHttpEventServer by serializing that envelope; for the
 * tracking variant, it also asks the event catalogue about the response's runtime type.
 */
using Sellerix.Protocol.Http.Events;
using Sellerix.Protocol.Http.RequestAndResponse;
using Sellerix.Protocol.RequestAndResponse;
using Sellerix.Protocol.Types.Interfaces;
using Sellerix.Types.Interfaces;

namespace Sellerix.Protocol.Http.Server;

/// <summary>
/// Wraps responses in the envelope TEventData.
/// </summary>
public class HttpEventServer<TChangedDTO, TEventData> where TChangedDTO : IBaseDTO where TEventData : CustomHttpEventData, new()
{
    private readonly IProtocolSerializer _serializer;
    private readonly BaseHttpEvents _events;

    public HttpEventServer(IProtocolSerializer serializer, BaseHttpEvents events)
    {
        _serializer = serializer;
        _events = events;
    }

    public TEventData ProcessResponse<TResponse>(TResponse response, TChangedDTO? changePropertiesDto) where TResponse : IBaseResponse
    {
        // GetType, not typeof(TResponse), so a response passed through an interface-typed variable
        // is still named after its concrete class.
        return new TEventData { EventName = response.GetType().Name, Data = response, ChangedProperties = changePropertiesDto };
    }

    protected byte[] Serialize(TEventData eventData)
    {
        // Serializing as the runtime type keeps the extra properties of a CustomHttpEventData
        // subclass in the output.
        return _serializer.Serialize(eventData, eventData.GetType());
    }

    protected bool IsTracked(IBaseResponse response)
    {
        // This is an exact type match: a subclass of a tracked response type is not tracked.
        return _events.IsTracked(response.GetType());
    }
}

/// <summary>
/// The event server over CustomHttpEventData that the event senders use.
/// </summary>
public class HttpEventServer<TChangedDTO> : HttpEventServer<TChangedDTO, CustomHttpEventData>, IHttpEventServer<TChangedDTO> where TChangedDTO : IBaseDTO
{
    public HttpEventServer(IProtocolSerializer serializer, BaseHttpEvents events) : base(serializer, events)
    {
    }

    byte[] IHttpEventServer<TChangedDTO>.ProcessResponse<TEventData>(TEventData response, TChangedDTO? changePropertiesDto)
    {
        return Serialize(ProcessResponse(response, changePropertiesDto));
    }

    (byte[] Data, bool TrackMissedEvents) IHttpEventServer<TChangedDTO>.ProcessResponseWithTrackMissingEvent<TEventData>(TEventData response, TChangedDTO? changePropertiesDto)
    {
        return (Serialize(ProcessResponse(response, changePropertiesDto)), IsTracked(response));
    }
}
