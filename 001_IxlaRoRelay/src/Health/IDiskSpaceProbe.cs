using System.IO;

namespace IxlaRo.Relay.Health
{
    /// <summary>
    /// Abstraction over a filesystem for the relay's data volume, so the health
    /// monitor's disk check is unit-testable without a threshold that would:
    ///   (a) always fail on developer machines with full disks, or
    ///   (b) require root-level access to manipulate disk space in test.
    /// A production caller wires in the filesystem-backed implementation and
    /// hands the monitor a real `DriveInfo` reading.
    /// </summary>
    public interface IDiskSpaceProbe
    {
        /// <summary>
        /// Returns a disk-space snapshot for the given path, or a negative
        /// available value if the probe cannot determine it (e.g. the directory
        /// disappeared between the config check and the read).
        /// </summary>
        DiskSpaceReading GetReading(string path);
    }
}
