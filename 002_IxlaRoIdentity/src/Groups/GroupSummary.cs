/*
 * Immutable record summarising a group: identity, source, member count and timestamps.
 */
namespace IxlaRo.Identity.Groups;

/// <summary>
/// Equality compares every field; only ExternalGroupId and LastSyncedAt are nullable.
/// </summary>
public sealed record GroupSummary(
    Guid GroupId,
    Guid OrgId,
    string Name,
    string Description,
    string Source,
    string? ExternalGroupId,
    int MemberCount,
    DateTimeOffset CreatedAt,
    DateTimeOffset? LastSyncedAt);
