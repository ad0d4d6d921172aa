/*
 * Marks sound control as ready in the connectivity performance measurement. It starts or continues
 * that measurement under the connectivity sensor's name and id, records one sequential step and
 * finishes it.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Lib.Diagnostics.Contracts.Sensors;
using Syrora.OneApp.Lib.UI.Core.Services;

namespace Syrora.OneApp.Module.RemoteControl.Core.Logpoints;

interface ISoundControlReadyMonitor
{
    void LogSoundControlReady();
}

internal sealed class SoundControlReadyMonitor : ISoundControlReadyMonitor
{
    private readonly IPerformanceMeasurementService _performanceService;
    private readonly IAppLifetimeEventsSource _lifetimeEventsSource;

    public SoundControlReadyMonitor(
        IPerformanceMeasurementService performanceService,
        IAppLifetimeEventsSource lifetimeEventsSource)
    {
        _performanceService = performanceService;
        _lifetimeEventsSource = lifetimeEventsSource;
    }

    public void LogSoundControlReady()
    {
        // Nothing is measured while the app is in the background, so the step is only recorded for
        // foreground activations.
        if (_lifetimeEventsSource.CurrentlyInBackground) return;

        // Each ?. ends the chain when the previous call returns null, so Finish runs only if both
        // earlier calls returned an object.
        _performanceService
            .StartOrContinueMeasurement(
                ConnectivityPerformanceSensor.SensorName, ConnectivityPerformanceSensor.SensorId)?
            .RecordStep($"Sound Control activated", SensorExecutionMode.Sequential)?
            .Finish();
    }
}
