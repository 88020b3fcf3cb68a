/*
 * Checks the file-system disk probe against the temp folder's volume and against a path with a
 * null character, which gives -1 for both figures. Also checks host normalisation, which trims,
 * drops the trailing dot, lowercases, and maps blank or null input to null.
 */
using IxlaRo.Relay.Health;
using IxlaRo.Relay.Messages;

namespace IxlaRo.Tests.Relay;

public class RelayRulesTests
{
    [Fact]
    public void DiskProbe_ReadsTheFolderVolumeAndGivesMinusOneForAnUnresolvablePath()
    {
        var probe = new FileSystemDiskSpaceProbe();

        var reading = probe.GetReading(Path.GetTempPath());
        Assert.True(reading.TotalBytes > 0);
        Assert.InRange(reading.AvailableBytes, 0, reading.TotalBytes);

        Assert.Equal(new DiskSpaceReading(-1, -1), probe.GetReading("bad\0path"));
    }

    [Theory]
    [InlineData("  Node-01.Example.COM. ", "node-01.example.com")]
    [InlineData("   ", null)]
    [InlineData(null, null)]
    public void NormalizeHost_TrimsDropsTrailingDotAndLowerCases(string? input, string? expected)
    {
        Assert.Equal(expected, JobTarget.NormalizeHost(input));
    }
}
