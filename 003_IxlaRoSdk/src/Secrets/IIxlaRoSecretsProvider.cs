/*
 * Declares getting, setting, rotating and describing named secrets per organization;
 * GetSecretAsync returns a nullable string.
 */
namespace IxlaRo.Sdk.Secrets;

public interface IIxlaRoSecretsProvider
{
    Task<string?> GetSecretAsync(string orgId, string secretName, CancellationToken ct);
    Task SetSecretAsync(string orgId, string secretName, string value, CancellationToken ct);
    Task RotateSecretAsync(string orgId, string secretName, CancellationToken ct);
    Task<SecretMetadata> GetSecretMetadataAsync(string orgId, string secretName, CancellationToken ct);
}
