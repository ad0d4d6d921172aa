/*
 * Creates performance sensors and keeps the unfinished ones in a concurrent map keyed by operation
 * name and ID, so later calls can find them again. Each sensor gets two callbacks from this
 * service. Finishing publishes the result through the shared publisher, and finishing or disposing
 * removes the sensor from the map.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;

namespace Syrora.OneApp.Lib.Diagnostics.Performance.PerformanceMeasurement;

/// <summary>
/// Handler class that handles starting, finishing and disposing the <see cref="PerformanceSensor"/>.
/// </summary>
public sealed class PerformanceMeasurementService : IPerformanceMeasurementService
{
    private readonly ConcurrentDictionary<string, IPerformanceSensor> _ongoingSensors;
    private readonly IFinishedPerformanceSensorPublisher _sensorPublisher;

    /// <summary>
    /// Initializes a new instance of the <see cref="PerformanceMeasurementService"/> class.
    /// </summary>
    /// <param name="sensorPublisher">The publisher of finished performance sensors.</param>
    public PerformanceMeasurementService(IFinishedPerformanceSensorPublisher sensorPublisher)
    {
        _sensorPublisher = sensorPublisher;
        _ongoingSensors = new ConcurrentDictionary<string, IPerformanceSensor>();
    }

    /// <inheritdoc cref="IPerformanceMeasurementService.StartMeasurement" />
    public IPerformanceSensor StartMeasurement(string operationName, TimeSpan? initialMeasurement = default)
    {
        // A fresh Guid per call means this overload never joins an existing measurement.
        return StartMeasurement(operationName, Guid.NewGuid(), initialMeasurement);
    }

    /// <inheritdoc cref="IPerformanceMeasurementService.StartOrContinueMeasurement" />
    public IPerformanceSensor StartOrContinueMeasurement(string operationName, Guid operationId = default, TimeSpan? initialMeasurement = default)
    {
        // If operationId is omitted, the default Guid is used, so such callers share one entry per
        // operation name.
        var operationKey = FormatKey(operationName, operationId);
        var sensor = _ongoingSensors.GetValueOrDefault(operationKey);
        // Returns the ongoing sensor if there is one. Otherwise it starts a new one under the
        // given ID, which later calls with the same name and ID can find.
        return sensor ?? StartMeasurement(operationName, operationId, initialMeasurement);
    }

    /// <inheritdoc cref="IPerformanceMeasurementService.ContinueMeasurement" />
    public IPerformanceSensor? ContinueMeasurement(string operationName, Guid operationId = default)
    {
        var operationKey = FormatKey(operationName, operationId);
        // Returns null when nothing is running under that key, which includes after the sensor
        // finished or was disposed.
        return _ongoingSensors.GetValueOrDefault(operationKey);
    }

    private PerformanceSensor StartMeasurement(string operationName, Guid operationId, TimeSpan? initialMeasurement = default)
    {
        var newSensor = PerformanceSensor.Start(operationName, operationId, FinishHandler, DisposeHandler, initialMeasurement);
        // The indexer overwrites any sensor already stored under the same key rather than failing.
        _ongoingSensors[FormatKey(operationName, newSensor.Id)] = newSensor;
        return newSensor;
    }

    private void DisposeHandler(string operationName, Guid id)
    {
        _ongoingSensors.Remove(FormatKey(operationName, id), out _);
    }
    
    private static string FormatKey(string operationName, Guid id)
    {
        // The N format writes the Guid as 32 hex digits without hyphens, giving "Login__" followed
        // by those digits.
        return $"{operationName}__{id:N}";
    }
    
    private void FinishHandler(IFinishedPerformanceSensor sensor)
    {
        _sensorPublisher.Publish(sensor);
    }
}
