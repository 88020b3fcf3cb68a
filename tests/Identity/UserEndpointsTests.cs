/*
 * Drives the user API over HTTP through clients made by the shared IdentityApp fixture, each bound
 * to a user id and an org id. One test walks a user through create, list, patch, get and delete,
 * and shows that deleting only deactivates the record. The other shows that a caller sees nothing
 * from another org, and is refused outright when it has no org.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;

namespace IxlaRo.Tests.Identity;

public class UserEndpointsTests(IdentityApp app) : IClassFixture<IdentityApp>
{
    [Fact]
    public async Task Users_CreateListGetUpdateDelete()
    {
        var org = Guid.NewGuid();
        var client = app.ClientFor(Guid.NewGuid(), org);

        // The body carries a random orgId that differs from the caller's org, yet the list check
        // below expects the caller's org, so the server takes the org from the caller and not from
        // the body.
        var created = await client.PostAsJsonAsync("/api/v1/users",
            new { orgId = Guid.NewGuid(), externalId = "kc-1", email = "ada@example.com", displayName = "Ada" });
        Assert.Equal(HttpStatusCode.Created, created.StatusCode);
        var id = (await created.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("userId").GetGuid();

        var list = await client.GetFromJsonAsync<JsonElement>("/api/v1/users");
        // A fresh org for each test keeps this list down to the one user, even though both tests
        // share the fixture.
        var listed = Assert.Single(list.EnumerateArray());
        Assert.Equal(id, listed.GetProperty("userId").GetGuid());
        Assert.Equal(org, listed.GetProperty("orgId").GetGuid());

        var patch = await client.PatchAsJsonAsync($"/api/v1/users/{id}", new { displayName = "Ada L." });
        Assert.Equal(HttpStatusCode.NoContent, patch.StatusCode);
        var user = await client.GetFromJsonAsync<JsonElement>($"/api/v1/users/{id}");
        Assert.Equal("Ada L.", user.GetProperty("displayName").GetString());
        Assert.True(user.GetProperty("isActive").GetBoolean());
        Assert.Equal(0, user.GetProperty("roles").GetArrayLength());

        // Delete answers 204, yet the user can still be fetched afterwards, now inactive and
        // keeping its patched name.
        Assert.Equal(HttpStatusCode.NoContent, (await client.DeleteAsync($"/api/v1/users/{id}")).StatusCode);
        user = await client.GetFromJsonAsync<JsonElement>($"/api/v1/users/{id}");
        Assert.False(user.GetProperty("isActive").GetBoolean());
        Assert.Equal("Ada L.", user.GetProperty("displayName").GetString());
    }

    [Fact]
    public async Task Users_AreScopedToTheCallersOrgAndNeedOne()
    {
        var client = app.ClientFor(Guid.NewGuid(), Guid.NewGuid());
        var created = await client.PostAsJsonAsync("/api/v1/users",
            new { externalId = "kc-2", email = "bo@example.com", displayName = "Bo" });
        var id = (await created.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("userId").GetGuid();

        var other = app.ClientFor(Guid.NewGuid(), Guid.NewGuid());
        Assert.Equal(0, (await other.GetFromJsonAsync<JsonElement>("/api/v1/users")).GetArrayLength());
        Assert.Equal(HttpStatusCode.NotFound, (await other.GetAsync($"/api/v1/users/{id}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await other.DeleteAsync($"/api/v1/users/{id}")).StatusCode);

        var noOrg = app.ClientFor(Guid.NewGuid(), null);
        Assert.Equal(HttpStatusCode.Unauthorized, (await noOrg.GetAsync("/api/v1/users")).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await noOrg.GetAsync("/api/v1/groups")).StatusCode);
    }
}
