/*
 * Reports each finished performance sensor as an application performance event. The event carries
 * the operation name, the total time in milliseconds, and one step per sensor step. Sensor
 * execution modes are translated to the logging model's modes.
 */
using System;
using System.Linq;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.MobileDevice;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.MobileDevice.Models;

namespace Syrora.OneApp.Module.Startup.Core.Performance;

public sealed class ApplicationPerformanceLogger : IAppStartService, IDisposable
{
    private readonly IFinishedPerformanceSensorTracker tracker;
    private readonly IMobileDeviceEventLogger eventLogger;
    /// <summary>
    /// Subscription to the tracker, created in Start and released in Dispose.
    /// </summary>
    private IDisposable? _subscription;

    public ApplicationPerformanceLogger(
        IFinishedPerformanceSensorTracker tracker,
        IMobileDeviceEventLogger eventLogger)
    {
        this.tracker = tracker;
        this.eventLogger = eventLogger;
    }

    public void Dispose()
    {
        _subscription?.Dispose();
    }

    public void Start()
    {
        _subscription = tracker.Subscribe(LogSensor);
    }

    private void LogSensor(IFinishedPerformanceSensor sensor)
    {
        // Steps keep the sensor's order. Times use TotalMilliseconds, a fractional double, so a
        // 1.5 ms step is sent as 1.5.
        var steps = sensor.Steps.Select(x =>
        {
            var step = new PerformanceStep(x.Name, x.Time.TotalMilliseconds, MapExecutionMode(x.FollowingExecutionMode));
            return step;
        })
            .ToArray();
        // The final time is sent in the same unit as the steps.
        eventLogger.SendApplicationPerformanceEvent(sensor.OperationName, sensor.FinalTime.TotalMilliseconds, steps);
    }

    private static ExecutionMode MapExecutionMode(SensorExecutionMode sensorExecutionMode)
    {
        // Any mode other than Concurrent or Parallel, including values not listed here, maps to
        // Sequential.
        return sensorExecutionMode switch
        {
            SensorExecutionMode.Concurrent => ExecutionMode.Concurrent,
            SensorExecutionMode.Parallel => ExecutionMode.Parallel,
            _ => ExecutionMode.Sequential
        };
    }
}
