using System;

namespace IxlaRo.Identity.Groups
{
    /// <summary>
    /// Request model for adding a role mapping to a group.
    /// </summary>
    /// <param name="RoleId">The unique identifier of the role to assign.</param>
    /// <param name="Scope">The scope of the role assignment.</param>
    public sealed record AddGroupRoleMappingRequest(
        Guid RoleId,
        string Scope
    );
}
