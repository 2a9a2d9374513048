/*
 * Specialises HttpEventServer for IBaseDTO and CustomHttpEventData, passing the serializer and
 * event set to the base and keeping its own reference to the serializer.
 */
using Sellerix.Protocol.Http.Events;
using Sellerix.Protocol.Http.RequestAndResponse;
using Sellerix.Protocol.Http.Server;
using Sellerix.Protocol.Types.Interfaces;
using Sellerix.Types.Interfaces;

namespace Sellerix.SignalR.Integration.Helpers
{
    public class ApiEventServer : HttpEventServer<IBaseDTO, CustomHttpEventData>
    {
        private readonly IProtocolSerializer _serializer;
        public ApiEventServer(IProtocolSerializer serializer, BaseHttpEvents events) : base(serializer, events)
        {
            _serializer = serializer;
        }
    }
}
