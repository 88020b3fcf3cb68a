using System;
using System.Collections.Generic;

namespace IxlaRo.Sdk.Config;

/// <summary>
/// Resolved view of a single config-store entry. Mirrors the row in
/// <c>sim_config_snapshots</c> exactly so callers can populate a snapshot
/// without going through the storage entity.
/// </summary>
public sealed record ConfigValue(
    string ScopeId,
    string Key,
    string? Value,
    string SetBy,
    DateTimeOffset SetAt,
    bool IsSecret,
    string? ProvidedByScopeId);

/// <summary>
/// One row from the <c>sim_config_registry</c> manifest: what a configurable
/// variable means, where it's grouped, and what it defaults to when not set.
/// </summary>
public sealed record ConfigVariable(
    string Key,
    string? Description,
    string? Group,
    string? DefaultValue,
    bool IsRequired,
    bool IsSecret,
    string OwningModule);

/// <summary>
/// A point-in-time capture of a project's config — backs the per-project
/// save/restore endpoints.
/// </summary>
public sealed record ConfigSnapshot(
    string SnapshotId,
    string ScopeId,
    string? Label,
    DateTimeOffset CapturedAt,
    IReadOnlyDictionary<string, ConfigValue> Variables);
