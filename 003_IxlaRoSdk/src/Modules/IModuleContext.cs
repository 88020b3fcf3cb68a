/*
 * Gives a module its id, organization and configuration, plus access to typed loggers, services,
 * the event bus, authorization, audit writing and activity tracing.
 */
namespace IxlaRo.Sdk.Modules;

public interface IModuleContext
{
    string ModuleId { get; }
    string OrgId { get; }
    Microsoft.Extensions.Configuration.IConfiguration ModuleConfiguration { get; }
    Microsoft.Extensions.Logging.ILogger<T> GetLogger<T>();
    T GetService<T>();
    Events.IPlatformEventBus EventBus { get; }
    Authorization.IIxlaRoAuthorizationService Authorization { get; }
    Audit.IIxlaRoAuditWriter Audit { get; }
    /// <summary>
    /// Returns Activity?, so callers need to check for null before using it.
    /// </summary>
    System.Diagnostics.Activity? StartActivity(string operationName);
}
