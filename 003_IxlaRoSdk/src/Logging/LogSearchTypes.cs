namespace IxlaRo.Sdk.Logging;

/// <summary>
/// A search over stored log entries.
/// </summary>
public sealed record LogSearchQuery(string Query);

/// <summary>
/// The entries that a <see cref="LogSearchQuery"/> matched.
/// </summary>
public sealed record LogSearchResult(IReadOnlyList<LogEntry> Entries);

/// <summary>
/// Selects the entries that a tail streams as they arrive.
/// </summary>
public sealed record LogTailQuery(string Query);
