/*
 * Maps three GET routes for signing in, signing out and reading the current user. Login passes the
 * request to the OpenID Connect handler with a checked return path. Logout clears the cookie
 * session and also signs out at the identity provider when an OpenID Connect scheme is registered.
 * The user route reads claims through the ClaimsPrincipal extensions and returns them as JSON.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;

namespace IxlaRo.Identity;

/// <summary>
/// Extension methods that map auth-related endpoints.
/// Register with: <c>app.MapAuthEndpoints()</c>
///
/// Routes:
///   GET /api/v1/auth/login        — begin OIDC challenge
///   GET /api/v1/auth/logout       — clear cookie + OIDC sign-out
///   GET /api/v1/auth/me           — return current user info
/// </summary>
public static class AuthEndpoints
{
    public static IEndpointRouteBuilder MapAuthEndpoints(this IEndpointRouteBuilder app)
    {
        // ── Login — issue OIDC challenge redirect ─────────────────────────────
        app.MapGet("/api/v1/auth/login", (HttpContext ctx) =>
        {
            // Only the first returnUrl value is used. A missing, empty or non-local value falls
            // back to the site root.
            var returnUrl = ctx.Request.Query["returnUrl"].FirstOrDefault();
            if (!IsLocalUrl(returnUrl))
                returnUrl = "/";
            var props     = new AuthenticationProperties { RedirectUri = returnUrl };
            // The challenge makes the OIDC handler redirect to the identity provider, and after
            // its callback the browser is sent to RedirectUri.
            return Results.Challenge(props, [OpenIdConnectDefaults.AuthenticationScheme]);
        });

        // ── Logout ─────────────────────────────────────────────────────────────
        app.MapGet("/api/v1/auth/logout", async (HttpContext ctx) =>
        {
            await ctx.SignOutAsync(CookieAuthenticationDefaults.AuthenticationScheme);

            // Optionally initiate RP-initiated logout at the IDP
            var schemeProvider = ctx.RequestServices.GetRequiredService<IAuthenticationSchemeProvider>();
            var oidcScheme     = await schemeProvider.GetSchemeAsync(OpenIdConnectDefaults.AuthenticationScheme);
            if (oidcScheme is not null)
            {
                // The OIDC sign-out redirects the browser to the provider's end-session endpoint,
                // which later returns it to /login. Without an Authority no such scheme is
                // registered, so the plain redirect below is used instead.
                await ctx.SignOutAsync(
                    OpenIdConnectDefaults.AuthenticationScheme,
                    new AuthenticationProperties { RedirectUri = "/login" });
            }
            else
            {
                ctx.Response.Redirect("/login");
            }
        });

        // ── Current user info ──────────────────────────────────────────────────
        app.MapGet("/api/v1/auth/me", (HttpContext ctx) =>
        {
            // Each claim read below is null when that claim is absent, and orgId is sent as a
            // string or null.
            if (!ctx.User.IsAuthenticated())
                return Results.Unauthorized();

            var userId   = ctx.User.GetUserId();
            var email    = ctx.User.GetEmail();
            var username = ctx.User.GetUsername();
            var orgId    = ctx.User.GetOrgId();
            var roles    = ctx.User.GetRealmRoles();

            return Results.Ok(new
            {
                userId,
                email,
                username,
                orgId  = orgId?.ToString(),
                roles
            });
        });

        return app;
    }

    private static bool IsLocalUrl(string? url) =>
        !string.IsNullOrEmpty(url) &&
        url[0] == '/' &&
        (url.Length == 1 || (url[1] != '/' && url[1] != '\\')) &&
        !url.Any(char.IsControl);
}
