/*
 * Tracks a spoken notification language pack upload to the device ports of one medium session. It
 * turns per-port status and error callbacks into progress and final-status events on the fitting
 * engine event broker. Each port starts as NotStarted in a shared concurrent dictionary.
 * UpdateStatusChanged, UpdateError and NotifyUpdateFailedToStart then move a port to Updating,
 * FinishedWithSuccess or FinishedWithFail, or drop it. The first port to start launches a timer
 * that raises an estimated progress value on each tick, and the tick rate is re-estimated when
 * ports drop out. When no port is still updating, the timer stops, a Success or Failed event is
 * raised and the callbacks are unregistered by medium session id.
 */
namespace Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using Galmeria.Phoenix;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
    using Galmeria.Phoenix.BusinessLogic.EventBroker;
    using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
    using Galmeria.Phoenix.Composition;
    
    /// <summary>
    /// A new instance is exported per request rather than shared, so each upload has its own state
    /// and timer.
    /// </summary>
    [Export(typeof(DeviceDataUpdateCallbacks), IsSingleton = false)]
    public sealed class DeviceDataUpdateCallbacks : IDeviceDataUpdateCallbacks, ILoggable, IDisposable
    {
        /// <summary>
        /// Number of timer ticks an estimated update is split into; CalculateTickInterval divides
        /// the update time by the same 250.
        /// </summary>
        private const double NumberOfProgressTicks = 250.0;

        private const double ProgressLimit = 100.0;

        /// <summary>
        /// 250 ticks × 0.4 = 100, so a full run of ticks carries the published progress from 0 up
        /// to ProgressLimit.
        /// </summary>
        private const double ProgressIncrementPerTick = 0.4;

        /// <summary>
        /// Current estimated total duration in seconds; it sets the tick interval and is replaced
        /// when ports drop out mid-update.
        /// </summary>
        private double updateTimeSeconds;

        /// <summary>
        /// Counts the timer ticks handled by UpdateProgressChanged.
        /// </summary>
        private double elapsedTicks;

        /// <summary>
        /// Progress value published with each "Updating" event and attached to upload-fail usage
        /// events.
        /// </summary>
        private double currentProgress;

        private readonly CommunicationMedium communicationMedium;

        private readonly bool isHighSpeed;

        private readonly IFittingEngineEventBroker fittingEngineEventBroker;

        private readonly IDeviceDataUpdateManagerCallbacksCleaner callbacksCleaner;

        /// <summary>
        /// Per-port state keyed by port name. Ports can be removed after a lost connection or a
        /// failed start, and the whole map is cleared when the update finishes.
        /// </summary>
        private readonly ConcurrentDictionary<string, UpdateState> updateState;

        /// <summary>
        /// Null until the first port starts, and again after StopTimer.
        /// </summary>
        private Timer? progressTimer;

        private readonly string fittingSessionId;

        private readonly string mediumSessionId;

        private readonly string mediumConnectionString;

        private readonly IApplicationUsageLogging usageLogging;

        internal enum UpdateState
        {
            NotStarted,
            Updating,
            FinishedWithSuccess,
            FinishedWithFail
        }

        internal static class KnownUpdateErrorIds
        {
            public const string ConnectionLost = "ConnectionLost";
        }
        
        /// <summary>
        /// True while at least one port is Updating; false on an empty map.
        /// </summary>
        private bool IsUpdateInProgress => this.updateState.Values.Any((UpdateState updateState) => updateState == UpdateState.Updating);

        /// <summary>
        /// True when every remaining port has finished; also true on an empty map, since All over
        /// no elements is true.
        /// </summary>
        private bool IsUpdateFinished => this.updateState.Values.All((UpdateState updateState) => updateState == UpdateState.FinishedWithSuccess || updateState == UpdateState.FinishedWithFail);

        [ImportingConstructor]
        public DeviceDataUpdateCallbacks(DeviceDataUpdateCallbacksTargetInformation targetInformation, CommunicationMedium communicationMedium, bool isHighSpeed, IFittingEngineEventBroker fittingEngineEventBroker, IDeviceDataUpdateManagerCallbacksCleaner callbacksCleaner, IApplicationUsageLogging usageLogging, [Instance(IsOptional = true)] ILogging<DeviceDataUpdateCallbacks>? logging)
        {
            this.fittingSessionId = targetInformation.FittingSessionId;
            // This id becomes the medium session id that every callback is filtered by and that
            // unregistration uses.
            this.mediumSessionId = targetInformation.MediumConnectionId;
            this.currentProgress = 0.0;
            this.communicationMedium = communicationMedium;
            this.isHighSpeed = isHighSpeed;
            this.fittingEngineEventBroker = fittingEngineEventBroker;
            this.callbacksCleaner = callbacksCleaner;
            this.updateState = new ConcurrentDictionary<string, UpdateState>();
            this.usageLogging = usageLogging;
            this.Logging = logging;
            this.mediumConnectionString = targetInformation.MediumConnectionString;
            // Seeds one NotStarted entry per port; ToDictionary throws ArgumentException if Ports
            // yields the same port string twice.
            this.updateState = new ConcurrentDictionary<string, UpdateState>(targetInformation.Ports.AsEnumerable().ToDictionary((string port) => port, (string _) => UpdateState.NotStarted));
            // The first estimate uses the number of sides present in Ports. For example, a
            // high-speed Charger with two sides gives 12 seconds, so ticks come every 48 ms.
            this.updateTimeSeconds = EstimatedDduUpdateTime.GetEstimatedUpdateTime(targetInformation.Ports.StrictSides().Count(), communicationMedium, isHighSpeed);
        }

        public ILogging? Logging { get; }

        public void UpdateError(string mediumSessionId, string port, string errorId, string infoMessage)
        {
            // Errors reported for a different medium session are ignored.
            if (this.mediumSessionId != mediumSessionId)
            {
                return;
            }

            this.Log().Error($"Error updating spoken notification language pack: ID: {mediumSessionId}, PORT: {port}, ERROR: {errorId}, MESSAGE: {infoMessage}");
            // A lost connection removes the port from tracking, so it no longer counts toward the
            // final status; any other error marks it FinishedWithFail.
            bool excludePortFromUpdate = errorId == KnownUpdateErrorIds.ConnectionLost;
            OnUpdateError(port, excludePortFromUpdate);
            // The fail usage event takes the progress value after OnUpdateError has run, including
            // any rescaling it did.
            this.LogSpokenNotificationPackageUploadEvent(() => new SpokenNotificationPackageUploadFailEvent(this.currentProgress, errorId, infoMessage));
        }

        public void UpdateStatusChanged(string mediumSessionId, string port, DeviceDataUpdateStatus status)
        {
            if (this.mediumSessionId != mediumSessionId)
            {
                return;
            }

            // A port not seeded by the constructor, or already removed or cleared after finishing,
            // throws InvalidOperationException rather than being added.
            if (!this.updateState.ContainsKey(port))
            {
                throw new InvalidOperationException($"{nameof(UpdateStatusChanged)} received callback for unknown port. Expecting ports {this.updateState.Keys}");
            }

            switch (status)
            {
                case DeviceDataUpdateStatus.Start:
                    // The check runs before this port is marked Updating. So only the first port
                    // to start, or one starting when no other is updating, raises the 0 progress
                    // event and asks for the timer.
                    if (!IsUpdateInProgress)
                    {
                        this.fittingEngineEventBroker.SpokenNotificationLanguageUpdateEvent(this.fittingSessionId, "Updating", 0.0);
                        StartTimer();
                    }

                    this.updateState[port] = UpdateState.Updating;
                    break;
                case DeviceDataUpdateStatus.Success:
                    this.updateState[port] = UpdateState.FinishedWithSuccess;
                    // A success ends the whole update only when every other remaining port has
                    // also finished.
                    if (IsUpdateFinished)
                    {
                        this.Log().Debug("\nSPONO: Language package updated successfully. PORT: " + port + " ID: " + mediumSessionId);
                        OnUpdateFinished();
                    }

                    // A success usage event is deferred for each successful port, not once per
                    // update.
                    this.LogSpokenNotificationPackageUploadEvent(() => new SpokenNotificationPackageUploadSuccessEvent());
                    break;
                case DeviceDataUpdateStatus.Fail:
                    // A Fail status records no usage event here; upload-fail usage events come
                    // only from UpdateError.
                    this.Log().Debug("\nSPONO: Language package updated failed. PORT: " + port + " ID: " + mediumSessionId);
                    this.updateState[port] = UpdateState.FinishedWithFail;
                    if (IsUpdateFinished)
                    {
                        OnUpdateFinished();
                    }

                    break;
            }
        }

        public void NotifyUpdateFailedToStart(string port)
        {
            // A port that never started is handled like a lost connection: it is dropped from
            // tracking and the remaining states are re-evaluated.
            OnUpdateError(port, true);
        }

        private void StartTimer()
        {
            // Skips creation while a timer exists; a due time of 0 makes the first tick fire at
            // once on a thread-pool thread.
            if (this.progressTimer == null)
            {
                this.currentProgress = 0.0;
                this.progressTimer = new Timer(UpdateProgressChanged, null, 0, CalculateTickInterval(this.updateTimeSeconds));
            }
        }

        private void StopTimer()
        {
            this.progressTimer?.Dispose();
            this.progressTimer = null;
        }

        /// <summary>
        /// Spreads the estimate over 250 ticks and converts to truncated milliseconds: 10 s gives
        /// 40 ms, 60 s gives 240 ms, 300 s gives 1200 ms.
        /// </summary>
        private static int CalculateTickInterval(double updateTimeInSeconds)
        {
            return (int)(updateTimeInSeconds / 250.0 * 1000.0);
        }

        private void UpdateProgressChanged(object? state)
        {
            // Once more than 250 ticks have been counted, further ticks publish nothing, so the
            // timer can keep firing without increments adding more progress.
            if (++this.elapsedTicks > NumberOfProgressTicks)
            {
                return;
            }

            this.currentProgress += ProgressIncrementPerTick;
            this.fittingEngineEventBroker.SpokenNotificationLanguageUpdateEvent(this.fittingSessionId, "Updating", this.currentProgress);
        }
        
        private void OnUpdateError(string port, bool excludePortFromUpdate)
        {
            if (excludePortFromUpdate)
            {
                this.updateState.TryRemove(port, out _);
            }
            else
            {
                this.updateState[port] = UpdateState.FinishedWithFail;
            }

            // If some ports are still updating, the duration is re-estimated from how many remain
            // in Updating, the timer interval is changed, and the current progress is rescaled to
            // the new duration.
            if (IsUpdateInProgress)
            {
                double previousUpdateTimeSeconds = this.updateTimeSeconds;
                int newEstimatedUpdateTime =
                    EstimatedDduUpdateTime.GetEstimatedUpdateTime(
                        this.updateState.Count(
                            (KeyValuePair<string, UpdateState> state) => state.Value == UpdateState.Updating),
                        this.communicationMedium, this.isHighSpeed);
                
                // Example: 12 s for two ports dropping to 10 s for one gives deltaTickCount 2000
                // and durationFactor 10/12. Then floor(2000 / 48) × 0.4 = 16.4 is added, the
                // interval becomes 40 ms, and progress 20 becomes round(36.4 × 0.833) = 30.
                double deltaTickCount = Math.Abs(previousUpdateTimeSeconds - newEstimatedUpdateTime) * 1000.0;
                double durationFactor = (double)newEstimatedUpdateTime / previousUpdateTimeSeconds;
                double elapsedIncrementsUntilStopping =
                    Math.Floor(deltaTickCount / CalculateTickInterval(previousUpdateTimeSeconds)) *
                    ProgressIncrementPerTick;
                
                int newProgressInterval = CalculateTickInterval(newEstimatedUpdateTime);
                this.updateTimeSeconds = newEstimatedUpdateTime;
                // A due time of 0 makes the retuned timer tick immediately.
                this.progressTimer.Change(0, newProgressInterval);
                this.currentProgress = Math.Round((this.currentProgress + elapsedIncrementsUntilStopping) *
                                                  durationFactor);
            }
            else if (this.updateState.All(
                         (KeyValuePair<string, UpdateState> state) =>
                             state.Value == UpdateState.FinishedWithFail))
            {
                // Reached when nothing is updating and every remaining port failed. This includes
                // the case where the last tracked port was just removed and the map is empty.
                StopTimer();
                this.fittingEngineEventBroker.SpokenNotificationLanguageUpdateEvent(this.fittingSessionId, "Failed",
                    NumberOfProgressTicks);
                this.callbacksCleaner.UnregisterCallbacks(this.mediumSessionId);
            }
            else if (IsUpdateFinished)
            {
                // Finished ports with at least one success end through the normal finish path,
                // which picks the final status.
                OnUpdateFinished();
            }
        }

        private void OnUpdateFinished()
        {
            StopTimer();
            // The final status is Success only when every remaining port succeeded; ports dropped
            // for lost connections or failed starts don't count.
            string finalStatus = this.updateState.All((KeyValuePair<string, UpdateState> state) => state.Value == UpdateState.FinishedWithSuccess) ? "Success" : "Failed";

            // After clearing, any later status callback for these ports throws in
            // UpdateStatusChanged.
            this.updateState.Clear();
            this.fittingEngineEventBroker.SpokenNotificationLanguageUpdateEvent(this.fittingSessionId, finalStatus, NumberOfProgressTicks);
            this.callbacksCleaner.UnregisterCallbacks(this.mediumSessionId);
        }

        /// <summary>
        /// Takes the three per-upload constructor arguments; the injected services are not part of
        /// its signature.
        /// </summary>
        [ImportingFactory]
        public delegate DeviceDataUpdateCallbacks Factory(DeviceDataUpdateCallbacksTargetInformation targetInformation, CommunicationMedium communicationMedium, bool isHighSpeed);

        private void LogSpokenNotificationPackageUploadEvent(Func<UsageLoggingEventBase> eventFactory)
        {
            // The event is built before the performance sensor opens, so only DeferEvent falls
            // inside the measured scope.
            UsageLoggingEventBase usageLoggingEvent = eventFactory();
            using (((ISensorLogging)this.Log()).CreatePerformanceSensor("UsageLogging:SpokenNotificationPackageUploadEvent"))
            {
                this.usageLogging.DeferEvent(usageLoggingEvent);
            }
        }

        public void Dispose()
        {
            // Disposing also unregisters the callbacks when the update is abandoned before
            // finishing.
            this.progressTimer?.Dispose();
            this.callbacksCleaner.UnregisterCallbacks(this.mediumSessionId);
            ((IDisposable?)this.Logging)?.Dispose();
        }
    }
}
