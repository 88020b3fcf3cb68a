using System.Security.Claims;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace IxlaRo.Tests.Identity;

/// <summary>
/// The portal as its Program builds it, on the PostgreSQL that test.sh starts; a test-only scheme
/// takes each request's principal from the X-Test-Sub and X-Test-Org headers.
/// </summary>
public sealed class IdentityApp : WebApplicationFactory<IxlaRo.Identity.Program>
{
    protected override void ConfigureWebHost(Microsoft.AspNetCore.Hosting.IWebHostBuilder builder) =>
        builder.ConfigureTestServices(s =>
        {
            s.AddAuthentication().AddScheme<AuthenticationSchemeOptions, HeaderAuthHandler>("Test", null);
            s.PostConfigure<AuthenticationOptions>(o => o.DefaultScheme = "Test");
        });

    public HttpClient ClientFor(Guid? sub, Guid? org)
    {
        var client = CreateClient();
        if (sub is not null) client.DefaultRequestHeaders.Add("X-Test-Sub", sub.ToString());
        if (org is not null) client.DefaultRequestHeaders.Add("X-Test-Org", org.ToString());
        return client;
    }

    private sealed class HeaderAuthHandler(
        IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder)
        : AuthenticationHandler<AuthenticationSchemeOptions>(options, logger, encoder)
    {
        protected override Task<AuthenticateResult> HandleAuthenticateAsync()
        {
            if (!Request.Headers.TryGetValue("X-Test-Sub", out var sub))
                return Task.FromResult(AuthenticateResult.NoResult());
            var claims = new List<Claim> { new("sub", sub.ToString()) };
            if (Request.Headers.TryGetValue("X-Test-Org", out var org)) claims.Add(new("org_id", org.ToString()));
            var principal = new ClaimsPrincipal(new ClaimsIdentity(claims, "Test"));
            return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(principal, "Test")));
        }
    }
}
