namespace IxlaRo.Identity;

/// <summary>
/// Strongly-typed bind target for the <c>Keycloak</c> configuration section.
///
/// <para>Typical <c>appsettings.json</c> entry:
/// <code>{
///   "Keycloak": {
///     "Authority":          "https://keycloak.example.com/realms/ixlaro",
///     "ClientId":           "ixlaro-portal",
///     "ClientSecret":       "secret",
///     "RequireHttpsMetadata": true
///   }
/// }</code>
/// </para>
/// </summary>
public sealed class KeycloakOptions
{
    /// <summary>Configuration section name.</summary>
    public const string SectionName = "Keycloak";

    /// <summary>
    /// Keycloak realm URL.
    /// Used as the OIDC authority and JWT issuer.
    /// </summary>
    public string Authority { get; set; } = string.Empty;

    /// <summary>OAuth2 client ID registered in Keycloak.</summary>
    public string ClientId { get; set; } = string.Empty;

    /// <summary>OAuth2 client secret (for confidential clients / BFF pattern).</summary>
    public string ClientSecret { get; set; } = string.Empty;

    /// <summary>
    /// When <see langword="true"/>, requires HTTPS for metadata discovery.
    /// Set to <see langword="false"/> only in local development.
    /// </summary>
    public bool RequireHttpsMetadata { get; set; } = true;

    /// <summary>Claim name used to extract the org tenant ID from the JWT.</summary>
    public string OrgIdClaim { get; set; } = "org_id";

    /// <summary>Claim name used to extract roles from the JWT (Keycloak uses
    /// <c>realm_access.roles</c> but a flat mapper can emit <c>realm_roles</c>).</summary>
    public string RolesClaim { get; set; } = "realm_roles";
}
