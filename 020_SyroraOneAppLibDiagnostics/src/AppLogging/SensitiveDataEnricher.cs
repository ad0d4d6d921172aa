/*
 * Serilog enricher that runs each injected masker over every event. Each masker chooses property
 * names to match and replaces their rendered values with masked scalar values. Maskers run in
 * order, so a later masker sees values already changed by an earlier one.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Serilog.Core;
using Serilog.Events;

namespace Syrora.OneApp.Lib.Diagnostics.AppLogging;

internal sealed class SensitiveDataEnricher : ILogEventEnricher
{
    private IEnumerable<ILogSensitiveDataMasker> _maskers;

    public SensitiveDataEnricher(IEnumerable<ILogSensitiveDataMasker> maskers)
    {
        _maskers = maskers;
    }
    
    public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
    {
        foreach (var masker in _maskers)
        {
            var propertiesToProcess = logEvent.Properties.Where(x => masker.ShouldMatch(x.Key));
            foreach (var (key, value) in propertiesToProcess)
            {
                // The value is rendered to text before masking, so the replaced property is always
                // a plain scalar string, whatever its original structure.
                var maskedValue = masker.ProcessProperty(value.ToString());
                logEvent.AddOrUpdateProperty(new LogEventProperty(key, new ScalarValue(maskedValue)));
            }
        }
    }
}
