/*
 * Builds the awaited event sender from a hub manager over long user ids, string group ids and byte
 * payloads, and from the event server that makes those bytes from responses.
 */
using Sellerix.Protocol.Http.Server;
using Sellerix.SignalR.BaseHub.Hubs.Interfaces;
using Sellerix.Types.Interfaces;

namespace Sellerix.SignalR.Integration.EventSenders;

public partial class EventSenderAsync<TChangedDTO> where TChangedDTO : IBaseDTO
{
    public EventSenderAsync(IBaseHubManager<long, string, byte[]> userHubManager, IHttpEventServer<TChangedDTO> apiEventServer) : base(userHubManager)
    {
        _userHubManager = userHubManager;
        _apiEventServer = apiEventServer;
    }
}
