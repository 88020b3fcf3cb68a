using System.Net.Http.Headers;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Protocols.OpenIdConnect;
using Microsoft.IdentityModel.Tokens;

namespace IxlaRo.Tests.Identity;

/// <summary>
/// The portal as its Program builds it, on the PostgreSQL that test.sh starts. The realm's
/// metadata and a signing key made here are handed to the OIDC and JWT bearer handlers, so each
/// client calls with a bearer token signed by that key.
/// </summary>
public sealed class IdentityApp : WebApplicationFactory<IxlaRo.Identity.Program>
{
    public const string Realm = "http://127.0.0.1:8180/realms/ixlaro";
    private static readonly RsaSecurityKey Key = new(RSA.Create(2048));

    protected override void ConfigureWebHost(Microsoft.AspNetCore.Hosting.IWebHostBuilder builder) =>
        builder.ConfigureTestServices(s =>
        {
            var realm = new OpenIdConnectConfiguration
            {
                Issuer = Realm,
                AuthorizationEndpoint = Realm + "/protocol/openid-connect/auth",
            };
            realm.SigningKeys.Add(Key);
            s.Configure<JwtBearerOptions>(JwtBearerDefaults.AuthenticationScheme, o => o.Configuration = realm);
            s.Configure<OpenIdConnectOptions>(OpenIdConnectDefaults.AuthenticationScheme, o => o.Configuration = realm);
        });

    public HttpClient Anonymous() => CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

    public HttpClient ClientFor(Guid sub, Guid? org, params string[] roles) => ClientFor(sub, org, "ixlaro-portal", roles);

    public HttpClient ClientFor(Guid sub, Guid? org, string audience, string[] roles)
    {
        var claims = new Dictionary<string, object>
        {
            ["sub"] = sub.ToString(),
            ["email"] = "ada@example.com",
            ["preferred_username"] = "ada",
            ["realm_roles"] = roles,
        };
        if (org is not null) claims["org_id"] = org.ToString()!;
        var token = new JsonWebTokenHandler().CreateToken(new SecurityTokenDescriptor
        {
            Issuer = Realm,
            Audience = audience,
            Claims = claims,
            SigningCredentials = new SigningCredentials(Key, SecurityAlgorithms.RsaSha256),
        });
        var client = Anonymous();
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        return client;
    }
}
