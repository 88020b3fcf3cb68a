// Stand-in for the main container, which is not part of this repository: one SignalR hub that
// accepts the relay's connection and writes each HealthProbePush it receives to the console.
using Microsoft.AspNetCore.SignalR;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddSignalR();
var app = builder.Build();
app.MapHub<RelayHub>("/hubs/relay");
app.Run();

sealed class RelayHub : Hub
{
    public void HealthProbePush(HealthProbePush push)
    {
        Console.WriteLine($"HealthProbePush from {push.ClusterId}: {push.Status}");
        foreach (var check in push.Checks)
            Console.WriteLine($"  {check.Name} {check.Status}: {check.Detail}");
    }
}

sealed record HealthProbePush(string ClusterId, string Status, IReadOnlyList<HealthCheck> Checks);

sealed record HealthCheck(string Name, string Status, string Detail);
