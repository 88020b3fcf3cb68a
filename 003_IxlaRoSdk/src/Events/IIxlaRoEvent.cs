/*
 * Declares the id, timestamp, source module id and organization id that every event type exposes.
 */
namespace IxlaRo.Sdk.Events;

public interface IIxlaRoEvent
{
    Guid EventId { get; }
    DateTimeOffset OccurredAt { get; }
    string SourceModuleId { get; }
    string OrgId { get; }
}
