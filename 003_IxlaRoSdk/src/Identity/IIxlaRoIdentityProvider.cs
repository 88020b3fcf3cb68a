/*
 * Declares, per organization, user lookup by external id, user provisioning, listing a user's
 * groups and syncing group mappings; the lookup returns null-capable results.
 */
namespace IxlaRo.Sdk.Identity;

public interface IIxlaRoIdentityProvider
{
    Task<UserInfo?> GetUserByExternalIdAsync(string orgId, string externalId, CancellationToken ct);
    Task<UserInfo> ProvisionUserAsync(string orgId, ProvisionUserRequest request, CancellationToken ct);
    Task<IReadOnlyList<GroupInfo>> GetUserGroupsAsync(string orgId, string userId, CancellationToken ct);
    Task SyncGroupMappingsAsync(string orgId, CancellationToken ct);
}
