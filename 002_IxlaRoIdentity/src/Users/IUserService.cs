namespace IxlaRo.Identity.Users;

/// <summary>
/// Users of an org; every call is scoped by the caller's org id.
/// </summary>
public interface IUserService
{
    Task<IReadOnlyList<UserSummary>> ListUsersAsync(Guid orgId, CancellationToken ct = default);
    Task<UserDetail?> GetUserAsync(Guid userId, Guid orgId, CancellationToken ct = default);
    Task<Guid> CreateUserAsync(CreateUserRequest req, CancellationToken ct = default);
    Task<bool> UpdateUserAsync(Guid userId, Guid orgId, UpdateUserRequest req, CancellationToken ct = default);
    Task<bool> DeleteUserAsync(Guid userId, Guid orgId, CancellationToken ct = default);
}
