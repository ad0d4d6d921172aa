/*
 * Contract for supplying extra telemetry entries as string key-value pairs.
 */
using System.Collections.Generic;

namespace Syrora.OneApp.Lib.LogPoints.Contracts.Telemetry;

public interface ITelemetryDataProvider
{
    public Dictionary<string, string> AdditionalTelemetryData { get; }
}
