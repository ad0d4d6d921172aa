/*
 * Turns firmware-update status, progress and error notifications into performance-measurement
 * steps, connectivity error events and log entries. Each OnNext handler parses the event's update
 * token as a Guid and pairs it with one fixed operation name, so all events of a single update
 * record into the same measurement. Error events and the terminal statuses finish the measurement,
 * while progress events only add steps. Each handler catches and logs its own exceptions, so a
 * malformed token or a failing logger does not reach the source that pushes the events.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdateInfo;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Connectivity;

namespace Syrora.OneApp.Module.WFU.Core.Telemetry;

internal class GodzillaUpdateInfoObserver : IGodzillaUpdateInfoObserver, IObserver<UpdateStatusInfo>, IObserver<UpdateErrorInfo>, IObserver<UpdateProgressInfo>
{
    /// <summary>
    /// Shared by all three handlers; together with the update Guid it identifies the measurement
    /// for one update.
    /// </summary>
    private const string OperationName = "Tech.WFU.FirmwareUpdate";

    private readonly IAppLogger<GodzillaUpdateInfoObserver> _logger;
    private readonly IPerformanceMeasurementService _performanceMeasurementService;
    private readonly IConnectivityEventLogger _connectivityEventLogger;
    private readonly ISessionStateTracker _sessionStateTracker;

    public GodzillaUpdateInfoObserver(
        IAppLogger<GodzillaUpdateInfoObserver> logger,
        IPerformanceMeasurementService performanceMeasurementService,
        IConnectivityEventLogger connectivityEventLogger,
        ISessionStateTracker sessionStateTracker)
    {
        _logger = logger;
        _performanceMeasurementService = performanceMeasurementService;
        _connectivityEventLogger = connectivityEventLogger;
        _sessionStateTracker = sessionStateTracker;
    }

    public void OnCompleted()
    {
        _logger.Debug("GodzillaUpdateInfoObserver completed.");
    }

    public void OnError(Exception error)
    {
        _logger.Debug($"GodzillaUpdateInfoObserver error: {error}");
    }

    public void OnNext(UpdateErrorInfo e)
    {
        try
        {
            // Guid.Parse throws on a malformed token; the catch below logs it, and the
            // connectivity event is then not logged.
            var sensor = _performanceMeasurementService.StartOrContinueMeasurement(
                OperationName,
                Guid.Parse(e.UpdateToken));
            sensor?.RecordStep($"Error_occurred_{e.ErrorMessage}_in_state_{e.UpdateStateName}");
            sensor?.Finish();

            // With no current session state the side is null and is passed on unchanged.
            var side = _sessionStateTracker.CurrentState?.SelectedHearingInstruments.GetSideByPort(e.Port);

            _connectivityEventLogger.LogHiCommunicationErrorEvent(
                side,
                e.ErrorMessage,
                e.ErrorDetails,
                e.Recoverable == true);

            _logger.Error("Hal error occured during update: " + e.ErrorDetails);
        }
        catch (Exception ex)
        {
            _logger.Error($"Error occured during handling Hal error, exception: {ex}");
        }
    }

    public void OnNext(UpdateProgressInfo e)
    {
        try
        {
            var sensor = _performanceMeasurementService.StartOrContinueMeasurement(
                OperationName,
                Guid.Parse(e.UpdateToken));
            // For progress 40 in state X the mark reads UpdateProgress_40%_current_state_X, and
            // the same text goes to the log.
            var mark = $"UpdateProgress_{e.Progress}%_current_state_{e.UpdateStateName}";
            sensor?.RecordStep(mark);
            _logger.Information("Hal device update progress changed for port: " + e.Port + ", " + mark);
        }
        catch (Exception ex)
        {
            _logger.Error($"Error occured during update progress change, exception: {ex}");
        }
    }

    public void OnNext(UpdateStatusInfo e)
    {
        try
        {
            var updateId = Guid.Parse(e.UpdateToken);

            // Terminal statuses use ContinueMeasurement instead of StartOrContinueMeasurement; the
            // null-conditional calls below cover a null sensor.
            var sensor = (e.Status == UpdateStatus.Failed || e.Status == UpdateStatus.Completed)
                ? _performanceMeasurementService.ContinueMeasurement(OperationName, updateId)
                : _performanceMeasurementService.StartOrContinueMeasurement(OperationName, updateId);

            sensor?.RecordStep($"UpdateStatus_{e.Status}");

            // Only Completed and Failed end the measurement; every other status just records a
            // step.
            if (e.Status is UpdateStatus.Completed or UpdateStatus.Failed)
            {
                sensor?.Finish();
            }

            _logger.Information($"Hal device update status changed for port: {e.Port}, to status: {e.Status}");
        }
        catch (Exception ex)
        {
            _logger.Error($"Error occured during update status change, exception: {ex}");
        }
    }
}
