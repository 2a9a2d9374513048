/*
 * Describes the model as the migrations last left it; the migrations tooling compares it with the
 * current model to work out the next migration. Each entity must agree with InitialCreate on its
 * table, key and required columns.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Sellerix.SignalR.DAL.Repository.NpgsqlEF.DBHelpers;

namespace Sellerix.SignalR.DAL.Repository.NpgsqlEF.Migrations;

/// <summary>
/// The model as of the last migration, trimmed to what the migrations differ compares.
/// </summary>
[DbContext(typeof(NpgsqlEFContext))]
public class NpgsqlEFContextModelSnapshot : ModelSnapshot
{
    protected override void BuildModel(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity("Sellerix.SignalR.DAL.Repository.Connection", b =>
        {
            b.Property<string>("ConnectionId");
            b.Property<string>("HubId").IsRequired();
            b.Property<string>("UserId").IsRequired();
            // There is no identity here, because connection ids come from SignalR, not the
            // database.
            b.HasKey("ConnectionId");
            b.ToTable("Connections");
        });

        modelBuilder.Entity("Sellerix.SignalR.DAL.Repository.GroupConnection", b =>
        {
            // Matches the identity annotation on the migration's Id columns.
            b.Property<long>("Id").UseIdentityByDefaultColumn();
            b.Property<string>("ConnectionId").IsRequired();
            b.Property<string>("GroupId").IsRequired();
            b.Property<string>("HubId").IsRequired();
            b.HasKey("Id");
            b.ToTable("GroupConnections");
        });

        modelBuilder.Entity("Sellerix.SignalR.DAL.Repository.GroupUser", b =>
        {
            b.Property<long>("Id").UseIdentityByDefaultColumn();
            b.Property<string>("GroupId").IsRequired();
            b.Property<string>("HubId").IsRequired();
            b.Property<string>("UserId").IsRequired();
            b.HasKey("Id");
            b.ToTable("GroupUsers");
        });

        modelBuilder.Entity("Sellerix.SignalR.DAL.Repository.MissedEvent", b =>
        {
            b.Property<long>("Id").UseIdentityByDefaultColumn();
            // DateTime is a value type, so the column is not nullable even without IsRequired.
            b.Property<DateTime>("CreatedAt");
            // byte[] is a reference type, so required must be stated to match nullable: false in
            // the migration.
            b.Property<byte[]>("Data").IsRequired();
            b.Property<string>("UserId").IsRequired();
            b.HasKey("Id");
            b.ToTable("MissedEvents");
        });
    }
}
