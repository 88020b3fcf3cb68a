/*
 * Implements user storage with parameterized SQL against the core schema. Every query and update
 * is filtered by both user and org ID, so a row from another org behaves as if it does not exist.
 * GetUserAsync reads the user row, closes it, then fetches role names in a second query and
 * attaches them to the record. Deletion only marks the user inactive, and listing does not filter
 * on is_active.
 */
using System.Data;
using IxlaRo.Identity.Users;
using Npgsql;

namespace IxlaRo.Identity.Users;

/// <summary>
/// Postgres-backed implementation of <see cref="IUserService"/>.
/// Operates against <c>core.users</c> and <c>core.role_assignments</c>
/// in the IxlaRo orgs database, scoped by <c>org_id</c> from the JWT claim.
/// </summary>
public sealed class PostgresUserService : IUserService
{
    private readonly NpgsqlDataSource _db;

    public PostgresUserService(NpgsqlDataSource db) => _db = db;

    public async Task<IReadOnlyList<UserSummary>> ListUsersAsync(
        Guid orgId, CancellationToken ct = default)
    {
        // Parameters are positional ($1, $2, …). The unnamed AddWithValue calls bind in call
        // order, so that order must match the SQL.
        await using var cmd = _db.CreateCommand("""
            SELECT u.user_id, u.org_id, u.external_id, u.email, u.display_name,
                   u.is_active, u.created_at, u.last_login_at
            FROM core.users u
            WHERE u.org_id = $1
            ORDER BY u.display_name
            """);
        cmd.Parameters.AddWithValue(orgId);

        await using var reader = await cmd.ExecuteReaderAsync(ct);
        var list = new List<UserSummary>();
        while (await reader.ReadAsync(ct))
            list.Add(MapSummary(reader));
        // An org with no users returns an empty list.
        return list;
    }

    public async Task<UserDetail?> GetUserAsync(
        Guid userId, Guid orgId, CancellationToken ct = default)
    {
        await using var cmd = _db.CreateCommand("""
            SELECT u.user_id, u.org_id, u.external_id, u.email, u.display_name,
                   u.is_active, u.created_at, u.updated_at, u.last_login_at
            FROM core.users u
            WHERE u.user_id = $1 AND u.org_id = $2
            """);
        cmd.Parameters.AddWithValue(userId);
        cmd.Parameters.AddWithValue(orgId);

        await using var reader = await cmd.ExecuteReaderAsync(ct);
        // No row means the user does not exist or belongs to another org, and both cases return
        // null.
        if (!await reader.ReadAsync(ct)) return null;
        var detail = MapDetailRow(reader);
        // The first result set is closed before GetRolesAsync issues its own command.
        await reader.CloseAsync();

        var roles = await GetRolesAsync(userId, orgId, ct);
        // The record is copied with the roles filled in, which replaces the empty list set by
        // MapDetailRow.
        return detail with { Roles = roles };
    }

    public async Task<Guid> CreateUserAsync(
        CreateUserRequest req, CancellationToken ct = default)
    {
        // The ID is generated here and returned without reading it back. is_active and the
        // timestamps are not inserted, so the table's defaults supply them.
        var id = Guid.NewGuid();

        await using var cmd = _db.CreateCommand("""
            INSERT INTO core.users (user_id, org_id, external_id, email, display_name)
            VALUES ($1, $2, $3, $4, $5)
            """);

        cmd.Parameters.AddWithValue(id);
        cmd.Parameters.AddWithValue(req.OrgId);
        cmd.Parameters.AddWithValue(req.ExternalId);
        cmd.Parameters.AddWithValue(req.Email);
        cmd.Parameters.AddWithValue(req.DisplayName);

        await cmd.ExecuteNonQueryAsync(ct);
        return id;
    }

    public async Task<bool> UpdateUserAsync(
        Guid userId, Guid orgId, UpdateUserRequest req,
        CancellationToken ct = default)
    {
        // COALESCE keeps a column's value when its parameter is null. For example, DisplayName
        // "Ana" with IsActive null renames the user and leaves the active flag unchanged.
        // updated_at changes on every matching call.
        await using var cmd = _db.CreateCommand("""
            UPDATE core.users
            SET display_name = COALESCE($3, display_name),
                is_active    = COALESCE($4, is_active),
                updated_at   = now()
            WHERE user_id = $1 AND org_id = $2
            """);

        cmd.Parameters.AddWithValue(userId);
        cmd.Parameters.AddWithValue(orgId);
        // Null maps to DBNull so the SQL parameter is NULL. The object cast gives both sides of ??
        // the same type.
        cmd.Parameters.AddWithValue(req.DisplayName ?? (object)DBNull.Value);
        cmd.Parameters.AddWithValue(req.IsActive ?? (object)DBNull.Value);

        var rows = await cmd.ExecuteNonQueryAsync(ct);
        // Zero rows means no user with that ID in that org.
        return rows > 0;
    }

    public async Task<bool> DeleteUserAsync(
        Guid userId, Guid orgId, CancellationToken ct = default)
    {
        // Soft delete: the row and its role assignments stay in place. A repeated call still
        // matches the row and returns true.
        await using var cmd = _db.CreateCommand("""
            UPDATE core.users SET is_active = false, updated_at = now()
            WHERE user_id = $1 AND org_id = $2
            """);

        cmd.Parameters.AddWithValue(userId);
        cmd.Parameters.AddWithValue(orgId);

        var rows = await cmd.ExecuteNonQueryAsync(ct);
        return rows > 0;
    }

    // ── Helpers ────────────────────────────────────────────────────────────────

    private async Task<IReadOnlyList<string>> GetRolesAsync(
        Guid userId, Guid orgId, CancellationToken ct)
    {
        // Roles come back sorted by name, and a user with no assignments gets an empty list.
        await using var cmd = _db.CreateCommand("""
            SELECT rd.name
            FROM core.role_assignments ra
            JOIN core.role_definitions rd ON rd.role_id = ra.role_id
            WHERE ra.user_id = $1 AND ra.org_id = $2
            ORDER BY rd.name
            """);
        cmd.Parameters.AddWithValue(userId);
        cmd.Parameters.AddWithValue(orgId);

        await using var reader = await cmd.ExecuteReaderAsync(ct);
        var roles = new List<string>();
        while (await reader.ReadAsync(ct))
            roles.Add(reader.GetString(0));
        return roles;
    }

    /// <summary>
    /// The ordinals follow the SELECT column order in ListUsersAsync, so reordering those columns
    /// means updating these indexes.
    /// </summary>
    private static UserSummary MapSummary(NpgsqlDataReader r) => new(
        UserId:      r.GetGuid(0),
        OrgId:       r.GetGuid(1),
        ExternalId:  r.GetString(2),
        Email:       r.GetString(3),
        DisplayName: r.GetString(4),
        IsActive:    r.GetBoolean(5),
        CreatedAt:   r.GetFieldValue<DateTimeOffset>(6),
        LastLoginAt: r.IsDBNull(7) ? null : r.GetFieldValue<DateTimeOffset>(7)
    );

    /// <summary>
    /// The ordinals follow GetUserAsync's SELECT, where updated_at sits at 7 and last_login_at at
    /// 8. Roles starts empty and is filled afterwards.
    /// </summary>
    private static UserDetail MapDetailRow(NpgsqlDataReader r) => new(
        UserId:      r.GetGuid(0),
        OrgId:       r.GetGuid(1),
        ExternalId:  r.GetString(2),
        Email:       r.GetString(3),
        DisplayName: r.GetString(4),
        IsActive:    r.GetBoolean(5),
        CreatedAt:   r.GetFieldValue<DateTimeOffset>(6),
        UpdatedAt:   r.GetFieldValue<DateTimeOffset>(7),
        LastLoginAt: r.IsDBNull(8) ? null : r.GetFieldValue<DateTimeOffset>(8),
        Roles:       []
    );
}
