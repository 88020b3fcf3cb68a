namespace IxlaRo.Relay.Lan;

/// <summary>
/// Pushed over SignalR to TheWarehouse when an agent's submitted result fails
/// identity binding. The container's dashboard surfaces these so operators
/// can distinguish capability-vs-identity failures at a glance, and the
/// rejection row stays queryable for queue inspection.
///
/// Lives in IxlaRo.Relay so <c>SignalRJobNotifier</c> in the container
/// can reference the same type without a circular project reference (the
/// container already references relay.Lan.JobAssignment the same way).
/// </summary>
public sealed record ResultRejection(
    long RejectionId,
    Guid JobId,
    string ClaimedAgentId,
    string ExpectedAgentId,
    string Reason,
    DateTimeOffset RejectedAt);
