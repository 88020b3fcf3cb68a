/*
 * Maps user CRUD routes under /api/v1/users, all requiring an authenticated user. Each handler
 * takes the org ID from the caller's org_id claim and returns 401 when that claim is missing or
 * not a GUID. It then passes the org ID to IUserService, so callers only see and change users of
 * their own org. A null or false service result becomes 404.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using IxlaRo.Identity.Users;

namespace IxlaRo.Identity.Users;

/// <summary>
/// Minimal API endpoint group: /api/v1/users
/// All endpoints require authentication.
/// </summary>
public static class UserEndpoints
{
    public static IEndpointRouteBuilder MapUserEndpoints(
        this IEndpointRouteBuilder app)
    {
        // The RequireAuthorization on the group applies to every route mapped on it. The {id:guid}
        // constraint makes non-GUID IDs fall through to 404 before a handler runs.
        var group = app.MapGroup("/api/v1/users")
                       .RequireAuthorization();

        group.MapGet(string.Empty, async (
            HttpContext ctx,
            IUserService svc,
            CancellationToken ct) =>
        {
            var orgId = ctx.User.GetOrgId();
            if (orgId is null) return Results.Unauthorized();
            var users = await svc.ListUsersAsync(orgId.Value, ct);
            return Results.Ok(users);
        });

        group.MapGet("{id:guid}", async (
            Guid id,
            HttpContext ctx,
            IUserService svc,
            CancellationToken ct) =>
        {
            var orgId = ctx.User.GetOrgId();
            if (orgId is null) return Results.Unauthorized();
            var user = await svc.GetUserAsync(id, orgId.Value, ct);
            return user is null ? Results.NotFound() : Results.Ok(user);
        });

        group.MapPost(string.Empty, async (
            CreateUserRequest req,
            HttpContext ctx,
            IUserService svc,
            CancellationToken ct) =>
        {
            var orgId = ctx.User.GetOrgId();
            if (orgId is null) return Results.Unauthorized();
            // Any org ID sent in the body is overwritten with the caller's org from the claim.
            var enriched = req with { OrgId = orgId.Value };
            var newId    = await svc.CreateUserAsync(enriched, ct);
            // The Location header points at the new user's GET route, and the body carries only
            // the ID.
            return Results.Created($"/api/v1/users/{newId}", new { userId = newId });
        });

        // MapMethods is used to bind the PATCH verb. Fields left null in the body keep their
        // stored values.
        group.MapMethods("{id:guid}", ["PATCH"], async (
            Guid id,
            UpdateUserRequest req,
            HttpContext ctx,
            IUserService svc,
            CancellationToken ct) =>
        {
            var orgId = ctx.User.GetOrgId();
            if (orgId is null) return Results.Unauthorized();
            var updated = await svc.UpdateUserAsync(id, orgId.Value, req, ct);
            return updated ? Results.NoContent() : Results.NotFound();
        });

        group.MapDelete("{id:guid}", async (
            Guid id,
            HttpContext ctx,
            IUserService svc,
            CancellationToken ct) =>
        {
            var orgId = ctx.User.GetOrgId();
            if (orgId is null) return Results.Unauthorized();
            // Deletion only deactivates the user. Calling it again still returns 204, because the
            // row still matches.
            var deleted = await svc.DeleteUserAsync(id, orgId.Value, ct);
            return deleted ? Results.NoContent() : Results.NotFound();
        });

        return app;
    }
}
