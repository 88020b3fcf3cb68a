namespace IxlaRo.Relay.Health;

public interface IGatewayHealthMonitor
{
    GatewayHealthReport GetReport();
}
