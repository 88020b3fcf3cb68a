/*
 * Immutable record holding a relay's identifier, URL, display name and an enrollment timestamp
 * with offset.
 */
namespace IxlaRo.Relay.Enrollment;

public sealed record RelayIdentity(
    string RelayId,
    string PaasUrl,
    string DisplayName,
    DateTimeOffset EnrolledAtUtc);
