/*
 * Times one operation with a stopwatch and collects named steps until Finish or Dispose. A lock
 * serializes recording steps and finishing. Finishing builds the result, hands it to the finish
 * callback and then disposes. Disposing notifies the dispose callback so the owner can drop the
 * sensor.
 */
using System.Diagnostics;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;

namespace Syrora.OneApp.Lib.Diagnostics.Performance.PerformanceMeasurement;

internal sealed class PerformanceSensor : IPerformanceSensor, IDisposable
{
    private bool _disposed;
    private readonly object _locker;

    private readonly List<SensorStep> _steps;
    private readonly Action<IFinishedPerformanceSensor> _finishCallback;
    private readonly Action<string, Guid> _disposeCallback;
    private readonly Stopwatch _stopwatch;
    /// <summary>
    /// Added to every recorded time, so time spent before the sensor existed still counts. Example:
    /// an offset of 300 ms plus 50 ms on the stopwatch gives 350 ms.
    /// </summary>
    private readonly TimeSpan _timeOffset;

    private PerformanceSensor(Guid id, string operationName, Action<IFinishedPerformanceSensor> finishCallback, Action<string, Guid> disposeCallback, Stopwatch stopwatch, TimeSpan? timeOffset = null)
    {
        Id = id;
        OperationName = operationName;
        _finishCallback = finishCallback;
        _disposeCallback = disposeCallback;
        _stopwatch = stopwatch;
        _steps = [];
        _disposed = false;
        _locker = new object();
        _timeOffset = timeOffset ?? TimeSpan.Zero;
    }

    public Guid Id { get; }
    public string OperationName { get; }

    public static PerformanceSensor Start(string operationName, Guid id, Action<IFinishedPerformanceSensor> finishCallback, Action<string, Guid> disposeCallback, TimeSpan? initialMeasurement = default)
    {
        var stopWatch = new Stopwatch();
        var sensor = new PerformanceSensor(id, operationName, finishCallback, disposeCallback, stopWatch, initialMeasurement);
        // The stopwatch starts only after construction, so setup time is not measured.
        stopWatch.Start();
        
        if (initialMeasurement != null)
        {
            // Marks where the carried-in time ends; its recorded time is roughly the offset
            // itself.
            sensor.RecordStep("End of initial measurement");
        }
        
        return sensor;
    }

    public IPerformanceSensor? RecordStep(string stepName, SensorExecutionMode followingExecutionMode = SensorExecutionMode.Sequential)
    {
        lock (_locker)
        {
            if (_disposed)
            {
                // Null tells the caller the step was not recorded; otherwise the sensor is
                // returned for chaining.
                return null;
            }

            _steps.Add(new SensorStep(stepName, _stopwatch.Elapsed + _timeOffset, followingExecutionMode));
            return this;
        }
    }

    public void Finish()
    {
        lock (_locker)
        {
            if (_disposed)
            {
                return;
            }

            // The step list is passed as is. Disposing right after stops any further steps from
            // being added to it.
            var sensor = new FinishedPerformanceSensor(Id, OperationName, _stopwatch.Elapsed + _timeOffset, _steps);
            _finishCallback.Invoke(sensor);
            Dispose();
        }
    }

    public void Dispose()
    {
        // Repeat calls return early. Disposing without Finish discards the measurement without
        // publishing it.
        if (_disposed)
        {
            return;
        }
        
        _disposeCallback.Invoke(OperationName, Id);
        _disposed = true;
    }
}
