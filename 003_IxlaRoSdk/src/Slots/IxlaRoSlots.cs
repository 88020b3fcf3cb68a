/*
 * Holds fixed dotted string identifiers for named slots; using these constants instead of string
 * literals keeps every caller on the same spelling.
 */
namespace IxlaRo.Sdk.Slots;

public static class IxlaRoSlots
{
    public const string NavPrimary = "nav.primary";
    public const string DashboardHome = "dashboard.home";
    public const string ClusterDetailDashboard = "cluster.detail.dashboard";
    public const string NodeDetailTab = "node.detail.tab";
    public const string OrgSettings = "org.settings";
    public const string PlatformSettings = "platform.settings";
    public const string CommandPalette = "command.palette";
    public const string ModulePage = "module.page";
}
