/*
 * Immutable record of one user action on a resource, with optional before and after states.
 */
namespace IxlaRo.Sdk.Audit;

public sealed record AuditEntry(
    string OrgId,
    string UserId,
    string Action,
    string ResourceType,
    string ResourceId,
    object? Before,
    object? After,
    string CorrelationId);
