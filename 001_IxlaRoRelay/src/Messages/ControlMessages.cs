/*
 * Immutable message records carried by the relay, all deriving from RelayMessage: job dispatches
 * with optional targeting, acknowledgements, results, result rejections and cluster inventory
 * snapshots.
 */
namespace IxlaRo.Relay.Messages;

/// <summary>
/// Every trailing parameter defaults to null, so a dispatch needs only an id, a type and a JSON
/// payload.
/// </summary>
public sealed record JobDispatch(
    Guid JobId,
    string JobType,
    string PayloadJson,
    string? IdempotencyKey = null,
    string? Traceparent = null,
    JobTarget? Target = null,
    int? ContractVersion = null) : RelayMessage;

public sealed record JobTarget(
    Guid? OrgId,
    Guid? ClusterId,
    Guid? NodeId,
    string? HostName)
{
    /// <summary>
    /// Hands the nullable host name to HostNames.Normalize unchanged.
    /// </summary>
    public static string? NormalizeHost(string? hostName) => HostNames.Normalize(hostName);
}

/// <summary>
/// ExpectedAgentId is nullable, so a rejection can carry a claimed agent id with no expected one.
/// </summary>
public sealed record JobResultRejected(
    Guid JobId,
    string ClaimedAgentId,
    string? ExpectedAgentId,
    string Reason,
    DateTimeOffset RejectedAt) : RelayMessage;

public sealed record JobAck(
    Guid JobId,
    string AckStatus,
    string? Detail = null) : RelayMessage;

public sealed record JobResult(
    Guid JobId,
    bool Succeeded,
    int ExitCode,
    string Output,
    string Error,
    DateTimeOffset CompletedAt,
    string? AgentId = null,
    string? HostName = null) : RelayMessage;

public sealed record InventoryPush(
    string ClusterId,
    IReadOnlyList<VmSnapshot> Vms) : RelayMessage;
