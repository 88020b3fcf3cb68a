namespace IxlaRo.Identity.Groups;

/// <summary>
/// Groups of an org, their members and their role mappings; every call is scoped by the caller's
/// org id.
/// </summary>
public interface IGroupService
{
    Task<IReadOnlyList<GroupSummary>> ListGroupsAsync(Guid orgId, CancellationToken ct = default);
    Task<GroupDetail?> GetGroupAsync(Guid groupId, Guid orgId, CancellationToken ct = default);
    Task<Guid> CreateGroupAsync(Guid orgId, Guid createdByUserId, CreateGroupRequest request, CancellationToken ct = default);
    Task<bool> UpdateGroupAsync(Guid groupId, Guid orgId, UpdateGroupRequest request, CancellationToken ct = default);
    Task<bool> DeleteGroupAsync(Guid groupId, Guid orgId, CancellationToken ct = default);
    Task<bool> AddMemberAsync(Guid groupId, Guid orgId, Guid userId, string addedBy = "admin", CancellationToken ct = default);
    Task<bool> RemoveMemberAsync(Guid groupId, Guid orgId, Guid userId, CancellationToken ct = default);
    Task<Guid> AddRoleMappingAsync(Guid groupId, Guid orgId, AddGroupRoleMappingRequest request, CancellationToken ct = default);
    Task<bool> RemoveRoleMappingAsync(Guid groupId, Guid mappingId, Guid orgId, CancellationToken ct = default);
}
