using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace IxlaRo.Tests.Identity;

public class AuthEndpointsTests(IdentityApp app) : IClassFixture<IdentityApp>
{
    [Fact]
    public async Task Me_ReturnsTheBearerTokensClaimsAndRefusesAnonymousCallersAndOtherClientsTokens()
    {
        var sub = Guid.NewGuid();
        var org = Guid.NewGuid();

        var me = await app.ClientFor(sub, org, "viewer", "platform-admin").GetFromJsonAsync<JsonElement>("/api/v1/auth/me");

        Assert.Equal(sub.ToString(), me.GetProperty("userId").GetString());
        Assert.Equal("ada@example.com", me.GetProperty("email").GetString());
        Assert.Equal("ada", me.GetProperty("username").GetString());
        Assert.Equal(org.ToString(), me.GetProperty("orgId").GetString());
        Assert.Equal(["viewer", "platform-admin"], me.GetProperty("roles").EnumerateArray().Select(r => r.GetString()));
        Assert.Equal(HttpStatusCode.Unauthorized, (await app.Anonymous().GetAsync("/api/v1/auth/me")).StatusCode);
        var otherClient = app.ClientFor(sub, org, "other-app", ["viewer"]);
        Assert.Equal(HttpStatusCode.Unauthorized, (await otherClient.GetAsync("/api/v1/auth/me")).StatusCode);
    }

    [Theory]
    [InlineData("/api/v1/groups", "/api/v1/groups")]
    [InlineData("//evil.example", "/")]
    public async Task Login_ChallengesAtTheRealmAndKeepsOnlyALocalReturnUrl(string returnUrl, string kept)
    {
        var response = await app.Anonymous().GetAsync("/api/v1/auth/login?returnUrl=" + Uri.EscapeDataString(returnUrl));

        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        var location = response.Headers.Location!;
        Assert.StartsWith(IdentityApp.Realm + "/protocol/openid-connect/auth?", location.ToString());
        var query = QueryHelpers.ParseQuery(location.Query);
        Assert.Equal("ixlaro-portal", query["client_id"]);
        Assert.Equal("http://localhost/api/v1/auth/callback", query["redirect_uri"]);
        var oidc = app.Services.GetRequiredService<IOptionsMonitor<OpenIdConnectOptions>>()
            .Get(OpenIdConnectDefaults.AuthenticationScheme);
        Assert.Equal(kept, oidc.StateDataFormat.Unprotect(query["state"])!.RedirectUri);
    }
}
