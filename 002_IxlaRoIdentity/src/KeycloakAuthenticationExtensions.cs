/*
 * Sets up authentication and authorization for the portal from the Keycloak configuration section,
 * plus the optional Postgres-backed user and group services. Cookies are always the default
 * scheme. An OpenID Connect scheme for browser sign-in and a JWT bearer scheme for API callers are
 * added only when an Authority is configured. AddIxlaRoIdentity must run on the service collection
 * before the app is built. UseIxlaRoIdentity then adds the middleware and maps the user and group
 * endpoints.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using IxlaRo.Identity.Users;
using IxlaRo.Identity.Groups;
using Npgsql;
using Microsoft.IdentityModel.Tokens;

namespace IxlaRo.Identity;

/// <summary>
/// Extension methods that wire up Keycloak OIDC/OAuth2 authentication in a
/// IxlaRo Portal's <c>Program.cs</c>.
///
/// Typical usage:
/// <code>
/// builder.Services.AddIxlaRoIdentity(builder.Configuration);
/// var app = builder.Build();
/// app.UseIxlaRoIdentity();
/// </code>
/// </summary>
public static class KeycloakAuthenticationExtensions
{
    /// <summary>
    /// Registers Keycloak OIDC + cookie authentication for the IxlaRo Portal.
    ///
    /// <para><b>Required configuration</b> (read from <paramref name="configuration"/>):
    /// <code>{
    ///   "Keycloak": {
    ///     "Authority":          "https://keycloak.example.com/realms/ixlaro",
    ///     "ClientId":           "ixlaro-portal",
    ///     "ClientSecret":       "secret",
    ///     "RequireHttpsMetadata": true
    ///   }
    /// }</code>
    /// </para>
    /// </summary>
    public static IServiceCollection AddIxlaRoIdentity(
        this IServiceCollection services,
        IConfiguration configuration,
        NpgsqlDataSource? db = null)
    {
        // Binds the section for later injection as IOptions. The values are also read directly
        // below, because scheme setup needs them now, at registration time.
        services.Configure<KeycloakOptions>(configuration.GetSection(KeycloakOptions.SectionName));

        // Register data-backed user and group services when a db is provided.
        if (db is not null)
        {
            // Both services are scoped, so each request gets its own instance, and every instance
            // shares the single data source passed in.
            services.AddScoped<IUserService>(_ => new PostgresUserService(db));
            services.AddScoped<IGroupService>(_ => new PostgresGroupService(db));
        }

        var opts = configuration
            .GetSection(KeycloakOptions.SectionName)
            .Get<KeycloakOptions>() ?? new KeycloakOptions();

        // A blank or whitespace Authority switches to cookie-only mode. In that mode no OIDC or
        // bearer schemes are added, and challenges go to the cookie handler, which redirects to
        // /login.
        var hasIdp = !string.IsNullOrWhiteSpace(opts.Authority);

        var authBuilder = services.AddAuthentication(o =>
        {
            o.DefaultScheme          = CookieAuthenticationDefaults.AuthenticationScheme;
            // With an Authority, an unauthenticated browser is sent to Keycloak. Without one, it
            // is sent to LoginPath.
            o.DefaultChallengeScheme = hasIdp
                ? OpenIdConnectDefaults.AuthenticationScheme
                : CookieAuthenticationDefaults.AuthenticationScheme;
        })
        // ── Cookie (session) scheme ────────────────────────────────────────
        .AddCookie(CookieAuthenticationDefaults.AuthenticationScheme, o =>
        {
            o.LoginPath        = "/login";
            o.LogoutPath       = "/api/v1/auth/logout";
            o.Cookie.HttpOnly  = true;
            // The cookie is only issued over HTTPS and cannot be read by page scripts.
            o.Cookie.SecurePolicy = Microsoft.AspNetCore.Http.CookieSecurePolicy.Always;
            // API clients send a bearer token; hand those requests to the JWT bearer scheme.
            if (hasIdp)
                o.ForwardDefaultSelector = ctx => ctx.Request.Headers.Authorization.ToString()
                    .StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? JwtBearerDefaults.AuthenticationScheme : null;
            // Setting these events replaces the handler's default redirects, so the non-API
            // branches below repeat the redirect themselves. StartsWithSegments matches "/api" and
            // "/api/v1/x" but not "/apix".
            o.Events           = new CookieAuthenticationEvents
            {
                OnRedirectToLogin = ctx =>
                {
                    // API paths: return 401 JSON instead of redirecting to HTML
                    if (ctx.Request.Path.StartsWithSegments("/api"))
                    {
                        // Status and content type must be set before WriteAsync, because the first
                        // write sends the headers.
                        ctx.Response.StatusCode  = StatusCodes.Status401Unauthorized;
                        ctx.Response.ContentType = "application/json";
                        return ctx.Response.WriteAsync(
                            """{"error":"unauthorized","message":"Authentication required."}""");
                    }
                    // RedirectUri is the login path with the original URL attached as a return
                    // parameter.
                    ctx.Response.Redirect(ctx.RedirectUri);
                    return Task.CompletedTask;
                },
                OnRedirectToAccessDenied = ctx =>
                {
                    if (ctx.Request.Path.StartsWithSegments("/api"))
                    {
                        ctx.Response.StatusCode  = StatusCodes.Status403Forbidden;
                        ctx.Response.ContentType = "application/json";
                        return ctx.Response.WriteAsync(
                            """{"error":"forbidden","message":"Insufficient permissions."}""");
                    }
                    // Browser requests get the cookie handler's access-denied redirect.
                    ctx.Response.Redirect(ctx.RedirectUri);
                    return Task.CompletedTask;
                }
            };
        })
        ;

        if (hasIdp)
        {
            authBuilder
            // ── OIDC scheme (Keycloak) ──────────────────────────────────────
            .AddOpenIdConnect(OpenIdConnectDefaults.AuthenticationScheme, o =>
            {
                o.Authority               = opts.Authority;
                o.ClientId                = opts.ClientId;
                o.ClientSecret            = opts.ClientSecret;
                // The "code" response type uses the authorization code flow. The client secret is
                // sent when the code is exchanged for tokens.
                o.ResponseType            = "code";
                o.RequireHttpsMetadata    = opts.RequireHttpsMetadata;
                // Keeps the received tokens in the cookie's authentication properties, where the
                // OIDC handler can use the ID token at sign-out.
                o.SaveTokens              = true;
                // Claim names stay as issued, such as "sub" and "email". The ClaimsPrincipal
                // extensions look up these raw names.
                o.MapInboundClaims        = false;
                // The provider must have these callback paths registered as redirect URIs for this
                // client.
                o.CallbackPath            = "/api/v1/auth/callback";
                o.SignedOutCallbackPath   = "/api/v1/auth/signout-callback";
                o.Scope.Add("openid");
                o.Scope.Add("profile");
                o.Scope.Add("email");
                // The role claim name comes from configuration and defaults to "realm_roles", so
                // role-based authorization checks read that claim.
                o.TokenValidationParameters = new TokenValidationParameters
                {
                    NameClaimType = "preferred_username",
                    RoleClaimType = opts.RolesClaim
                };
            })
            // ── JWT Bearer scheme for API clients ───────────────────────────
            .AddJwtBearer(JwtBearerDefaults.AuthenticationScheme, o =>
            {
                // The issuer and signing keys come from the Authority's discovery document.
                o.Authority            = opts.Authority;
                o.RequireHttpsMetadata = opts.RequireHttpsMetadata;
                o.MapInboundClaims     = false;
                // A bearer token is rejected unless its audience includes the configured client
                // ID.
                o.TokenValidationParameters = new TokenValidationParameters
                {
                    ValidAudience    = opts.ClientId,
                    NameClaimType    = "preferred_username",
                    RoleClaimType    = opts.RolesClaim
                };
            });

        } // end if (hasIdp)

        services.AddAuthorization();
        return services;
    }

    /// <summary>
    /// Adds authentication + authorization middleware to the app pipeline.
    /// Must be called before <c>app.MapControllers()</c> or any endpoint mapping.
    /// </summary>
    public static WebApplication UseIxlaRoIdentity(this WebApplication app)
    {
        // Authentication runs before authorization so the user is populated when policies are
        // checked. The endpoint groups below depend on both.
        app.UseAuthentication();
        app.UseAuthorization();
        app.MapUserEndpoints();
        app.MapGroupEndpoints();
        return app;
    }
}
