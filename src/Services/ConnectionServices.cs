/*
 * Queries the connection store for the hub served by the byte[] hub manager, using its HubId to
 * scope every lookup.
 */
using Sellerix.SignalR.BaseHub.Hubs.Interfaces;
using Sellerix.SignalR.DAL.Repository;
using Sellerix.SignalR.Integration.Interfaces;
using Sellerix.SignalR.Interfaces;

namespace Sellerix.SignalR.Integration.Services;

public class ConnectionServices : IConnectionServices
{
    private readonly IBaseHubManager<long, string, byte[]> _userHubManager;
    private readonly IConnectionRepository _connectionRepository;

    public ConnectionServices(IBaseHubManager<long, string, byte[]> userHubManager, IConnectionRepository connectionRepository)
    {
        _userHubManager = userHubManager;
        _connectionRepository = connectionRepository;
    }

    public async Task<List<long>> GetConnectedUserIdsAsync(CancellationToken cancellationToken)
    {
        var all = await _connectionRepository.ByHubGetAllConnectionAsync(_userHubManager.HubId, cancellationToken);

        // There is one entry per returned record, so a user with several records appears several
        // times. long.Parse throws FormatException if any stored UserId is not numeric.
        return all.Select(x => long.Parse(x.UserId)).ToList();
    }

    public async Task<bool> AnyConnections(string userId, CancellationToken cancellationToken)
    {
        // The user id is passed as a string, the same form in which the connection store keeps it.
        return await _connectionRepository.AnyAsync(_userHubManager.HubId, userId, cancellationToken: cancellationToken);
    }
}
