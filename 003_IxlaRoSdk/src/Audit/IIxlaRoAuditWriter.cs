/*
 * Declares a single asynchronous write of one audit entry; the cancellation token is optional.
 */
namespace IxlaRo.Sdk.Audit;

public interface IIxlaRoAuditWriter
{
    Task WriteAsync(AuditEntry entry, CancellationToken ct = default);
}
