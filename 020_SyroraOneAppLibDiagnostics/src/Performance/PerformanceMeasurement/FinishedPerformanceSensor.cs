using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;

namespace Syrora.OneApp.Lib.Diagnostics.Performance.PerformanceMeasurement;

/// <summary>
/// Represents the finished performance sensor containing information about the measured operation and its steps.
/// </summary>
public sealed class FinishedPerformanceSensor : IFinishedPerformanceSensor
{
    /// <summary>
    /// Initializes a new instance of the <see cref="FinishedPerformanceSensor"/> class.
    /// </summary>
    /// <param name="id">The ID of the sensor.</param>
    /// <param name="operationName">The name of the operation being measured.</param>
    /// <param name="finalTime">The total time taken to complete the operation.</param>
    /// <param name="steps">The steps taken during the measured operation.</param>
    public FinishedPerformanceSensor(Guid id, string operationName, TimeSpan finalTime, IReadOnlyList<SensorStep> steps)
    {
        Id = id;
        OperationName = operationName;
        FinalTime = finalTime;
        // The list is stored as given, not copied; a caller still holding it can change the steps
        // seen here.
        Steps = steps;
    }

    /// <summary>
    /// Gets the unique identifier for this sensor.
    /// </summary>
    public Guid Id { get; }

    /// <summary>
    /// Gets the name of the operation being measured.
    /// </summary>
    public string OperationName { get; }

    /// <summary>
    /// Gets the measured steps of the operation.
    /// </summary>
    public IReadOnlyList<SensorStep> Steps { get; }

    /// <summary>
    /// Gets the total time taken to complete the operation.
    /// </summary>
    public TimeSpan FinalTime { get; }
}
