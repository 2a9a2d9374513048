/*
 * Migration that creates the four SignalR tables in PostgreSQL. Connections is keyed by the
 * SignalR connection id itself, while the group and missed event tables use bigint identity keys.
 * No foreign keys or indexes are declared, so rows are linked only by matching text columns.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using Sellerix.SignalR.DAL.Repository.NpgsqlEF.DBHelpers;

namespace Sellerix.SignalR.DAL.Repository.NpgsqlEF.Migrations;

/// <summary>
/// Creates the connection, group and missed event tables.
/// </summary>
[DbContext(typeof(NpgsqlEFContext))]
[Migration("20261213195656_InitialCreate")]
public class InitialCreate : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // With ConnectionId as the primary key, recording the same connection twice fails when
        // saved.
        migrationBuilder.CreateTable(
            name: "Connections",
            columns: table => new
            {
                ConnectionId = table.Column<string>(type: "text", nullable: false),
                HubId = table.Column<string>(type: "text", nullable: false),
                UserId = table.Column<string>(type: "text", nullable: false)
            },
            constraints: table => table.PrimaryKey("PK_Connections", x => x.ConnectionId));

        // Rows are found by their connection and group text, not by key. Identity by default lets
        // PostgreSQL fill Id when an insert leaves it out, as EF does for a zero long Id.
        migrationBuilder.CreateTable(
            name: "GroupConnections",
            columns: table => new
            {
                Id = table.Column<long>(type: "bigint", nullable: false)
                    .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                HubId = table.Column<string>(type: "text", nullable: false),
                GroupId = table.Column<string>(type: "text", nullable: false),
                ConnectionId = table.Column<string>(type: "text", nullable: false)
            },
            constraints: table => table.PrimaryKey("PK_GroupConnections", x => x.Id));

        // No unique constraint covers hub, group and user; JoinGroupAsync checks for an existing
        // row before adding one.
        migrationBuilder.CreateTable(
            name: "GroupUsers",
            columns: table => new
            {
                Id = table.Column<long>(type: "bigint", nullable: false)
                    .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                HubId = table.Column<string>(type: "text", nullable: false),
                GroupId = table.Column<string>(type: "text", nullable: false),
                UserId = table.Column<string>(type: "text", nullable: false)
            },
            constraints: table => table.PrimaryKey("PK_GroupUsers", x => x.Id));

        // Data holds the payload bytes as ToBytes gave them; there is no hub column, so a stored
        // event is tied to the user only.
        migrationBuilder.CreateTable(
            name: "MissedEvents",
            columns: table => new
            {
                Id = table.Column<long>(type: "bigint", nullable: false)
                    .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                UserId = table.Column<string>(type: "text", nullable: false),
                Data = table.Column<byte[]>(type: "bytea", nullable: false),
                CreatedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: false)
            },
            constraints: table => table.PrimaryKey("PK_MissedEvents", x => x.Id));
    }
}
