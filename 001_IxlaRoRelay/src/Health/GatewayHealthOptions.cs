namespace IxlaRo.Relay.Health;

public sealed class GatewayHealthOptions
{
    public const string SectionName = "GatewayHealth";

    /// <summary>Sends each sweep's report upstream as a HealthProbePush.</summary>
    public bool UpstreamPushEnabled { get; set; }

    /// <summary>The relay's data folder, whose volume the disk check reads.</summary>
    public string DataPath { get; set; } = ".";

    /// <summary>Free percent at or below which the disk makes the relay Degraded.</summary>
    public double DiskWarningPercent { get; set; } = 10;

    /// <summary>Free percent at or below which the disk makes the relay Unhealthy.</summary>
    public double DiskCriticalPercent { get; set; } = 5;
}
