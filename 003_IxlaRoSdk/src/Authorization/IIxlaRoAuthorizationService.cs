/*
 * Declares permission checks scoped by organization and user: a yes-or-no check, a variant with no
 * result value, a check on one resource by type and id, and a listing of the user's effective
 * permissions.
 */
namespace IxlaRo.Sdk.Authorization;

public interface IIxlaRoAuthorizationService
{
    Task<bool> AuthorizeAsync(string orgId, string userId, string permission, AuthorizationContext context, CancellationToken ct);
    Task RequirePermissionAsync(string orgId, string userId, string permission, AuthorizationContext context, CancellationToken ct);
    Task<IReadOnlyList<string>> GetEffectivePermissionsAsync(string orgId, string userId, CancellationToken ct);
    Task<bool> AuthorizeResourceAsync(string orgId, string userId, string permission, string resourceType, string resourceId, CancellationToken ct);
}
