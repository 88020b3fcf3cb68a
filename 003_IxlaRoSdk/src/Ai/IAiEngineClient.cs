/*
 * Declares an AI engine client that analyzes requests, writes a summary from a text context, and
 * returns remediation suggestions for an error code and its context.
 */
namespace IxlaRo.Sdk.Ai;

public interface IAiEngineClient
{
    Task<AiAnalysisResult> AnalyzeAsync(AiAnalysisRequest request, CancellationToken ct);
    Task<string> GenerateSummaryAsync(string context, CancellationToken ct);
    Task<IReadOnlyList<RemediationSuggestion>> GetRemediationsAsync(string errorCode, string errorContext, CancellationToken ct);
}
