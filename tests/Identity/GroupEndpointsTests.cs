using System.Net;
using System.Net.Http.Json;
using System.Text.Json;

namespace IxlaRo.Tests.Identity;

public class GroupEndpointsTests(IdentityApp app) : IClassFixture<IdentityApp>
{
    private static readonly Guid BuiltInRole = Guid.Parse("00000000-0000-0000-0000-0000000000a1");

    /// <summary>A client whose caller is a user of a new org, as group creation needs.</summary>
    private async Task<(HttpClient Client, Guid UserId)> NewOrgCallerAsync()
    {
        var org = Guid.NewGuid();
        var created = await app.ClientFor(Guid.NewGuid(), org).PostAsJsonAsync("/api/v1/users",
            new { externalId = "kc", email = "admin@example.com", displayName = "Admin" });
        var userId = (await created.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("userId").GetGuid();
        return (app.ClientFor(userId, org), userId);
    }

    private static async Task<Guid> CreateGroupAsync(HttpClient client, string name)
    {
        var response = await client.PostAsJsonAsync("/api/v1/groups", new { name, description = "d" });
        Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        return (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("id").GetGuid();
    }

    [Fact]
    public async Task Groups_FullLifecycle()
    {
        var (client, userId) = await NewOrgCallerAsync();
        var id = await CreateGroupAsync(client, "ops");

        Assert.Equal(HttpStatusCode.Created,
            (await client.PostAsJsonAsync($"/api/v1/groups/{id}/members", new { userId })).StatusCode);
        var mapping = await client.PostAsJsonAsync($"/api/v1/groups/{id}/role-mappings", new { roleId = BuiltInRole, scope = "org" });
        Assert.Equal(HttpStatusCode.Created, mapping.StatusCode);
        var mappingId = (await mapping.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("mappingId").GetGuid();

        var listed = Assert.Single((await client.GetFromJsonAsync<JsonElement>("/api/v1/groups")).EnumerateArray());
        Assert.Equal(1, listed.GetProperty("memberCount").GetInt32());

        Assert.Equal(HttpStatusCode.NoContent,
            (await client.PatchAsJsonAsync($"/api/v1/groups/{id}", new { name = "operations" })).StatusCode);
        var detail = await client.GetFromJsonAsync<JsonElement>($"/api/v1/groups/{id}");
        Assert.Equal("operations", detail.GetProperty("name").GetString());
        Assert.Equal("d", detail.GetProperty("description").GetString());
        Assert.Equal(userId, Assert.Single(detail.GetProperty("members").EnumerateArray()).GetProperty("userId").GetGuid());
        var role = Assert.Single(detail.GetProperty("roleMappings").EnumerateArray());
        Assert.Equal("platform-admin", role.GetProperty("roleName").GetString());

        var blocked = await client.DeleteAsync($"/api/v1/groups/{id}");
        Assert.Equal(HttpStatusCode.Conflict, blocked.StatusCode);
        Assert.Equal("CG-GRP-ERR-001", (await blocked.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("code").GetString());

        Assert.Equal(HttpStatusCode.NoContent, (await client.DeleteAsync($"/api/v1/groups/{id}/members/{userId}")).StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, (await client.DeleteAsync($"/api/v1/groups/{id}/role-mappings/{mappingId}")).StatusCode);
        detail = await client.GetFromJsonAsync<JsonElement>($"/api/v1/groups/{id}");
        Assert.Equal(0, detail.GetProperty("memberCount").GetInt32());
        Assert.Equal(0, detail.GetProperty("roleMappings").GetArrayLength());

        Assert.Equal(HttpStatusCode.NoContent, (await client.DeleteAsync($"/api/v1/groups/{id}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/api/v1/groups/{id}")).StatusCode);
    }

    [Fact]
    public async Task Create_RejectsBlankNameUnknownSourceAndDuplicateName()
    {
        var (client, _) = await NewOrgCallerAsync();
        await CreateGroupAsync(client, "dup");

        Assert.Equal(HttpStatusCode.BadRequest,
            (await client.PostAsJsonAsync("/api/v1/groups", new { name = " ", description = "d" })).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest,
            (await client.PostAsJsonAsync("/api/v1/groups", new { name = "x", description = "d", source = "ldap" })).StatusCode);
        Assert.Equal(HttpStatusCode.Conflict,
            (await client.PostAsJsonAsync("/api/v1/groups", new { name = "dup", description = "d" })).StatusCode);
    }

    [Fact]
    public async Task Members_AndRoleMappings_AnswerNotFoundForUnknownUsersAndRoles()
    {
        var (client, _) = await NewOrgCallerAsync();
        var (otherOrg, otherUser) = await NewOrgCallerAsync();
        var id = await CreateGroupAsync(client, "g");

        var member = await client.PostAsJsonAsync($"/api/v1/groups/{id}/members", new { userId = otherUser });
        Assert.Equal(HttpStatusCode.NotFound, member.StatusCode);
        Assert.Equal("user-not-found", (await member.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("error").GetString());

        var mapping = await client.PostAsJsonAsync($"/api/v1/groups/{id}/role-mappings", new { roleId = Guid.NewGuid(), scope = "org" });
        Assert.Equal(HttpStatusCode.NotFound, mapping.StatusCode);
        Assert.Equal("role-not-found", (await mapping.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("error").GetString());

        Assert.Equal(0, (await otherOrg.GetFromJsonAsync<JsonElement>("/api/v1/groups")).GetArrayLength());
        Assert.Equal(HttpStatusCode.NotFound, (await otherOrg.GetAsync($"/api/v1/groups/{id}")).StatusCode);
    }
}
