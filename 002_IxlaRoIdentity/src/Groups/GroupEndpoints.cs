/*
 * Registers the minimal-API routes for org-scoped groups: listing, reading, creating, updating and
 * deleting groups, managing their members, and managing group-to-role mappings. Every handler
 * first resolves the organisation from the caller's claims and answers 401 when it is missing. It
 * then calls IGroupService with that org id. Service results become HTTP responses: a false or
 * null result becomes a 404 JSON body, and selected PostgresException or InvalidOperationException
 * cases become 409 or 404 bodies.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Npgsql;

namespace IxlaRo.Identity.Groups;

/// <summary>
/// <c>/api/v1/groups</c> endpoints. A group is a list of users; role mappings are explicit
/// group-to-role rows.
///
/// All operations are org-scoped via the <c>org_id</c> claim.
/// </summary>
public static class GroupEndpoints
{
    /// <summary>
    /// Extension method that registers every group route and returns the same builder, so calls can
    /// be chained at startup.
    /// </summary>
    public static IEndpointRouteBuilder MapGroupEndpoints(this IEndpointRouteBuilder app)
    {
        // RequireAuthorization on the route group applies to every endpoint below, so
        // unauthenticated requests are rejected before any handler runs.
        var group = app.MapGroup("/api/v1/groups")
            .WithTags("Groups")
            .RequireAuthorization();

        // -----------------------------------------------------------------------
        // GET /api/v1/groups
        // -----------------------------------------------------------------------
        group.MapGet(string.Empty, async (
            HttpContext ctx,
            IGroupService svc,
            CancellationToken ct) =>
        {
            var orgId = ctx.User.GetOrgId();
            // An authenticated caller whose claims yield no org id still gets 401, so no service
            // call is made without an org scope.
            if (orgId is null) return Results.Unauthorized();

            var groups = await svc.ListGroupsAsync(orgId.Value, ct);
            return Results.Ok(groups);
        })
        .WithSummary("List all groups in the caller's organisation.");

        // -----------------------------------------------------------------------
        // GET /api/v1/groups/{id}
        // -----------------------------------------------------------------------
        group.MapGet("{id:guid}", async (
            Guid id,
            HttpContext ctx,
            IGroupService svc,
            CancellationToken ct) =>
        {
            var orgId = ctx.User.GetOrgId();
            if (orgId is null) return Results.Unauthorized();

            // The org id is passed together with the group id. A group that exists in another
            // organisation therefore yields null here and the same 404 as a group that does not
            // exist.
            var detail = await svc.GetGroupAsync(id, orgId.Value, ct);
            return detail is null
                ? Results.NotFound(new { error = "group-not-found", groupId = id })
                : Results.Ok(detail);
        })
        .WithSummary("Get group details including members and role mappings.");

        // -----------------------------------------------------------------------
        // POST /api/v1/groups
        // -----------------------------------------------------------------------
        group.MapPost(string.Empty, async (
            CreateGroupRequest req,
            HttpContext ctx,
            IGroupService svc,
            CancellationToken ct) =>
        {
            var orgId  = ctx.User.GetOrgId();
            var caller = ctx.User.GetUserIdGuid();
            // Creation needs both the org and the calling user's id, and either one missing gives
            // 401.
            if (orgId is null || caller is null) return Results.Unauthorized();

            // IsNullOrWhiteSpace also rejects a name like "   ", not just null or empty.
            if (string.IsNullOrWhiteSpace(req.Name))
                return Results.Json(new { error = "invalid-request", message = "name is required." }, statusCode: StatusCodes.Status400BadRequest);

            var allowedSources = new[] { "local", "keycloak_ldap", "entra_id" };
            // Contains uses exact, case-sensitive string equality. For example "Local" or a null
            // Source fails this check and returns 400 with the allowed list joined as "local,
            // keycloak_ldap, entra_id".
            if (!allowedSources.Contains(req.Source))
                return Results.Json(new { error = "invalid-source",
                    message = $"source must be one of: {string.Join(", ", allowedSources)}" },
                    statusCode: StatusCodes.Status400BadRequest);

            try
            {
                var id = await svc.CreateGroupAsync(orgId.Value, caller.Value, req, ct);
                return Results.Created($"/api/v1/groups/{id}", new { id });
            }
            catch (PostgresException pg) when (pg.SqlState == PostgresErrorCodes.UniqueViolation)
            {
                return Results.Json(new { error = "group-already-exists", groupName = req.Name }, statusCode: StatusCodes.Status409Conflict);
            }
        })
        .WithSummary("Create a new group in the caller's organisation.");

        // -----------------------------------------------------------------------
        // PATCH /api/v1/groups/{id}
        // -----------------------------------------------------------------------
        group.MapMethods("{id:guid}", ["PATCH"], async (
            Guid id,
            UpdateGroupRequest req,
            HttpContext ctx,
            IGroupService svc,
            CancellationToken ct) =>
        {
            var orgId = ctx.User.GetOrgId();
            if (orgId is null) return Results.Unauthorized();

            // A false result gives 404 whether the group is absent or belongs to a different
            // organisation.
            var found = await svc.UpdateGroupAsync(id, orgId.Value, req, ct);
            return found ? Results.NoContent() : Results.NotFound(new { error = "group-not-found", groupId = id });
        })
        .WithSummary("Update group name or description.");

        // -----------------------------------------------------------------------
        // DELETE /api/v1/groups/{id}
        // -----------------------------------------------------------------------
        group.MapDelete("{id:guid}", async (
            Guid id,
            HttpContext ctx,
            IGroupService svc,
            CancellationToken ct) =>
        {
            var orgId = ctx.User.GetOrgId();
            if (orgId is null) return Results.Unauthorized();

            try
            {
                var found = await svc.DeleteGroupAsync(id, orgId.Value, ct);
                return found ? Results.NoContent() : Results.NotFound(new { error = "group-not-found", groupId = id });
            }
            catch (InvalidOperationException ex) when (ex.Message.StartsWith("CG-GRP-ERR-001"))
            {
                return Results.Json(new { error = "group-has-role-mappings", code = "CG-GRP-ERR-001", message = ex.Message }, statusCode: StatusCodes.Status409Conflict);
            }
        })
        .WithSummary("Delete a group. Returns 409 if the group has active role mappings.");

        // -----------------------------------------------------------------------
        // POST /api/v1/groups/{id}/members
        // -----------------------------------------------------------------------
        group.MapPost("{id:guid}/members", async (
            Guid id,
            AddGroupMemberRequest req,
            HttpContext ctx,
            IGroupService svc,
            CancellationToken ct) =>
        {
            var orgId = ctx.User.GetOrgId();
            if (orgId is null) return Results.Unauthorized();

            try
            {
                // The string "admin" is passed as a fixed fourth argument regardless of who the
                // caller is. A false result is reported as user-not-found.
                if (!await svc.AddMemberAsync(id, orgId.Value, req.UserId, "admin", ct))
                    return Results.Json(new { error = "user-not-found", userId = req.UserId }, statusCode: StatusCodes.Status404NotFound);
                // The Location header is built from the group id and the requested user id, not
                // from any id returned by the service.
                return Results.Created($"/api/v1/groups/{id}/members/{req.UserId}", new { groupId = id, userId = req.UserId });
            }
            catch (PostgresException pg) when (pg.SqlState == PostgresErrorCodes.ForeignKeyViolation)
            {
                return Results.Json(new { error = "user-not-found", userId = req.UserId }, statusCode: StatusCodes.Status404NotFound);
            }
        })
        .WithSummary("Add a user to the group.");

        // -----------------------------------------------------------------------
        // DELETE /api/v1/groups/{id}/members/{userId}
        // -----------------------------------------------------------------------
        group.MapDelete("{id:guid}/members/{userId:guid}", async (
            Guid id,
            Guid userId,
            HttpContext ctx,
            IGroupService svc,
            CancellationToken ct) =>
        {
            var orgId = ctx.User.GetOrgId();
            if (orgId is null) return Results.Unauthorized();

            // A false result is reported as member-not-found. This covers both a user who is not
            // in the group and a group that is missing from the caller's organisation.
            var found = await svc.RemoveMemberAsync(id, orgId.Value, userId, ct);
            return found ? Results.NoContent() : Results.NotFound(new { error = "member-not-found", groupId = id, userId });
        })
        .WithSummary("Remove a user from the group.");

        // -----------------------------------------------------------------------
        // POST /api/v1/groups/{id}/role-mappings
        // -----------------------------------------------------------------------
        group.MapPost("{id:guid}/role-mappings", async (
            Guid id,
            AddGroupRoleMappingRequest req,
            HttpContext ctx,
            IGroupService svc,
            CancellationToken ct) =>
        {
            var orgId = ctx.User.GetOrgId();
            if (orgId is null) return Results.Unauthorized();

            try
            {
                var mappingId = await svc.AddRoleMappingAsync(id, orgId.Value, req, ct);
                // The new mapping id returned by the service becomes both the Location suffix and
                // the body.
                return Results.Created($"/api/v1/groups/{id}/role-mappings/{mappingId}", new { mappingId });
            }
            catch (Exception ex) when (ex is InvalidOperationException
                || ex is PostgresException { SqlState: PostgresErrorCodes.ForeignKeyViolation })
            {
                return Results.Json(new { error = "role-not-found", roleId = req.RoleId }, statusCode: StatusCodes.Status404NotFound);
            }
        })
        .WithSummary("Map the group to a role for transitive RBAC resolution.");

        // -----------------------------------------------------------------------
        // DELETE /api/v1/groups/{id}/role-mappings/{mappingId}
        // -----------------------------------------------------------------------
        group.MapDelete("{id:guid}/role-mappings/{mappingId:guid}", async (
            Guid id,
            Guid mappingId,
            HttpContext ctx,
            IGroupService svc,
            CancellationToken ct) =>
        {
            var orgId = ctx.User.GetOrgId();
            if (orgId is null) return Results.Unauthorized();

            // Both the group id and the mapping id are passed, so a mapping id that exists under a
            // different group or organisation gives 404.
            var found = await svc.RemoveRoleMappingAsync(id, mappingId, orgId.Value, ct);
            return found ? Results.NoContent() : Results.NotFound(new { error = "role-mapping-not-found", mappingId });
        })
        .WithSummary("Remove a group-to-role mapping.");

        // Returns the original builder rather than the route group, so callers keep chaining on
        // the root.
        return app;
    }
}
