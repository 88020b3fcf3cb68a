namespace IxlaRo.Relay.Health;

/// <summary>
/// Thrown when a local queue file write is denied because free disk space on
/// the queue storage volume has dropped at or below the configured minimum.
/// </summary>
public sealed class QueueDiskPressureException : Exception
{
    public QueueDiskPressureException(string message)
        : base(message)
    {
    }

    /// <summary>
    /// Preserves the underlying failure as InnerException so its type and stack trace survive the
    /// rethrow.
    /// </summary>
    public QueueDiskPressureException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
