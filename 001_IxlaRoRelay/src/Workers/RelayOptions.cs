namespace IxlaRo.Relay.Workers;

public sealed class RelayOptions
{
    public const string SectionName = "Relay";

    /// <summary>The cluster this relay reports for.</summary>
    public string ClusterId { get; set; } = string.Empty;

    /// <summary>Address of the main container's SignalR hub.</summary>
    public string UpstreamUrl { get; set; } = string.Empty;
}
