/*
 * Adapts a performance sensor to IUIPerformanceSensor by forwarding Step, pause, restart and
 * Dispose to it unchanged.
 */
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;

namespace Galmeria.Phoenix.CommonUI;

public sealed class UiPerformanceSensorGodzillaAdapter : IUIPerformanceSensor, IDisposable
{
    private readonly IPerformanceGodzillaSensor godzillaSensor;

    public UiPerformanceSensorGodzillaAdapter(IPerformanceGodzillaSensor godzillaSensor, string sensorName)
    {
        this.godzillaSensor = godzillaSensor;
        // The name is only stored for callers. It is never passed to the wrapped sensor.
        SensorName = sensorName;
    }

    public string SensorName { get; }
    public void Step(string stepDescription = null)
    {
        godzillaSensor.Step(stepDescription);
    }
    public void PauseMeasurement(string pauseDescription = null)
    {
        godzillaSensor.PauseMeasurement(pauseDescription);
    }
    public void RestartMeasurement()
    {
        godzillaSensor.RestartMeasurement();
    }

    public void Dispose()
    {
        // The adapter owns the wrapped sensor, so disposing the adapter disposes the sensor.
        godzillaSensor.Dispose();
    }
}
