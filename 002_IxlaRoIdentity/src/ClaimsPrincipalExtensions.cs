using System.Security.Claims;

namespace IxlaRo.Identity;

/// <summary>
/// Extension methods on <see cref="ClaimsPrincipal"/> that surface
/// well-known claims issued by Keycloak (or any OIDC provider).
/// </summary>
public static class ClaimsPrincipalExtensions
{
    /// <summary>
    /// Returns the IxlaRo organisation ID from the <c>org_id</c> claim,
    /// or <see langword="null"/> if the claim is absent.
    /// </summary>
    public static Guid? GetOrgId(
        this ClaimsPrincipal principal,
        string claimType = "org_id")
    {
        var value = principal.FindFirstValue(claimType);
        // A claim that is present but not a valid GUID also yields null, so callers cannot tell an
        // absent claim from a malformed one.
        return value is not null && Guid.TryParse(value, out var id) ? id : null;
    }

    /// <summary>Returns the Keycloak <c>sub</c> claim (unique user identifier).</summary>
    public static string? GetUserId(this ClaimsPrincipal principal) =>
        principal.FindFirstValue("sub");

    /// <summary>Returns the Keycloak <c>sub</c> claim as a <see cref="Guid"/>.</summary>
    public static Guid? GetUserIdGuid(this ClaimsPrincipal principal)
    {
        // Returns null for a missing or non-GUID sub, while GetUserId still returns the raw string
        // in both cases.
        var sub = principal.FindFirstValue("sub");
        return sub is not null && Guid.TryParse(sub, out var id) ? id : null;
    }

    /// <summary>Returns the <c>email</c> claim.</summary>
    public static string? GetEmail(this ClaimsPrincipal principal) =>
        principal.FindFirstValue("email");

    /// <summary>Returns the <c>preferred_username</c> claim.</summary>
    public static string? GetUsername(this ClaimsPrincipal principal) =>
        principal.FindFirstValue("preferred_username");

    /// <summary>
    /// Returns all realm-level role names from the <c>realm_roles</c> claim(s).
    /// Keycloak may emit multiple <c>realm_roles</c> claim entries (one per role).
    /// </summary>
    public static IEnumerable<string> GetRealmRoles(this ClaimsPrincipal principal) =>
        principal.FindAll("realm_roles").Select(c => c.Value);

    /// <summary>Returns <see langword="true"/> when the principal has a valid identity.</summary>
    public static bool IsAuthenticated(this ClaimsPrincipal principal) =>
        principal.Identity?.IsAuthenticated ?? false;
}
