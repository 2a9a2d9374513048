using Sellerix.Protocol.RequestAndResponse;
using Sellerix.Types.Interfaces;

namespace Sellerix.Protocol.Http.Server;

public interface IHttpEventServer<TChangedDTO> where TChangedDTO : IBaseDTO
{
    byte[] ProcessResponse<TEventData>(TEventData response, TChangedDTO? changePropertiesDto) where TEventData : IBaseResponse;

    /// <summary>
    /// Also says whether the catalogue keeps an undelivered send of this response type.
    /// </summary>
    (byte[] Data, bool TrackMissedEvents) ProcessResponseWithTrackMissingEvent<TEventData>(TEventData response, TChangedDTO? changePropertiesDto) where TEventData : IBaseResponse;
}
