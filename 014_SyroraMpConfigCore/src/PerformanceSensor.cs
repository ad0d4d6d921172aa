using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Extensions.Logging;
using static System.FormattableString;

namespace Syrora.MpConfig.Core;

/// <summary>
/// The performance sensor is a class that creates log entries to
/// indicate when a certain point in code starts and when it ends.
/// </summary>
public class PerformanceSensor : IDisposable
{
    /// <summary>
    /// The name of the sensor.
    /// </summary>
    public string SensorName { get; }
    private readonly string description;
    private readonly bool isEnabled;
    private readonly Stopwatch stopwatch;
    private readonly long frequency = Stopwatch.Frequency;
    private readonly ILogger logging;

    public PerformanceSensor(ILogger logging, Dictionary<string, bool> performanceSensorEnabling,
        string sensorName, string description = null)
    {
        // A sensor name missing from the map counts as disabled. A disabled sensor stores nothing
        // and logs nothing.
        this.isEnabled = performanceSensorEnabling.TryGetValue(sensorName, out var isSensorActive) && isSensorActive;
        if (!this.isEnabled)
        {
            return;
        }

        this.logging = logging;
        this.SensorName = sensorName;
        this.description = description;
        this.logging.LogDebug(Invariant($"[{this.SensorName}][{this.description}][START]"));
        this.stopwatch = Stopwatch.StartNew();
    }

    /// <summary>
    /// Creates log entries to other log files. When being disposed the sensor will
    /// create the 'END' entry with its elapsed time.
    /// </summary>
    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }
    
    protected virtual void Dispose(bool disposed)
    {
        // A disabled sensor never started a stopwatch, so returning early avoids a null stopwatch.
        if (!this.isEnabled)
        {
            return;
        }
        
        // Stops watch.
        this.stopwatch.Stop();
        var ticks = this.stopwatch.ElapsedTicks;
        // Ticks are converted to whole milliseconds. Example: 5,000,000 ticks at 10,000,000 ticks
        // per second gives 500.
        var time = Math.Round((double)ticks / this.frequency * 1000);

        // Logs the result.
        this.logging.LogDebug(Invariant($"[{this.SensorName}][{this.description}][END][MS:{time}][TICKS:{ticks}]"));
    }
}
