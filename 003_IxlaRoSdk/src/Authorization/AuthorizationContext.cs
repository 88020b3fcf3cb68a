namespace IxlaRo.Sdk.Authorization;

/// <summary>
/// The resource a permission check is about; both parts are optional.
/// </summary>
public sealed record AuthorizationContext(string? ResourceType = null, string? ResourceId = null);
