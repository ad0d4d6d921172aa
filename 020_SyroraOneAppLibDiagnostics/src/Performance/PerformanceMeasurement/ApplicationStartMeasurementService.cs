/*
 * Turns a batch of named start-up timestamps into one finished sensor and passes it to the shared
 * publisher. The start type picks the operation-name suffix. The points become steps ordered by
 * time, and the latest one becomes the total. An empty batch only logs a warning.
 */
using System.Linq;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;

namespace Syrora.OneApp.Lib.Diagnostics.Performance.PerformanceMeasurement;

/// <summary>
/// Service responsible for measuring the application start sequence.
/// </summary>
public sealed class ApplicationStartMeasurementService : IApplicationStartMeasurementService
{
    private readonly IAppLogger<ApplicationStartMeasurementService> _logger;
    private readonly IFinishedPerformanceSensorPublisher _sensorPublisher;

    /// <summary>
    /// Initializes a new instance of the <see cref="ApplicationStartMeasurementService"/> class.
    /// </summary>
    /// <param name="logger">The logger used for logging typed with the service.</param>
    /// <param name="sensorPublisher">The finished provider measurement publisher.</param>
    public ApplicationStartMeasurementService(IAppLogger<ApplicationStartMeasurementService> logger, IFinishedPerformanceSensorPublisher sensorPublisher)
    {
        _logger = logger;
        _sensorPublisher = sensorPublisher;
    }

    /// <inheritdoc cref="IApplicationStartMeasurementService.RegisterApplicationStart" />
    public void RegisterApplicationStart(ApplicationStartType startType, IDictionary<string, TimeSpan> pointsOfInterest)
    {
        // Unknown start types fall through to an empty suffix, which gives the bare name
        // "Tech.ApplicationStart".
        var typeKey = startType switch
        {
            ApplicationStartType.Cold => ".Cold",
            ApplicationStartType.ColdPrewarmed => ".Cold.PreWarmed",
            ApplicationStartType.Warm => ".Warm",
            ApplicationStartType.Hot => ".Hot",
            _ => string.Empty,
        };

        var operationName = "Tech.ApplicationStart" + typeKey;
        // Sorting by time means dictionary order does not matter and the last step is always the
        // latest. Example: {"A": 200 ms, "B": 150 ms} gives steps B, A.
        var steps = pointsOfInterest
            .Select(x => new SensorStep(x.Key, x.Value))
            .OrderBy(x => x.Time)
            .ToList();

        if (steps.Count == 0)
        {
            _logger.Warning("Tried to log application start with no data");
            return;
        }

        // The total is the latest step's time, so in the example FinalTime is 200 ms. Indexing is
        // safe because the empty case returned above.
        var finalTime = steps[^1].Time;
        var finishedSensor = new FinishedPerformanceSensor(Guid.NewGuid(), operationName, finalTime, steps);

        _sensorPublisher.Publish(finishedSensor);
    }
}
