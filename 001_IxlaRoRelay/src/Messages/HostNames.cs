namespace IxlaRo.Relay.Messages;

public static class HostNames
{
    /// <summary>
    /// Trims, drops a trailing dot and lower-cases; null or blank gives null.
    /// </summary>
    public static string? Normalize(string? hostName)
    {
        if (string.IsNullOrWhiteSpace(hostName)) return null;
        return hostName.Trim().TrimEnd('.').ToLowerInvariant();
    }
}
