using IxlaRo.Sdk.Observability;

namespace IxlaRo.Sdk.Permissions;

/// <summary>
/// Thrown when a user lacks the required permission within an organization.
/// Carries the organization, user, and permission identifiers for structured logging.
/// </summary>
public sealed class ModulePermissionDeniedException : IxlaRoException
{
    /// <summary>
    /// Initializes a new instance of <see cref="ModulePermissionDeniedException"/>.
    /// </summary>
    /// <param name="orgId">The organization in which the permission check failed.</param>
    /// <param name="userId">The user who was denied access.</param>
    /// <param name="permission">The permission that was required (e.g. "network:read").</param>
    public ModulePermissionDeniedException(string orgId, string userId, string permission)
        : base("CG-MOD-7001", $"Permission '{permission}' denied for user '{userId}' in org '{orgId}'.")
    {
        // The identifiers are kept as separate properties, so logging can read them without
        // parsing the message text.
        OrgId = orgId;
        // "CG-MOD-7001" matches the pattern with the optional middle segment left out, so the base
        // constructor accepts it.
        UserId = userId;
        Permission = permission;
    }

    /// <summary>The permission that was required.</summary>
    public string Permission { get; }

    /// <summary>The user who was denied.</summary>
    public string UserId { get; }

    /// <summary>The organization identifier.</summary>
    public string OrgId { get; }
}
