using System;

namespace IxlaRo.Sdk.Hardware;

/// <summary>
/// Result of <c>POST /actions/firmware-update</c>. Mirrors the server's
/// <c>FirmwareUpdateResponse</c> on the wire.
/// </summary>
/// <param name="JobId">Opaque id of the job the hardware module enqueued.</param>
/// <param name="InitialStatus">Job state at submit time (typically <c>"Pending"</c>); poll the job for the terminal state.</param>
/// <param name="EstimatedCompletionAt">Optional server-side ETA.</param>
public sealed record FirmwareUpdateResult(
    string JobId,
    string InitialStatus,
    DateTimeOffset? EstimatedCompletionAt);

/// <summary>
/// Request body for <c>POST /actions/power-state</c>.
/// </summary>
/// <param name="Action">One of <c>"on"</c>, <c>"off"</c>, <c>"shutdown"</c>, <c>"restart"</c>. Case-insensitive on the server.</param>
/// <param name="Reason">Optional free-text rationale surfaced in the audit log and downstream webhook payloads.</param>
public sealed record PowerStateRequest(string Action, string? Reason = null);
