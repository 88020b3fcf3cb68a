/*
 * Starts the relay host in memory with the disk probe and the relay connection replaced by the
 * test's fakes, then checks the health, metrics and push behaviour seen from outside. Liveness
 * stays healthy whatever the disk says, and readiness fails only when the report is unhealthy. The
 * gateway endpoint returns the whole report, with the status given as its enum number.
 */
using System.Globalization;
using System.Net;
using System.Text.Json;
using IxlaRo.Relay.Connection;
using IxlaRo.Relay.Health;
using IxlaRo.Relay.Messages;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;

namespace IxlaRo.Tests.Relay;

public class RelayEndpointTests
{
    private readonly FakeDiskSpaceProbe _disk = new();
    private readonly FakeRelayConnection _connection = new();

    /// <summary>
    /// Each test makes its own factory and registers the same fake instances as singletons, so
    /// readings set on these fields are the ones the host sees.
    /// </summary>
    private WebApplicationFactory<IxlaRo.Relay.Program> CreateRelay() =>
        new WebApplicationFactory<IxlaRo.Relay.Program>().WithWebHostBuilder(b => b.ConfigureTestServices(s =>
        {
            s.AddSingleton<IDiskSpaceProbe>(_disk);
            s.AddSingleton<IRelayConnection>(_connection);
        }));

    [Fact]
    public async Task Live_AnswersHealthy()
    {
        await using var relay = CreateRelay();
        var response = await relay.CreateClient().GetAsync("/health/live");
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal("""{"status":"Healthy"}""", await response.Content.ReadAsStringAsync());
    }

    /// <summary>
    /// With 100 bytes total, 8% free is degraded and still answers 200, while 3% is unhealthy and
    /// answers 503.
    /// </summary>
    [Theory]
    [InlineData(8, HttpStatusCode.OK, "Degraded")]
    [InlineData(3, HttpStatusCode.ServiceUnavailable, "Unhealthy")]
    public async Task Ready_StaysUpWhileDegradedAndFailsWhenUnhealthy(long freePercent, HttpStatusCode code, string status)
    {
        _disk.Reading = new DiskSpaceReading(freePercent, 100);
        await using var relay = CreateRelay();
        var response = await relay.CreateClient().GetAsync("/health/ready");
        Assert.Equal(code, response.StatusCode);
        Assert.Equal($$"""{"status":"{{status}}"}""", await response.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task Gateway_ReturnsTheWholeReport()
    {
        _disk.Reading = new DiskSpaceReading(3, 100);
        await using var relay = CreateRelay();
        var json = JsonDocument.Parse(await relay.CreateClient().GetStringAsync("/health/gateway")).RootElement;
        Assert.Equal((int)GatewayHealthStatus.Unhealthy, json.GetProperty("status").GetInt32());
        Assert.True(json.GetProperty("diskPressure").GetBoolean());
        Assert.Equal("disk: 3.0% free", json.GetProperty("reasons")[0].GetString());
        Assert.True(json.GetProperty("upstreamConnected").GetBoolean());
    }

    [Fact]
    public async Task Metrics_GivesOneSeriesPerStatusAndADotDecimalRatio()
    {
        _disk.Reading = new DiskSpaceReading(125, 1000);
        await using var relay = CreateRelay();
        // Lets the culture set on this thread flow into the in-memory request, so the de-DE
        // culture, whose decimal separator is a comma, is really in force while the server writes
        // the metrics.
        relay.Server.PreserveExecutionContext = true;
        var client = relay.CreateClient();
        var previous = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        string text;
        try { text = await client.GetStringAsync("/metrics"); }
        finally { CultureInfo.CurrentCulture = previous; }

        Assert.Contains("ixlaro_relay_health_status{status=\"healthy\"} 1\n", text);
        Assert.Contains("ixlaro_relay_health_status{status=\"degraded\"} 0\n", text);
        Assert.Contains("ixlaro_relay_health_status{status=\"unhealthy\"} 0\n", text);
        // 125 of 1000 bytes gives 0.125, which is above the degraded threshold, so only the
        // healthy series is 1.
        Assert.Contains("ixlaro_relay_disk_available_ratio 0.125\n", text);
    }

    [Fact]
    public async Task Worker_PushesTheReportUpstreamAtStart()
    {
        _disk.Reading = new DiskSpaceReading(3, 100);
        await using var relay = CreateRelay();
        // Creating a client starts the host, and with it the health worker.
        relay.CreateClient();

        // Polls up to 100 times at 50 ms, about five seconds, for the first push.
        for (var i = 0; i < 100 && _connection.Sent.Count == 0; i++) await Task.Delay(50);
        var push = Assert.IsType<HealthProbePush>(Assert.Single(_connection.Sent));
        Assert.Equal("AwsEast", push.ClusterId);
        Assert.Equal("Unhealthy", push.Status);
        Assert.Equal(new HealthCheck("gateway.disk", "Unhealthy", "disk: 3.0% free"), Assert.Single(push.Checks));
    }
}
