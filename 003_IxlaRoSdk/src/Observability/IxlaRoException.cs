using System.Text.RegularExpressions;

namespace IxlaRo.Sdk.Observability;

/// <summary>
/// Base exception for all IxlaRo platform errors. Every exception is
/// correlatable via the <see cref="ErrorCode"/> which follows the pattern
/// CG-{COMPONENT}-{SEVERITY}-{NNNN}.
/// </summary>
public class IxlaRoException : Exception
{
    /// <summary>
    /// Machine-readable error code. Always matches
    /// <c>^CG-[A-Z][A-Z0-9]+-(?:[A-Z][A-Z0-9]+-)?\d{4}$</c>.
    /// </summary>
    public string ErrorCode { get; }

    /// <summary>
    /// A code matches with or without the middle segment, so "CG-MOD-7001" and "CG-MOD-ERR-7001"
    /// both pass, while "CG-mod-7001" and "CG-MOD-701" fail.
    /// </summary>
    private static readonly Regex ErrorCodePattern = new(
        @"^CG-[A-Z][A-Z0-9]+-(?:[A-Z][A-Z0-9]+-)?\d{4}$",
        RegexOptions.Compiled);

    /// <summary>
    /// Creates a new IxlaRo exception with the specified error code and message.
    /// </summary>
    /// <param name="errorCode">
    /// Machine-readable error code. Must match CG-COMPONENT-SEVERITY format.
    /// </param>
    /// <param name="message">Human-readable error description.</param>
    /// <exception cref="ArgumentException">When <paramref name="errorCode"/> is empty or malformed.</exception>
    public IxlaRoException(string errorCode, string message) : base(message)
    {
        // Validation runs before the code is assigned, so an instance never holds a malformed
        // code; a bad code throws ArgumentException instead of creating the exception.
        ValidateErrorCode(errorCode);
        ErrorCode = errorCode;
    }

    /// <summary>
    /// Creates a new IxlaRo exception wrapping an inner cause.
    /// </summary>
    /// <param name="errorCode">
    /// Machine-readable error code. Must match CG-COMPONENT-SEVERITY format.
    /// </param>
    /// <param name="message">Human-readable error description.</param>
    /// <param name="innerException">The underlying exception that caused this one.</param>
    /// <exception cref="ArgumentException">When <paramref name="errorCode"/> is empty or malformed.</exception>
    public IxlaRoException(string errorCode, string message, Exception innerException)
        : base(message, innerException)
    {
        // This mirrors the first constructor, so wrapped and unwrapped exceptions follow the same
        // code rule.
        ValidateErrorCode(errorCode);
        ErrorCode = errorCode;
    }

    private static void ValidateErrorCode(string errorCode)
    {
        // Null and whitespace are rejected first, so the regex never gets a null input and blank
        // codes get their own message.
        if (string.IsNullOrWhiteSpace(errorCode))
        {
            throw new ArgumentException("Error code must not be null or empty.", nameof(errorCode));
        }

        if (!ErrorCodePattern.IsMatch(errorCode))
        {
            throw new ArgumentException(
                $"Error code '{errorCode}' does not match the required CG-COMPONENT-SEVERITY-NNNN format.",
                nameof(errorCode));
        }
    }
}
