namespace IxlaRo.Sdk.Secrets;

/// <summary>
/// Describes a stored secret without its value.
/// </summary>
public sealed record SecretMetadata(string OrgId, string SecretName);
