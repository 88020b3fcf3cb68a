/*
 * Immutable value records that describe users and groups, plus the request for provisioning a new
 * user.
 */
namespace IxlaRo.Sdk.Identity;

public sealed record UserInfo(
    string UserId,
    string ExternalId,
    string? DisplayName,
    string? Email,
    bool IsActive,
    DateTimeOffset? LastLoginAt);

public sealed record GroupInfo(
    string GroupId,
    string? DisplayName,
    string? ExternalGroupId);

/// <summary>
/// InitialRoles may be null, and the record sets no default for it.
/// </summary>
public sealed record ProvisionUserRequest(
    string ExternalId,
    string? DisplayName,
    string? Email,
    IReadOnlyList<string>? InitialRoles);
