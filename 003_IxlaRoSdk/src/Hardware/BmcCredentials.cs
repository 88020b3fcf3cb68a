namespace IxlaRo.Sdk.Hardware;

/// <summary>
/// Credentials for Baseboard Management Controller (BMC) access.
/// </summary>
/// <param name="Endpoint">The BMC endpoint URI or IP address.</param>
/// <param name="Username">The BMC username.</param>
/// <param name="Password">The BMC password.</param>
/// <param name="SkipTlsVerification">If true, skips TLS certificate verification (insecure).</param>
public sealed record BmcCredentials(
    string Endpoint,
    string Username,
    string Password,
    bool SkipTlsVerification = false);
