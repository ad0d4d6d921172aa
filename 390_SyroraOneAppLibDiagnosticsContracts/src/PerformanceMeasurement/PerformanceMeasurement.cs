namespace Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;

/// <summary>
/// Starts and finds the running time measurements of named operations.
/// </summary>
public interface IPerformanceMeasurementService
{
    IPerformanceSensor StartMeasurement(string operationName, TimeSpan? initialMeasurement = default);

    IPerformanceSensor StartOrContinueMeasurement(string operationName, Guid operationId = default, TimeSpan? initialMeasurement = default);

    IPerformanceSensor? ContinueMeasurement(string operationName, Guid operationId = default);
}

/// <summary>
/// A running measurement: steps are recorded until it is finished.
/// </summary>
public interface IPerformanceSensor : IDisposable
{
    Guid Id { get; }

    string OperationName { get; }

    /// <returns>The sensor, or null when it is already finished.</returns>
    IPerformanceSensor? RecordStep(string stepName, SensorExecutionMode followingExecutionMode = SensorExecutionMode.Sequential);

    void Finish();
}

/// <summary>
/// A finished measurement with its total time and steps.
/// </summary>
public interface IFinishedPerformanceSensor
{
    Guid Id { get; }

    string OperationName { get; }

    IReadOnlyList<SensorStep> Steps { get; }

    TimeSpan FinalTime { get; }
}

/// <summary>
/// Every finished measurement, as it finishes.
/// </summary>
public interface IFinishedPerformanceSensorTracker : IObservable<IFinishedPerformanceSensor>
{
}

/// <summary>
/// How the work after a step runs.
/// </summary>
public enum SensorExecutionMode
{
    Sequential,
    Parallel,
    Concurrent,
    OneOff,
    Background
}

/// <param name="Name">The step's name.</param>
/// <param name="Time">The time since the measurement started.</param>
/// <param name="FollowingExecutionMode">How the work after this step runs.</param>
public sealed record SensorStep(string Name, TimeSpan Time, SensorExecutionMode FollowingExecutionMode = SensorExecutionMode.Sequential);

public enum ApplicationStartType
{
    Cold,
    ColdPrewarmed,
    Warm,
    Hot
}

/// <summary>
/// Records how the application started, from the times of its points of interest.
/// </summary>
public interface IApplicationStartMeasurementService
{
    void RegisterApplicationStart(ApplicationStartType startType, IDictionary<string, TimeSpan> pointsOfInterest);
}
