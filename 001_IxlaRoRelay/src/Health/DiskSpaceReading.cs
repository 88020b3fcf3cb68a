namespace IxlaRo.Relay.Health;

/// <summary>
/// One sample of the relay database volume's free-space state, as reported by
/// <see cref="IDiskSpaceProbe.GetReading"/>. <see cref="AvailableBytes"/> is the
/// space usable by this process (accounting for any per-user disk quotas);
/// <see cref="TotalBytes"/> is the full volume size.
/// </summary>
/// <param name="AvailableBytes">Free bytes available to the relay user on its volume.</param>
/// <param name="TotalBytes">Total capacity of the volume.</param>
public readonly record struct DiskSpaceReading(long AvailableBytes, long TotalBytes)
{
    /// <summary>
    /// The available free space as a percentage of the total volume size, or
    /// <c>0</c> when <see cref="TotalBytes"/> is zero (which can only happen for
    /// a zeroed-out reading — see <see cref="IsUnknown"/>).
    /// </summary>
    public double AvailablePercent =>
        TotalBytes > 0
            ? ((double)AvailableBytes / TotalBytes) * 100d
            : 0d;

    /// <summary>
    /// <c>true</c> when this reading came from a failed probe — the drive root
    /// could not be resolved (for example the directory does not exist) or
    /// <see cref="System.IO.DriveInfo"/> could not query it. Reported with
    /// negative byte counts so callers and operators can distinguish "probe
    /// failed" from a genuine extremely-low-free-space condition.
    /// </summary>
    public bool IsUnknown => AvailableBytes < 0 || TotalBytes < 0;
}
