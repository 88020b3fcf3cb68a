/*
 * Declares synchronous recording of counters, gauges and histograms by name, each with optional
 * string tags; a counter defaults to an increment of one.
 */
namespace IxlaRo.Sdk.Metrics;

public interface IMetricsBackend
{
    void RecordCounter(string name, long value = 1, IReadOnlyDictionary<string, string>? tags = null);
    void RecordGauge(string name, double value, IReadOnlyDictionary<string, string>? tags = null);
    void RecordHistogram(string name, double value, IReadOnlyDictionary<string, string>? tags = null);
}
