namespace IxlaRo.Relay.Messages;

/// <summary>
/// One check of a <see cref="HealthProbePush"/>.
/// </summary>
public sealed record HealthCheck(string Name, string Status, string Detail);
