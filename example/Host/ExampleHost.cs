using System.Security.Claims;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Options;
using Sellerix.SignalR.Integration;
using Sellerix.Types.Interfaces;

/// <summary>
/// The host's part: a sign-in, the SignalR registrations, the middleware and the migration.
/// </summary>
public static class ExampleHost
{
    /// <summary>
    /// configureServices runs before AddSignalR, where a host registers its own BaseHttpEvents.
    /// </summary>
    public static WebApplication Build(string[] args, Action<IServiceCollection>? configureServices = null)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Services.AddAuthentication(QueryUserHandler.SchemeName)
            .AddScheme<AuthenticationSchemeOptions, QueryUserHandler>(QueryUserHandler.SchemeName, null);
        builder.Services.AddAuthorization();
        configureServices?.Invoke(builder.Services);
        builder.Services.AddSignalR<IBaseDTO>(builder.Configuration);

        var app = builder.Build();
        app.UseRouting();
        app.UseAuthentication();
        app.UseAuthorization();
        app.RunSignalRMigration();
        app.SetupSignalrEndpoints();
        return app;
    }
}

/// <summary>
/// Signs a request in as the user id in the query parameter "user"; a stand-in for a real sign-in.
/// </summary>
public class QueryUserHandler : AuthenticationHandler<AuthenticationSchemeOptions>
{
    public const string SchemeName = "QueryUser";

    public QueryUserHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder) : base(options, logger, encoder)
    {
    }

    protected override Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        var userId = Request.Query["user"].ToString();
        if (userId.Length == 0)
        {
            return Task.FromResult(AuthenticateResult.NoResult());
        }
        var identity = new ClaimsIdentity([new Claim(ClaimTypes.NameIdentifier, userId)], SchemeName);
        return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(new ClaimsPrincipal(identity), SchemeName)));
    }
}
