/*
 * Wires the SignalR data layer into dependency injection, on PostgreSQL through Entity Framework
 * Core.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Sellerix.SignalR.DAL.Repository.NpgsqlEF.DBHelpers;

namespace Sellerix.SignalR.DAL.Repository.NpgsqlEF.Extensions;

public static class SignalRDalExtensions
{
    /// <summary>
    /// Registers the context on the connection string "SignalR", the repositories and the unit of
    /// work, all scoped.
    /// </summary>
    public static IServiceCollection AddSignalRDal(this IServiceCollection services, IConfiguration configuration)
    {
        // GetConnectionString reads ConnectionStrings:SignalR from configuration.
        services.AddDbContext<NpgsqlEFContext>(options => options.UseNpgsql(configuration.GetConnectionString("SignalR")));
        // The unit of work is the scoped context itself, not a second instance, so within one
        // scope it shares its tracked changes with every other resolver of NpgsqlEFContext.
        services.AddScoped<ISignalRUnitOfWork>(sp => sp.GetRequiredService<NpgsqlEFContext>());
        services.AddScoped<IConnectionRepository, ConnectionRepository>();
        services.AddScoped<IGroupUserRepository, GroupUserRepository>();
        services.AddScoped<IGroupConnectionRepository, GroupConnectionRepository>();
        services.AddScoped<IMissedEventRepository, MissedEventRepository>();
        return services;
    }
}
