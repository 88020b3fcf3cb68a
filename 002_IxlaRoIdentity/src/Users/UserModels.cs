namespace IxlaRo.Identity.Users;

public sealed record UserSummary(
    Guid UserId,
    Guid OrgId,
    string ExternalId,
    string Email,
    string DisplayName,
    bool IsActive,
    DateTimeOffset CreatedAt,
    DateTimeOffset? LastLoginAt);

public sealed record UserDetail(
    Guid UserId,
    Guid OrgId,
    string ExternalId,
    string Email,
    string DisplayName,
    bool IsActive,
    DateTimeOffset CreatedAt,
    DateTimeOffset UpdatedAt,
    DateTimeOffset? LastLoginAt,
    IReadOnlyList<string> Roles);

/// <summary>
/// OrgId is set from the caller's claim by the endpoint, never taken from the request body.
/// </summary>
public sealed record CreateUserRequest(Guid OrgId, string ExternalId, string Email, string DisplayName);

/// <summary>
/// A null field leaves the stored value unchanged.
/// </summary>
public sealed record UpdateUserRequest(string? DisplayName, bool? IsActive);
