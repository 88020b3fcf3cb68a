/*
 * Declares a one-shot log search that returns a result, and tailing that yields entries as an
 * asynchronous stream.
 */
namespace IxlaRo.Sdk.Logging;

public interface ILogSearchBackend
{
    Task<LogSearchResult> SearchAsync(LogSearchQuery query, CancellationToken ct);
    System.Collections.Generic.IAsyncEnumerable<LogEntry> TailAsync(LogTailQuery query, CancellationToken ct);
}
