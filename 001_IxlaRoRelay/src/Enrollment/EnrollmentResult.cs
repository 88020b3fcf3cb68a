/*
 * Immutable positional record pairing a relay identifier with a URL; instances compare by value.
 */
namespace IxlaRo.Relay.Enrollment;

public sealed record EnrollmentResult(
    string RelayId,
    string PaasUrl);
