/*
 * Immutable records for an AI analysis exchange: an org-scoped request goes in, and a summary with
 * remediation suggestions comes out.
 */
using System.Collections.Generic;

namespace IxlaRo.Sdk.Ai;

/// <summary>
/// If Parameters is left out, it is null rather than an empty dictionary.
/// </summary>
public sealed record AiAnalysisRequest(
    string OrgId,
    string AnalysisType,
    string InputData,
    IReadOnlyDictionary<string, string>? Parameters = null);

public sealed record AiAnalysisResult(
    string Summary,
    float ConfidenceScore,
    IReadOnlyList<RemediationSuggestion> Suggestions,
    string ModelUsed);

public sealed record RemediationSuggestion(
    string Description,
    string ActionType,
    string RunbookUrl);
