namespace IxlaRo.Sdk.Logging;

/// <summary>
/// A single log entry.
/// </summary>
public sealed record LogEntry(
    DateTimeOffset Timestamp,
    string Level,
    string Message,
    string? ModuleId,
    string? ModuleVersion,
    string? TenantId,
    string? OrgId,
    string? SiteId,
    string? CorrelationId,
    string? SpanId,
    string? SessionId,
    string? Operation,
    double? DurationMs,
    string? UserId,
    string? Host,
    string? Service,
    string? ServiceVersion,
    string? ErrorCode,
    string? RemediationHint);
