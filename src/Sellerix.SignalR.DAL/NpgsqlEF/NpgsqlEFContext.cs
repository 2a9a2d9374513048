using Microsoft.EntityFrameworkCore;

namespace Sellerix.SignalR.DAL.Repository.NpgsqlEF.DBHelpers;

/// <summary>
/// The SignalR tables in PostgreSQL; it is also the unit of work of the repositories.
/// </summary>
public class NpgsqlEFContext : DbContext, ISignalRUnitOfWork
{
    public NpgsqlEFContext(DbContextOptions<NpgsqlEFContext> options) : base(options)
    {
    }

    public DbSet<Connection> Connections => Set<Connection>();
    public DbSet<GroupUser> GroupUsers => Set<GroupUser>();
    public DbSet<GroupConnection> GroupConnections => Set<GroupConnection>();
    public DbSet<MissedEvent> MissedEvents => Set<MissedEvent>();
}
