/*
 * Immutable records for group data: a detailed group view that bundles member and role-mapping
 * summaries, plus the request shapes for creating, updating and adding members.
 */
using Npgsql;

namespace IxlaRo.Identity.Groups;

/// <summary>
/// MemberCount is a separate field from Members, and nothing here keeps the two equal.
/// </summary>
public sealed record GroupDetail(
    Guid GroupId,
    Guid OrgId,
    string Name,
    string Description,
    string Source,
    string? ExternalGroupId,
    int MemberCount,
    IReadOnlyList<GroupMemberSummary> Members,
    IReadOnlyList<GroupRoleMappingSummary> RoleMappings,
    DateTimeOffset CreatedAt,
    DateTimeOffset UpdatedAt,
    DateTimeOffset? LastSyncedAt);

public sealed record GroupMemberSummary(
    Guid UserId,
    string Email,
    string DisplayName,
    string AddedBy,
    DateTimeOffset AddedAt);

public sealed record GroupRoleMappingSummary(
    Guid MappingId,
    Guid RoleId,
    string RoleName,
    string Scope);

/// <summary>
/// Source defaults to "local" when omitted.
/// </summary>
public sealed record CreateGroupRequest(string Name, string Description, string Source = "local");
public sealed record UpdateGroupRequest(string Name, string Description);
public sealed record AddGroupMemberRequest(Guid UserId);
