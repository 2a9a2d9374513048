/*
 * Extension methods that wire the SignalR layer into a host: service registration, endpoint
 * mapping and database migration. The generic AddSignalR registers the typed senders and event
 * servers for one DTO type and then calls the non-generic overload. That overload registers the
 * hub manager, connection services, data access and SignalR itself, adding the missed-events
 * filter and a Redis backplane when configured.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Sellerix.BackgroundTask;
using Sellerix.Protocol.Http.Events;
using Sellerix.Protocol.Http.Server;
using Sellerix.Protocol.Types;
using Sellerix.Protocol.Types.Interfaces;
using Sellerix.SignalR.BaseHub.Hubs.Interfaces;
using Sellerix.SignalR.DAL.Repository.NpgsqlEF.DBHelpers;
using Sellerix.SignalR.DAL.Repository.NpgsqlEF.Extensions;
using Sellerix.SignalR.Integration.Configuration;
using Sellerix.SignalR.Integration.EventSenders;
using Sellerix.SignalR.Integration.Helpers;
using Sellerix.SignalR.Integration.HubFilter;
using Sellerix.SignalR.Integration.Hubs;
using Sellerix.SignalR.Integration.Hubs.Managers;
using Sellerix.SignalR.Integration.Interfaces;
using Sellerix.SignalR.Integration.Services;
using Sellerix.SignalR.Interfaces;
using Sellerix.Types.Interfaces;

namespace Sellerix.SignalR.Integration;

public static class SignalrStartup
{
    public static ISignalRServerBuilder AddSignalR<TChangedDTO>(this IServiceCollection services, IConfiguration configuration,
        Action<HubOptions> hubOptions = null) where TChangedDTO : IBaseDTO
    {
        // Plain Add registrations are repeated on every call, while the TryAdd lines keep whatever
        // the host registered first.
        services.AddSingleton<IHttpEventServer<TChangedDTO>, HttpEventServer<TChangedDTO>>();
        services.TryAddSingleton<IProtocolSerializer, JsonProtocolSerializer>();
        // A single BaseHttpEvents instance is created here and shared for the application's
        // lifetime.
        services.TryAddSingleton(new BaseHttpEvents());
        // The singleton sender is safe to share because it gets a hub manager per work item.
        // EventSenderAsync must be scoped because its base constructor takes the scoped hub
        // manager.
        services.AddSingleton<IEventSender<TChangedDTO>, EventSender<TChangedDTO>>();
        services.AddScoped<IEventSenderAsync<TChangedDTO>, EventSenderAsync<TChangedDTO>>();
        services.AddSingleton<IApiEventServer<TChangedDTO>, ApiEventServer<TChangedDTO>>();
        return AddSignalR(services, configuration, hubOptions);
    }
    
    public static ISignalRServerBuilder AddSignalR(this IServiceCollection services, IConfiguration configuration,
        Action<HubOptions> hubOptions = null)
    {
        services.AddBackgroundTask();

        // The section must exist. If it is absent, Get returns null, and reading Server or
        // MissedEventsDisabled below throws NullReferenceException.
        var signalRConfiguration = configuration.GetSection(SignalrConfiguration.SectionKey).Get<SignalrConfiguration>()!;
        
        // This makes Context.UserIdentifier the NameIdentifier claim, which MissedEventsHubFilter
        // parses as a long.
        services.AddSingleton<IUserIdProvider, UserIdProvider>();

        services.AddScoped<IBaseHubManager<long, string, byte[]>, UserHubManager>();
        services.AddScoped<IHubConnectionService, BaseHub.Hubs.HubConnectionService>();
        services.AddScoped<IGenericEventSenderAsync<byte[]>, EventSenderAsync>();
        services.AddScoped<IConnectionServices, ConnectionServices>();
        services.AddSignalRDal(configuration);


        // A caller-supplied hubOptions replaces this whole default block, including the
        // missed-events filter and the reconnect buffer size.
        var signalRService = services.AddSignalR(hubOptions ?? (configure =>
        {
            configure.EnableDetailedErrors = true;
            // This is the buffer size, in bytes, for stateful reconnect. It only matters together
            // with AllowStatefulReconnects on the mapped endpoint.
            configure.StatefulReconnectBufferSize = 100_000;
            if (!signalRConfiguration.MissedEventsDisabled)
            {
                configure.AddFilter<MissedEventsHubFilter>();
            }
        }));

        // Without a Server value, no Redis backplane is added, and messages reach only clients
        // connected to this instance.
        if (!string.IsNullOrEmpty(signalRConfiguration.Server))
        {
            signalRService.AddStackExchangeRedis(options =>
            {
                // EventKey becomes the Redis channel prefix, which keeps this app's messages apart
                // from others on the same server.
                options.Configuration.ChannelPrefix = signalRConfiguration.EventKey;
                options.Configuration.EndPoints.Add(signalRConfiguration.Server, signalRConfiguration.Port);
                options.Configuration.Password = signalRConfiguration.Password;
            });
        }
        return signalRService;
    }
    
    /// <summary>
    /// Kept for old callers; env and loggerFactory are ignored.
    /// </summary>
    [Obsolete]
    public static void SetupSignalrEndpoints(this IApplicationBuilder app, IWebHostEnvironment env,
        ILoggerFactory loggerFactory, Action<HttpConnectionDispatcherOptions> configureOptions = null)
    {
        SetupSignalrEndpoints<UserHub>(app, env, loggerFactory, configureOptions);
    }
    
    [Obsolete]
    public static void SetupSignalrEndpoints<THub>(this IApplicationBuilder app, IWebHostEnvironment env,
        ILoggerFactory loggerFactory, Action<HttpConnectionDispatcherOptions> configureOptions = null) where THub : Hub
    {
        SetupSignalrEndpoints<THub>(app, configureOptions);
    }
    
    public static void SetupSignalrEndpoints(this IApplicationBuilder app, Action<HttpConnectionDispatcherOptions> configureOptions = null)
    {
        SetupSignalrEndpoints<UserHub>(app, configureOptions);
    }
    
    public static void SetupSignalrEndpoints<THub>(this IApplicationBuilder app, Action<HttpConnectionDispatcherOptions> configureOptions = null) where THub : Hub
    {
        // UseEndpoints needs UseRouting earlier in the pipeline.
        app.UseEndpoints(endpoints =>
        {
            endpoints.MapHub<THub>("/signalr", configureOptions ?? (configure =>
            {
                // By default, stateful reconnect is allowed. A custom configureOptions replaces
                // this, so it must enable the option itself if wanted.
                configure.AllowStatefulReconnects = true;
            }));
        });
    }

    public static void RunSignalRMigration(this IApplicationBuilder app)
    {
        // The EF context is resolved inside a scope because it is a scoped service. Migrate
        // applies any pending migrations synchronously before startup continues.
        using (var scope = app.ApplicationServices.CreateScope())
        {
            var context = scope.ServiceProvider.GetRequiredService<NpgsqlEFContext>();
            context.Database.Migrate();
        }
    }
}
