/*
 * Declares queries about live connections: which user IDs are connected, and whether one user,
 * given by string ID, has any connection.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Sellerix.SignalR.Integration.Interfaces;

public interface IConnectionServices
{
    public Task<List<long>> GetConnectedUserIdsAsync(CancellationToken cancellationToken);
    
    public Task<bool> AnyConnections(string userId, CancellationToken cancellationToken);
}
