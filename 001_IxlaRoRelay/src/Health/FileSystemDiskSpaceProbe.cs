using System.IO;

namespace IxlaRo.Relay.Health
{
    /// <summary>
    /// Filesystem-backed probe that reads free bytes on the path's drive.
    /// Production wiring; tests inject a fake <see cref="IDiskSpaceProbe"/>
    /// instead so they can deterministically trigger pressure conditions.
    /// </summary>
    public sealed class FileSystemDiskSpaceProbe : IDiskSpaceProbe
    {
        public DiskSpaceReading GetReading(string path)
        {
            try
            {
                // A null, empty or whitespace path falls back to the current working directory's
                // drive.
                var full = Path.GetFullPath(string.IsNullOrWhiteSpace(path) ? "." : path);
                var root = Path.GetPathRoot(full);
                // A missing root, or any exception from DriveInfo such as a bad path or an unready
                // drive, yields -1 for both values. That matches the interface's
                // negative-means-unknown rule instead of throwing into the health sweep.
                if (string.IsNullOrEmpty(root)) return new DiskSpaceReading(-1, -1);
                var drive = new DriveInfo(root);
                return new DiskSpaceReading(drive.AvailableFreeSpace, drive.TotalSize);
            }
            catch (Exception)
            {
                return new DiskSpaceReading(AvailableBytes: -1, TotalBytes: -1);
            }
        }
    }
}
