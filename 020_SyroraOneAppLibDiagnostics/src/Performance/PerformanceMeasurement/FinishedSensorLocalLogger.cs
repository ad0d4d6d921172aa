using System.Reactive.Disposables;
using System.Text;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts.Enums;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;

namespace Syrora.OneApp.Lib.Diagnostics.Performance.PerformanceMeasurement;

/// <summary>
/// Logs finished performance sensors locally only if debug level is enabled.
/// </summary>
/// <param name="tracker">The publisher of finished sensors.</param>
/// <param name="logger">The logger instance typed with the class.</param>
public sealed class FinishedSensorLocalLogger(IFinishedPerformanceSensorTracker tracker, IAppLogger<FinishedSensorLocalLogger> logger) : IAppStartService, IDisposable
{
    private IDisposable? _subscription;
    
    /// <inheritdoc />
    public void Dispose()
    {
        _subscription?.Dispose();
    }
    
    /// <inheritdoc cref="IAppStartService.Start"/>
    public void Start()
    {
        // Checked once at start; enabling debug later does not subscribe.
        if (logger.IsLevelEnabled(LogLevel.Debug))
        {
            _subscription = tracker.Subscribe(LogFinishedSensorLocally);
        }
    }
    
    private void LogFinishedSensorLocally(IFinishedPerformanceSensor sensor)
    {
        var sb = new StringBuilder($"[PERFORMANCE][{sensor.OperationName}][{sensor.Id:D}] Total time: {sensor.FinalTime:G}");
        if (sensor.Steps.Any())
        {
            // AppendLine here follows the header text on the same line, so "STEPS:" is not on its
            // own line.
            sb.AppendLine("  STEPS:");
            sensor.Steps.ForEach(step => sb.AppendLine($"    [{step.Name}][{step.FollowingExecutionMode:G}] - {step.Time:G}"));
        }
        
        logger.Debug(sb.ToString());
    }
}
