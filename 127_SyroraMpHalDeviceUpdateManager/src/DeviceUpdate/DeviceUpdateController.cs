/*
 * Drives a firmware update of the instrument on one port through a state object that is replaced
 * after each step, and reports status and progress through the mediator. BeginUpdateSessionAsync
 * subscribes to the mediator, reads the current primary and maintenance versions, and may restore
 * a state saved on the device. The Apply methods call GetUpdateData to pick the packages that are
 * newer and count the progress steps, then run UpdateSingleAppAsync for each app.
 * EndUpdateSessionAsync always returns to the uninitialized state and unsubscribes. A session
 * should be begun first: until then both current versions are 0.0, so any parseable package
 * version counts as newer. Keep-alive boots the maintenance app and then calls KeepAliveAsync in a
 * background loop until it is stopped or times out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.ChipService.ChipCommands.DeviceUpdate;
using Syrora.MpHal.DeviceUpdateManager.Common;
using Syrora.MpHal.DeviceUpdateManager.DeviceUpdate.States;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.DeviceUpdateManager.DeviceUpdate
{
    internal class DeviceUpdateController : IDeviceUpdateController, IDisposable
    {
        public const string MaintenanceAppVersionHiid =
            "HIID.PlatformVersionInfo.MaintenanceAppVersion";

        public const string PrimaryAppVersionHiid =
            "HIID.PlatformVersionInfo.PrimaryAppVersion";

        public const string AppStateUpdateStatusKey =
            "AppState.DFU.UpdateStatus";

        private readonly ILogger logger;
        private readonly IChipService chipService;
        /// <summary>
        /// Upper bound on the whole keep-alive loop. The timeout token source cancels itself after
        /// this span, so the loop ends after 20 minutes even if StopKeepAliveAsync is never called.
        /// </summary>
        private readonly TimeSpan keepAliveTimeout = TimeSpan.FromMinutes(20);
        /// <summary>
        /// Pause between two keep-alive calls. The stop token also cancels this wait.
        /// </summary>
        private readonly TimeSpan keepAliveDelay = TimeSpan.FromSeconds(20);
        private readonly string mediumSessionId;
        private readonly string port;
        /// <summary>
        /// Version 0.0 until BeginUpdateSessionAsync reads the real value, so every parseable
        /// package version compares as newer before then.
        /// </summary>
        private Version currentPrimaryVersion = new ();
        private Version currentMaintenanceVersion = new ();
        private CancellationTokenSource? timeoutCancellationTokenSource;
        private CancellationTokenSource? keepAliveCancellationTokenSource;
        /// <summary>
        /// Backing field. All code assigns through the DeviceUpdateState property, so the mediator
        /// sees every state change.
        /// </summary>
        private IDeviceUpdateState deviceUpdateState;

        private IDeviceUpdateState DeviceUpdateState
        {
            get => deviceUpdateState;

            set
            {
                // The new state is stored before it is reported, so the mediator reads the name
                // and entry time of the state that is now current.
                deviceUpdateState = value;
                mediator.SetDeviceUpdateStateInfo(deviceUpdateState.UpdateStateName,
                    deviceUpdateState.UpdateStateEntryTime);
            }
        }

        private readonly IDeviceUpdateMediator mediator;

        public DeviceUpdateController(
            string mediumSessionId,
            string port,
            IChipService chipService,
            IDeviceUpdateMediator mediator,
            ILoggerProvider loggerProvider)
        {
            // Empty strings are rejected too, but they are reported as ArgumentNullException.
            if (string.IsNullOrEmpty(mediumSessionId))
            {
                throw new ArgumentNullException(nameof(mediumSessionId));
            }

            if (string.IsNullOrEmpty(port))
            {
                throw new ArgumentNullException(nameof(port));
            }

            this.mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
            this.chipService = chipService ?? throw new ArgumentNullException(nameof(chipService));
            this.mediumSessionId = mediumSessionId;
            this.port = port;
            // loggerProvider may be null. logger is then null, and every log call uses ?. so it
            // becomes a no-op.
            logger = loggerProvider?.GetLogger(GetType().ToString());

            // Must come after the mediator is assigned, because the property setter reports to the
            // mediator.
            DeviceUpdateState = new UninitializedDeviceUpdateState(mediumSessionId, port, chipService);
        }

        public async Task BeginUpdateSessionAsync(Guid token, string serialNumber)
        {
            logger?.Debug("Activate Update Session.");
            try
            {
                // Subscribes first so that the catch block can undo it whenever a later step
                // throws.
                mediator.Subscribe(token);
                var sessionData = chipService.GetSessionData(mediumSessionId);
                // RetrieveVersionInfo throws if no instrument is detected on the port. The catch
                // block then resets the state and rethrows.
                currentPrimaryVersion = RetrieveVersionInfo(sessionData, PrimaryAppVersionHiid);
                currentMaintenanceVersion = RetrieveVersionInfo(sessionData, MaintenanceAppVersionHiid);
                if (TryRetrieveDeviceState(
                        sessionData.DetectedInstruments[port].DetectInformation,
                        out var deviceUpdateUpdateState))
                {
                    // When the device reports a saved update status, the current state builds the
                    // matching state object. Otherwise the state stays Uninitialized.
                    DeviceUpdateState = DeviceUpdateState.RestoreSavedDeviceUpdateState(deviceUpdateUpdateState);
                }

                await DeviceUpdateState.BeginUpdateSessionAsync(new DeviceUpdateCommandData(token, serialNumber))
                    .ConfigureAwait(false);

                // Moves to Initial only when no saved state was restored. A restored state, such
                // as a failed primary update, therefore stays in place for the checks in
                // GetUpdateData.
                if (DeviceUpdateState is UninitializedDeviceUpdateState)
                {
                    DeviceUpdateState = new InitialDeviceUpdateState(DeviceUpdateState);
                }

                mediator.RaiseInternalUpdateStatusChanged(DeviceUpdateStatus.ReadyForUpdate);
            }
            catch (Exception ex)
            {
                logger?.Error("Open Update Session failed.", ex);
                // The failure path resets the state, reports IllegalState and unsubscribes before
                // rethrowing.
                DeviceUpdateState = new UninitializedDeviceUpdateState(DeviceUpdateState);
                mediator.RaiseInternalUpdateStatusChanged(DeviceUpdateStatus.IllegalState);
                mediator.Unsubscribe();

                throw;
            }
        }

        public async Task ApplyUpdateAsync(Guid token, CombinedUpdatePackage updatePackage)
        {
            logger?.Debug(
                () =>
                    $@"Apply Update of both {HiApplicationId.HA1} and {HiApplicationId.HA1Maintenance
                    } in progress on port {port}.");

            // GetUpdateData reports IllegalState itself on failure. In that case UpdateInProgress
            // is never raised.
            var updateData = GetUpdateData(updatePackage);

            // If the primary package is not newer, nothing is installed, even a newer maintenance
            // package, and the update is reported as finished.
            if (updateData.PrimaryUpdatePackage == null)
            {
                mediator.RaiseInternalUpdateStatusChanged(DeviceUpdateStatus.UpdateFinished);

                return;
            }

            mediator.RaiseInternalUpdateStatusChanged(DeviceUpdateStatus.UpdateInProgress);

            // Maintenance runs before primary. If maintenance throws, primary is not attempted and
            // UpdateFinished is not raised.
            await UpdateMaintenanceApp(token, updateData).ConfigureAwait(false);
            await UpdatePrimaryApp(token, updateData).ConfigureAwait(false);

            mediator.RaiseInternalUpdateStatusChanged(DeviceUpdateStatus.UpdateFinished);
        }

        private UpdateData GetUpdateData(CombinedUpdatePackage updatePackage)
        {
            try
            {
                // Each selected app adds three steps: initialize, apply and confirm. Both apps
                // give 6 steps, one app gives 3.
                var updateData = new UpdateData { TotalSteps = 0 };

                if (VerifyAppVersion(
                        updatePackage.IdentificationData.PrimaryAppVersion,
                        currentPrimaryVersion, HiApplicationId.HA1))
                {
                    updateData.PrimaryUpdatePackage = PackageHelper.ExtractPackage(
                        updatePackage.PrimaryUpdatePackageJson);

                    updateData.TotalSteps += 3;
                }

                // Maintenance is skipped if its JSON is empty, if a primary update failed earlier,
                // or if its version is not newer. The primary check has no empty-JSON test.
                if (!string.IsNullOrEmpty(updatePackage.MaintenanceUpdatePackageJson)
                    && !PreviousPrimaryUpdateWasFailed()
                    && VerifyAppVersion(
                        updatePackage.IdentificationData.MaintenanceAppVersion,
                        currentMaintenanceVersion,
                        HiApplicationId.HA1Maintenance))
                {
                    updateData.MaintenanceUpdatePackage =
                        PackageHelper.ExtractPackage(updatePackage.MaintenanceUpdatePackageJson);

                    updateData.TotalSteps += 3;
                }

                // DetectedInstruments[port] throws if the port is no longer detected. The catch
                // below reports that like any other failure.
                updateData.SerialNumber = chipService.GetSessionData(mediumSessionId)
                    .DetectedInstruments[port]
                    .GetSerialNumber();

                return updateData;
            }
            catch (Exception ex)
            {
                logger?.Error("Update failed on preparing packages to update", ex);
                mediator.RaiseInternalUpdateStatusChanged(DeviceUpdateStatus.IllegalState);

                throw;
            }
        }

        private async Task UpdatePrimaryApp(Guid token, UpdateData updateData)
        {
            try
            {
                if (updateData.PrimaryUpdatePackage != null)
                {
                    logger?.Debug(() => $@"Started Updating application: {
                        HiApplicationId.HA1} on port {port}");

                    // HA1Maintenance is the boot application and HA1 is the target. The start step
                    // is 1 when only primary counts (3 steps: 1, 2, 3) and 4 after a maintenance
                    // update (6 steps: 4, 5, 6).
                    await UpdateSingleAppAsync(
                        new DeviceUpdateCommandData(token, updateData.SerialNumber),
                        HiApplicationId.HA1Maintenance,
                        HiApplicationId.HA1,
                        updateData.PrimaryUpdatePackage,
                        updateData.TotalSteps,
                        updateData.TotalSteps == 3 ? 1 : 4).ConfigureAwait(false);

                    logger?.Debug(() => $@"Finished Updating application: {
                        HiApplicationId.HA1} on port {port}");
                }
            }
            catch (Exception ex)
            {
                logger?.Error("Updating primary failed.", ex);
                // A FailedPrimary state makes PreviousPrimaryUpdateWasFailed return true, so a
                // later GetUpdateData skips the maintenance package.
                DeviceUpdateState = new FailedPrimaryDeviceUpdateState(DeviceUpdateState);
                mediator.RaiseInternalUpdateStatusChanged(DeviceUpdateStatus.IllegalState);

                throw;
            }
        }

        private async Task UpdateMaintenanceApp(Guid token, UpdateData updateData)
        {
            try
            {
                if (updateData.MaintenanceUpdatePackage != null)
                {
                    logger?.Debug(() => $@"Started Updating application: {
                        HiApplicationId.HA1Maintenance} on port {port}");

                    // The roles are reversed: HA1 is the boot application and HA1Maintenance is
                    // the target. Maintenance always runs first, so it starts at step 1.
                    await UpdateSingleAppAsync(
                        new DeviceUpdateCommandData(token, updateData.SerialNumber),
                        HiApplicationId.HA1,
                        HiApplicationId.HA1Maintenance,
                        updateData.MaintenanceUpdatePackage,
                        updateData.TotalSteps,
                        1).ConfigureAwait(false);

                    logger?.Debug(() => $"Finished Updating application: {
                        HiApplicationId.HA1Maintenance} on port {port}");
                }
            }
            catch (Exception ex)
            {
                logger?.Error("Updating maintenance failed.", ex);
                // Records the maintenance failure in the state before reporting IllegalState and
                // rethrowing.
                DeviceUpdateState = new FailedMaintenanceDeviceUpdateState(DeviceUpdateState);
                mediator.RaiseInternalUpdateStatusChanged(DeviceUpdateStatus.IllegalState);

                throw;
            }
        }

        public async Task EndUpdateSessionAsync(
            Guid token,
            TargetConnectionOption targetConnectionOption)
        {
            logger?.Debug("Deactivate Update Session.");

            try
            {
                // The finally block runs on success and on failure, so the state is always reset
                // and the mediator unsubscribed. IllegalState is raised only when an exception
                // occurred.
                await DeviceUpdateState.EndUpdateSessionAsync(token, targetConnectionOption).ConfigureAwait(false);

                mediator.RaiseInternalUpdateStatusChanged(DeviceUpdateStatus.TerminatingUpdate);
            }
            catch (Exception ex)
            {
                logger?.Error("Close Update Session failed.", ex);
                mediator.RaiseInternalUpdateStatusChanged(DeviceUpdateStatus.IllegalState);

                throw;
            }
            finally
            {
                DeviceUpdateState = new UninitializedDeviceUpdateState(DeviceUpdateState);
                mediator.Unsubscribe();
            }
        }

        public async Task StartKeepAliveAsync(Guid token)
        {
            // The timeout source cancels itself after keepAliveTimeout. The second source is
            // cancelled only by StopKeepAliveAsync or Dispose.
            timeoutCancellationTokenSource = new CancellationTokenSource(keepAliveTimeout);
            keepAliveCancellationTokenSource = new CancellationTokenSource();

            await StartKeepAliveAsync(
                token,
                keepAliveCancellationTokenSource.Token,
                timeoutCancellationTokenSource.Token).ConfigureAwait(false);
        }

        public Task StopKeepAliveAsync()
        {
            // If keep-alive was never started, there is nothing to cancel and a completed task is
            // returned.
            return keepAliveCancellationTokenSource?.CancelAsync() ?? Task.CompletedTask;
        }

        public async Task ApplyMaintenanceUpdateAsync(Guid token, CombinedUpdatePackage updatePackage)
        {
            logger?.Debug(() => $"Apply Update of {HiApplicationId.HA1Maintenance} in progress on port {port}.");

            var updateData = GetUpdateData(updatePackage);
            // UpdateInProgress is raised before the package is checked, so callers see in-progress
            // followed by finished even when nothing is installed.
            mediator.RaiseInternalUpdateStatusChanged(DeviceUpdateStatus.UpdateInProgress);

            // With no newer maintenance package this reports finished without installing anything.
            if (updateData.MaintenanceUpdatePackage == null)
            {
                mediator.RaiseInternalUpdateStatusChanged(DeviceUpdateStatus.UpdateFinished);
                return;
            }

            // On success this path raises no UpdateFinished. Completion shows only through the
            // progress events of UpdateSingleAppAsync.
            await UpdateMaintenanceApp(token, updateData).ConfigureAwait(false);
        }

        public async Task ApplyPrimaryUpdateAsync(Guid token, CombinedUpdatePackage updatePackage)
        {
            logger?.Debug(() => $"Apply Update of {HiApplicationId.HA1} in progress on port {port}.");

            var updateData = GetUpdateData(updatePackage);

            // UpdatePrimaryApp does nothing when the primary package is null, so UpdateFinished is
            // raised in both cases. No UpdateInProgress is raised here.
            await UpdatePrimaryApp(token, updateData).ConfigureAwait(false);

            mediator.RaiseInternalUpdateStatusChanged(DeviceUpdateStatus.UpdateFinished);
        }

        public void Dispose()
        {
            // The loop is cancelled before its source is disposed. The timeout source is only
            // disposed.
            keepAliveCancellationTokenSource?.Cancel();
            keepAliveCancellationTokenSource?.Dispose();

            timeoutCancellationTokenSource?.Dispose();
        }

        private async Task UpdateSingleAppAsync(
            DeviceUpdateCommandData data,
            HiApplicationId bootApplicationId,
            HiApplicationId updateApplicationId,
            DeviceUpdatePackage package,
            int totalSteps,
            int currentStep)
        {
            // Three steps follow: initialize on the current state, apply on an Updating state, and
            // confirm. Each step reports progress. With 6 total steps and currentStep 1, the
            // reports are 1/6, 2/6 and 3/6.
            await DeviceUpdateState.InitializeDeviceUpdateSessionAsync(data, bootApplicationId, updateApplicationId)
                .ConfigureAwait(false);
            mediator.RaiseInternalUpdateProgressChanged(new UpdateProgress(totalSteps, currentStep++));

            var isMaintenanceUpdate = updateApplicationId == HiApplicationId.HA1Maintenance;
            // The state moves to Updating before the package is applied. If the apply step throws,
            // the caller builds the Failed state from this Updating state.
            DeviceUpdateState = !isMaintenanceUpdate
                ? new UpdatingPrimaryDeviceUpdateState(DeviceUpdateState)
                : new UpdatingMaintenanceDeviceUpdateState(DeviceUpdateState);

            await DeviceUpdateState.ApplyUpdateAsync(data.UpdateToken, package).ConfigureAwait(false);
            mediator.RaiseInternalUpdateProgressChanged(new UpdateProgress(totalSteps, currentStep++));

            await DeviceUpdateState.ConfirmDeviceUpdateAsync(data, updateApplicationId).ConfigureAwait(false);
            // Switches to the Updated state only after confirmation succeeds.
            DeviceUpdateState = !isMaintenanceUpdate
                ? new UpdatedPrimaryDeviceUpdateState(DeviceUpdateState)
                : new UpdatedMaintenanceDeviceUpdateState(DeviceUpdateState);

            mediator.RaiseInternalUpdateProgressChanged(new UpdateProgress(totalSteps, currentStep));
        }

        private bool PreviousPrimaryUpdateWasFailed()
        {
            // Checks the state of this session first, then the status the device reports.
            if (DeviceUpdateState is FailedPrimaryDeviceUpdateState)
            {
                return true;
            }

            var sessionData = chipService.GetSessionData(mediumSessionId);

            // If the device still reports UpdatingPrimary, an earlier primary update did not
            // complete.
            var instrumentUpdateStateWasFailed = TryRetrieveDeviceState(
                    sessionData.DetectedInstruments[port].DetectInformation,
                    out var state)
                && state == DeviceUpdateUpdateState.UpdatingPrimary;

            if (instrumentUpdateStateWasFailed)
            {
                logger?.Debug(() => "UpdatingPrimary state returned from HI - previous update was failed but instrument update state has not changed yet");
            }

            return instrumentUpdateStateWasFailed;
        }

        private bool TryRetrieveDeviceState(
            IReadOnlyDictionary<string, object> detectInfo,
            out DeviceUpdateUpdateState state)
        {
            // Only a string value under the key counts. A missing key or another value type yields
            // None and false.
            if (detectInfo.TryGetValue(AppStateUpdateStatusKey, out var status)
                && status is string statusString)
            {
                // Enum.Parse throws ArgumentException for a name that is not a
                // DeviceUpdateUpdateState member.
                state = (DeviceUpdateUpdateState)Enum.Parse(typeof(DeviceUpdateUpdateState), statusString);
                return true;
            }

            state = DeviceUpdateUpdateState.None;
            return false;
        }

        private Version RetrieveVersionInfo(SessionData sessionData, string hiidPath)
        {
            if (!sessionData.DetectedInstruments.TryGetValue(port, out var instrument))
            {
                throw new ArgumentException("No instrument detected on port " + port);
            }

            // First throws InvalidOperationException if the HIID path is absent, and the cast
            // throws if the value is not a Version.
            var version = (Version)instrument.HiidData.Properties
                .First(x => x.Key == hiidPath)
                .Value;

            return version;
        }

        private bool VerifyAppVersion(
            string appVersion,
            Version current,
            HiApplicationId hiApplicationId)
        {
            var result = Version.TryParse(appVersion, out var version);

            if (result)
            {
                logger?.Debug(
                    () =>
                        $"Current version of {hiApplicationId}: {current}, version from update package: {version}");

                // Only a strictly greater version triggers an update: "2.1" against 2.0 is true,
                // "2.0" against 2.0 is false.
                return version > current;
            }

            // A package version that cannot be parsed, including null or empty, is treated as not
            // newer, so that app is skipped.
            logger?.Debug(() => $"Current version of {hiApplicationId}: {current}, parsing version from update package failed.");

            return false;
        }

        private async Task StartKeepAliveAsync(
            Guid token,
            CancellationToken cancellationToken,
            CancellationToken timeoutCancellationToken)
        {
            var serialNumber = chipService.GetSessionData(mediumSessionId).DetectedInstruments[port].GetSerialNumber();

            // The boot into the maintenance app is awaited, so a boot failure reaches the caller
            // before any loop starts.
            await DeviceUpdateState.BootIntoApplicationAsync(token, HiApplicationId.HA1Maintenance, serialNumber)
                .ConfigureAwait(false);

            // This task is not awaited. The method returns right after the boot, and exceptions
            // from the loop end only the background task and do not reach the caller.
            Task.Run(
                async () =>
                {
                    // Both tokens are checked before each call. Only a timeout logs a warning,
                    // while a stop request just ends the loop.
                    while (!cancellationToken.IsCancellationRequested)
                    {
                        if (timeoutCancellationToken.IsCancellationRequested)
                        {
                            logger?.Warn(() => $"Keep alive timeout on port {port}.");

                            break;
                        }

                        try
                        {
                            await DeviceUpdateState
                                .KeepAliveAsync(token, HiApplicationId.HA1Maintenance)
                                .ConfigureAwait(false);
                        }
                        catch (Exception ex)
                        {
                            logger?.Error($"Keep alive failed on port {port}.", ex);

                            throw;
                        }

                        // When stopped during this wait, Task.Delay throws TaskCanceledException,
                        // which ends the background task as cancelled.
                        await Task.Delay(keepAliveDelay, cancellationToken)
                                  .ConfigureAwait(false);
                    }
                },
                cancellationToken);
        }
    }
}
