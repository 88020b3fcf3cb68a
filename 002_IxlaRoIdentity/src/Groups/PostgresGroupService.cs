/*
 * Reads and writes organization-scoped groups, their members and their role mappings in Postgres.
 * Each method opens its own connection from the shared data source, runs parameterized SQL, and
 * disposes everything before returning, so the class keeps no state besides the data source.
 * Inserts use INSERT ... SELECT over the referenced group, user or role rows, which makes the
 * statement write nothing when those rows are missing or sit in another org. Update and remove
 * calls report through a bool whether any row matched, while create and add-mapping return the new
 * id or throw InvalidOperationException. GetGroupAsync runs three queries in sequence on one
 * connection and merges their results.
 */
using Npgsql;

namespace IxlaRo.Identity.Groups;

// Postgres implementation of IGroupService.
//
// All mutations enforce org_id isolation: every WHERE clause includes org_id so one org
// can never modify another org's groups, memberships, or role mappings.

public sealed class PostgresGroupService : IGroupService
{
    /// <summary>
    /// Shared by all methods; each call takes its own connection from it and disposes that
    /// connection before returning.
    /// </summary>
    private readonly NpgsqlDataSource _db;

    public PostgresGroupService(NpgsqlDataSource db)
    {
        _db = db;
    }

    // ── List ─────────────────────────────────────────────────────────────────

    public async Task<IReadOnlyList<GroupSummary>> ListGroupsAsync(Guid orgId, CancellationToken ct = default)
    {
        await using var conn = await _db.OpenConnectionAsync(ct);
        // COUNT(gm.user_id) skips the NULL user_id that the LEFT JOIN yields for a group with no
        // members, so such a group reports 0 instead of 1.
        await using var cmd  = new NpgsqlCommand(
            """
            SELECT g.group_id, g.org_id, g.name, g.description, g.source,
                   g.external_group_id, g.created_at, g.last_synced_at,
                   COUNT(gm.user_id) AS member_count
            FROM core.groups g
            LEFT JOIN core.group_members gm ON gm.group_id = g.group_id
            WHERE g.org_id = @org_id
            GROUP BY g.group_id
            ORDER BY g.name
            """, conn);
        cmd.Parameters.AddWithValue("@org_id", orgId);

        var results = new List<GroupSummary>();
        await using var reader = await cmd.ExecuteReaderAsync(ct);
        while (await reader.ReadAsync(ct))
        {
            // Ordinal 8 (member_count) is passed before ordinals 6 and 7 because the constructor's
            // argument order differs from the SELECT column order. COUNT returns bigint, hence
            // GetInt64 and the int cast.
            results.Add(new GroupSummary(
                reader.GetGuid(0),
                reader.GetGuid(1),
                reader.GetString(2),
                reader.IsDBNull(3) ? null : reader.GetString(3),
                reader.GetString(4),
                reader.IsDBNull(5) ? null : reader.GetString(5),
                (int)reader.GetInt64(8),
                reader.GetFieldValue<DateTimeOffset>(6),
                reader.IsDBNull(7) ? null : reader.GetFieldValue<DateTimeOffset>(7)));
        }
        // Empty when the org has no groups; sorted by name.
        return results;
    }

    // ── Get ──────────────────────────────────────────────────────────────────

    public async Task<GroupDetail?> GetGroupAsync(Guid groupId, Guid orgId, CancellationToken ct = default)
    {
        // One connection serves all three commands. Each command's reader is disposed at the end
        // of its using block, before the next command runs on this connection.
        await using var conn = await _db.OpenConnectionAsync(ct);

        // Fetch group row
        GroupDetail? detail = null;
        await using (var cmd = new NpgsqlCommand(
            """
            SELECT group_id, org_id, name, description, source, external_group_id,
                   created_at, updated_at, last_synced_at
            FROM core.groups
            WHERE group_id = @group_id AND org_id = @org_id
            """, conn))
        {
            cmd.Parameters.AddWithValue("@group_id", groupId);
            cmd.Parameters.AddWithValue("@org_id",   orgId);
            await using var r = await cmd.ExecuteReaderAsync(ct);
            // Returns null both for an unknown id and for a group in another org, so a caller
            // cannot tell the two apart.
            if (!await r.ReadAsync(ct)) return null;

            // MemberCount and both lists are placeholders here and are replaced by the with
            // expression at the end.
            detail = new GroupDetail(
                r.GetGuid(0),
                r.GetGuid(1),
                r.GetString(2),
                r.IsDBNull(3) ? null : r.GetString(3),
                r.GetString(4),
                r.IsDBNull(5) ? null : r.GetString(5),
                MemberCount:   0,
                Members:       [],
                RoleMappings:  [],
                r.GetFieldValue<DateTimeOffset>(6),
                r.GetFieldValue<DateTimeOffset>(7),
                r.IsDBNull(8) ? null : r.GetFieldValue<DateTimeOffset>(8));
        }

        // Fetch members
        var members = new List<GroupMemberSummary>();
        await using (var cmd = new NpgsqlCommand(
            """
            SELECT u.user_id, u.email, u.display_name, gm.added_by, gm.added_at
            FROM core.group_members gm
            JOIN core.users u ON u.user_id = gm.user_id
            WHERE gm.group_id = @group_id
            ORDER BY u.display_name
            """, conn))
        {
            // Filtered only by group_id, which is enough because the first query has already shown
            // this group belongs to orgId.
            cmd.Parameters.AddWithValue("@group_id", groupId);
            await using var r = await cmd.ExecuteReaderAsync(ct);
            while (await r.ReadAsync(ct))
                members.Add(new GroupMemberSummary(
                    r.GetGuid(0), r.GetString(1), r.GetString(2), r.GetString(3),
                    r.GetFieldValue<DateTimeOffset>(4)));
        }

        // Fetch role mappings
        var mappings = new List<GroupRoleMappingSummary>();
        await using (var cmd = new NpgsqlCommand(
            """
            SELECT grm.mapping_id, grm.role_id, rd.name, grm.scope
            FROM core.group_role_mappings grm
            JOIN core.role_definitions rd ON rd.role_id = grm.role_id
            WHERE grm.group_id = @group_id
            ORDER BY rd.name
            """, conn))
        {
            cmd.Parameters.AddWithValue("@group_id", groupId);
            await using var r = await cmd.ExecuteReaderAsync(ct);
            while (await r.ReadAsync(ct))
                mappings.Add(new GroupRoleMappingSummary(
                    r.GetGuid(0), r.GetGuid(1), r.GetString(2),
                    r.IsDBNull(3) ? null : r.GetString(3)));
        }

        // detail is non-null here because the method returns early when no group row is found.
        // MemberCount is set to the size of the loaded member list.
        return detail with
        {
            MemberCount  = members.Count,
            Members      = members,
            RoleMappings = mappings,
        };
    }

    // ── Create ───────────────────────────────────────────────────────────────

    public async Task<Guid> CreateGroupAsync(
        Guid orgId, Guid createdByUserId, CreateGroupRequest request, CancellationToken ct = default)
    {
        await using var conn = await _db.OpenConnectionAsync(ct);
        // When the creator is not a user of orgId, the SELECT yields no row, nothing is inserted,
        // and RETURNING produces nothing for ExecuteScalarAsync.
        await using var cmd  = new NpgsqlCommand(
            """
            INSERT INTO core.groups (org_id, name, description, source, created_by_user_id)
            SELECT @org_id, @name, @description, @source, u.user_id
            FROM core.users u
            WHERE u.user_id = @created_by_user_id AND u.org_id = @org_id
            RETURNING group_id
            """, conn);
        cmd.Parameters.AddWithValue("@org_id",      orgId);
        cmd.Parameters.AddWithValue("@name",        request.Name);
        // A null description is sent as DBNull so the column is stored as SQL NULL.
        cmd.Parameters.AddWithValue("@description", request.Description ?? (object)DBNull.Value);
        cmd.Parameters.AddWithValue("@source",      request.Source);
        cmd.Parameters.AddWithValue("@created_by_user_id", createdByUserId);

        var result = await cmd.ExecuteScalarAsync(ct);
        // A null scalar means no row was inserted, which is reported as an exception instead of an
        // empty Guid.
        return result is Guid id
            ? id
            : throw new InvalidOperationException("Group creator is unavailable in the requested organization.");
    }

    // ── Update ───────────────────────────────────────────────────────────────

    public async Task<bool> UpdateGroupAsync(
        Guid groupId, Guid orgId, UpdateGroupRequest request, CancellationToken ct = default)
    {
        await using var conn = await _db.OpenConnectionAsync(ct);
        // A null Name keeps the stored name through COALESCE. Description needs the separate
        // @desc_set flag because null means "leave unchanged", so a null description never clears
        // the column. For example, Name null and Description "x" keep the name, set the
        // description to "x" and refresh updated_at.
        await using var cmd  = new NpgsqlCommand(
            """
            UPDATE core.groups
            SET name        = COALESCE(@name, name),
                description = CASE WHEN @desc_set THEN @description ELSE description END,
                updated_at  = now()
            WHERE group_id = @group_id AND org_id = @org_id
            """, conn);
        cmd.Parameters.AddWithValue("@group_id",    groupId);
        cmd.Parameters.AddWithValue("@org_id",      orgId);
        cmd.Parameters.AddWithValue("@name",        request.Name ?? (object)DBNull.Value);
        cmd.Parameters.AddWithValue("@desc_set",    request.Description is not null);
        cmd.Parameters.AddWithValue("@description", request.Description ?? (object)DBNull.Value);

        var rows = await cmd.ExecuteNonQueryAsync(ct);
        // False when no group with this id exists in orgId.
        return rows > 0;
    }

    // ── Delete ───────────────────────────────────────────────────────────────

    public async Task<bool> DeleteGroupAsync(Guid groupId, Guid orgId, CancellationToken ct = default)
    {
        await using var conn = await _db.OpenConnectionAsync(ct);

        // Guard: refuse deletion if active group role mappings exist
        await using (var check = new NpgsqlCommand(
            "SELECT COUNT(*) FROM core.group_role_mappings WHERE group_id = @group_id AND org_id = @org_id", conn))
        {
            check.Parameters.AddWithValue("@group_id", groupId);
            check.Parameters.AddWithValue("@org_id", orgId);
            // COUNT(*) comes back as a long; the ?? 0L covers a null scalar.
            var mappingCount = (long)(await check.ExecuteScalarAsync(ct) ?? 0L);
            // Throws instead of returning false so callers can tell "has mappings" from "not
            // found". An unknown group counts 0 mappings and reaches the DELETE, which then
            // returns false.
            if (mappingCount > 0)
                throw new InvalidOperationException(
                    "CG-GRP-ERR-001: Cannot delete a group that has active role mappings. Remove all role mappings first.");
        }

        await using var cmd = new NpgsqlCommand(
            "DELETE FROM core.groups WHERE group_id = @group_id AND org_id = @org_id", conn);
        cmd.Parameters.AddWithValue("@group_id", groupId);
        cmd.Parameters.AddWithValue("@org_id",   orgId);

        var rows = await cmd.ExecuteNonQueryAsync(ct);
        // False when no group matched in orgId.
        return rows > 0;
    }

    // ── Add member ───────────────────────────────────────────────────────────

    public async Task<bool> AddMemberAsync(
        Guid groupId, Guid orgId, Guid userId, string addedBy = "admin", CancellationToken ct = default)
    {
        await using var conn = await _db.OpenConnectionAsync(ct);
        // The join requires the user to share the group's org, and the group must be in orgId;
        // otherwise no row is inserted and the method returns false. On a duplicate membership,
        // the DO UPDATE rewrites added_by with its own value, so the existing row counts as
        // affected. Adding the same user twice therefore returns true both times and keeps the
        // first added_by.
        await using var cmd  = new NpgsqlCommand(
            """
            INSERT INTO core.group_members (group_id, org_id, user_id, added_by)
            SELECT g.group_id, g.org_id, u.user_id, @added_by
            FROM core.groups g
            JOIN core.users u ON u.org_id = g.org_id
            WHERE g.group_id = @group_id AND g.org_id = @org_id AND u.user_id = @user_id
            ON CONFLICT (group_id, user_id) DO UPDATE
            SET added_by = core.group_members.added_by
            WHERE core.group_members.org_id = EXCLUDED.org_id
            """, conn);
        cmd.Parameters.AddWithValue("@group_id", groupId);
        cmd.Parameters.AddWithValue("@org_id",   orgId);
        cmd.Parameters.AddWithValue("@user_id",  userId);
        cmd.Parameters.AddWithValue("@added_by", addedBy);

        var rows = await cmd.ExecuteNonQueryAsync(ct);
        // True for a new or already existing membership in the org.
        return rows > 0;
    }

    // ── Remove member ────────────────────────────────────────────────────────

    public async Task<bool> RemoveMemberAsync(Guid groupId, Guid orgId, Guid userId, CancellationToken ct = default)
    {
        await using var conn = await _db.OpenConnectionAsync(ct);
        // All three keys must match, so a membership under another org or another group is left
        // untouched.
        await using var cmd  = new NpgsqlCommand(
            """
            DELETE FROM core.group_members WHERE group_id = @group_id AND user_id = @user_id
            AND org_id = @org_id
            """, conn);
        cmd.Parameters.AddWithValue("@group_id", groupId);
        cmd.Parameters.AddWithValue("@user_id",  userId);
        cmd.Parameters.AddWithValue("@org_id",   orgId);

        var rows = await cmd.ExecuteNonQueryAsync(ct);
        // False when the user was not a member.
        return rows > 0;
    }

    // ── Role mappings ────────────────────────────────────────────────────────

    public async Task<Guid> AddRoleMappingAsync(
        Guid groupId, Guid orgId, AddGroupRoleMappingRequest request, CancellationToken ct = default)
    {
        await using var conn = await _db.OpenConnectionAsync(ct);
        // The role may be one defined by the group's org or a built-in role with no org. When a
        // conflict occurs, the DO UPDATE sets scope to the value it already has, so RETURNING
        // yields the existing mapping_id and repeated calls return the same id.
        await using var cmd  = new NpgsqlCommand(
            """
            INSERT INTO core.group_role_mappings (group_id, org_id, role_id, scope)
            SELECT g.group_id, g.org_id, r.role_id, @scope
            FROM core.groups g
            JOIN core.role_definitions r ON r.org_id = g.org_id
                OR (r.org_id IS NULL AND r.is_built_in)
            WHERE g.group_id = @group_id AND g.org_id = @org_id AND r.role_id = @role_id
            ON CONFLICT (group_id, role_id, scope) DO UPDATE SET scope = EXCLUDED.scope
            WHERE core.group_role_mappings.org_id = EXCLUDED.org_id
            RETURNING mapping_id
            """, conn);
        cmd.Parameters.AddWithValue("@group_id", groupId);
        cmd.Parameters.AddWithValue("@org_id",   orgId);
        cmd.Parameters.AddWithValue("@role_id",  request.RoleId);
        cmd.Parameters.AddWithValue("@scope",    request.Scope ?? (object)DBNull.Value);

        var result = await cmd.ExecuteScalarAsync(ct);
        // A null scalar means the group is not in orgId or the role is neither the org's own nor
        // built-in.
        return result is Guid mappingId
            ? mappingId
            : throw new InvalidOperationException("Group or role is unavailable in the requested organization.");
    }

    /// <summary>
    /// Takes groupId as well as mappingId, so a mapping id paired with the wrong group deletes
    /// nothing.
    /// </summary>
    public async Task<bool> RemoveRoleMappingAsync(Guid groupId, Guid mappingId, Guid orgId, CancellationToken ct = default)
    {
        await using var conn = await _db.OpenConnectionAsync(ct);
        // A mapping is deleted only under its own group within the org.
        await using var cmd  = new NpgsqlCommand(
            "DELETE FROM core.group_role_mappings WHERE mapping_id = @mapping_id AND group_id = @group_id AND org_id = @org_id", conn);
        cmd.Parameters.AddWithValue("@mapping_id", mappingId);
        cmd.Parameters.AddWithValue("@group_id", groupId);
        cmd.Parameters.AddWithValue("@org_id", orgId);

        var rows = await cmd.ExecuteNonQueryAsync(ct);
        // False when no mapping matched all three keys.
        return rows > 0;
    }
}
