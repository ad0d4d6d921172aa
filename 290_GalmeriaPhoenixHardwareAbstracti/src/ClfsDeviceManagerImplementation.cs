/*
 * Manages measurement-device sessions keyed by a session id: it opens a session with a device
 * wrapper and callbacks, connects and disconnects it, runs measurements and reports the results
 * back through the device callback. All per-session state lives in the session storage, so methods
 * fetch a session, change it and write it back with SetSession. Measurement work runs on an
 * action-queue context derived from the session id, and the final bookkeeping is queued on the
 * context named by the session id itself. OpenSession must come first: several methods dereference
 * the fetched session without checking it for null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Gallavia.Speechmap;
using Galmeria.Phoenix;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.Composition;
using static System.FormattableString;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    /// <summary>
    /// Exported as a singleton, so one instance serves every session; that is why nothing
    /// session-specific is kept in fields.
    /// </summary>
    [Export("ClfsDeviceManagerImplementation", new[] { typeof(IClfsDeviceManager) }, IsSingleton = true)]
    public class ClfsDeviceManagerImplementation : IClfsDeviceManager, ILoggable
    {
        // Category name for every performance sensor created here, and the sensor that must be
        // enabled before LogMeasurementOutputs writes any spectra.
        const string PerformanceSensorName = "ClfsDeviceManager";

        readonly IActionQueue actionQueue;
        readonly IRemSessionStorage<ClfsSession> sessionStorage;
        readonly IDeviceCallback deviceCallback;
        readonly ISelmeMexFactory apiFactory;
        readonly INetworkScannerApiAccessor networkScannerApiAccessor;

        // Optional import; when no logger is supplied the field is null and Logging returns null,
        // which LogMeasurementOutputs checks for.
        readonly Lazy<ILogging<ClfsDeviceManagerImplementation>> logging;
        public ILogging Logging => logging?.Value;

        [ImportingConstructor]
        internal ClfsDeviceManagerImplementation(
            IActionQueue actionQueue,
            IRemSessionStorage<ClfsSession> sessionStorage,
            IDeviceCallback deviceCallback,
            ISelmeMexFactory apiFactory,
            INetworkScannerApiAccessor networkScannerApiAccessor,
            [Instance(IsOptional = true)] Lazy<ILogging<ClfsDeviceManagerImplementation>> logging = null)
        {
            this.logging = logging;
            this.actionQueue = actionQueue;
            this.sessionStorage = sessionStorage;
            this.deviceCallback = deviceCallback;
            this.apiFactory = apiFactory;
            this.networkScannerApiAccessor = networkScannerApiAccessor;
        }

        // A null or empty string throws before anything is logged; whitespace-only input is passed
        // on to the network scanner unchanged.
        public void TestNetworkAddressForDevice(string hostnameOrAddress)
        {
            if (String.IsNullOrEmpty(hostnameOrAddress))
            {
                throw new ArgumentException($"{nameof(TestNetworkAddressForDevice)}: hostname or address cannot be null or empty.");
            }
            this.Log().Info(Invariant($"{nameof(TestNetworkAddressForDevice)} for hostname or address: {hostnameOrAddress}"));

            networkScannerApiAccessor.TestNetworkAddressForDevice(hostnameOrAddress);
        }

        // Does nothing if the id already exists, so an existing session keeps its wrapper and
        // setup. Otherwise it creates the session, attaches an EqualizeSetup and a factory-built
        // wrapper wired to the preview collector and the error, target and audiometric-data
        // delegates, then persists the result.
        public void OpenSession(string clfsSessionId)
        {
            this.Log().Info(Invariant($"{nameof(OpenSession)} with clfs session id: {clfsSessionId}) and callbacks: {deviceCallback}"));

            using (Sensor(nameof(OpenSession)))
            {
                var sessionIds = sessionStorage.GetSessionIds();
                // A null id list from storage is treated the same as an empty one.
                if (sessionIds != null && sessionIds.Contains(clfsSessionId))
                {
                    this.Log().Info("CLFS session already exists.");
                    return;
                }

                sessionStorage.CreateSession(clfsSessionId);
                var session = sessionStorage.GetSession(clfsSessionId);

                session.EqualizeSetup = new EqualizeSetup(clfsSessionId, deviceCallback);

                var measurementPreview = new MeasurementPreviewCollector(Logging, clfsSessionId, deviceCallback);
                var wrapper = apiFactory.Create();
                wrapper.SetMeasurementPreview(measurementPreview);
                wrapper.SetDeviceErrorOccuredDelagate(clfsSessionId, deviceCallback);
                wrapper.SetTargetCalculatedDelegate(clfsSessionId, deviceCallback);
                wrapper.SetAudiometricDataCalculatedDelegate(clfsSessionId, deviceCallback);
                session.ApiWrapper = wrapper;

                // The configured session is written back so that later GetSession calls see the
                // EqualizeSetup and ApiWrapper.
                sessionStorage.SetSession(session);
            }
        }

        // If the session is unknown, nothing happens and no connection state is reported.
        // Otherwise the callback sees Connecting, followed by Connected or Failed depending on the
        // wrapper's Connect result.
        public void Connect(string clfsSessionId, LaunchConfiguration launchConfig)
        {
            if (launchConfig == null)
            {
                throw new ArgumentNullException(nameof(launchConfig), "Configuration should not be null");
            }

            this.Log().Info(Invariant($"{nameof(Connect)} with clfs session id: {clfsSessionId} and configuration: {launchConfig}"));

            using (Sensor(nameof(Connect)))
            {
                var session = sessionStorage.GetSession(clfsSessionId);
                if (session != null)
                {
                    deviceCallback.ConnectionChanged(clfsSessionId, ConnectionState.Connecting);
                    var isConnected = session.ApiWrapper.Connect(launchConfig);
                    // Max SPL from the launch configuration is applied only after a successful
                    // connect, and its timing is measured under its own sensor.
                    if (isConnected)
                    {
                        this.Log().Info(Invariant($"{nameof(MaxSPLSetter.SetMaxSPL)} with clfs session id: {clfsSessionId}"));
                        using (Sensor(nameof(MaxSPLSetter.SetMaxSPL)))
                        {
                            var maxSPLSetter = new MaxSPLSetter(session.ApiWrapper);
                            maxSPLSetter.SetMaxSPL(launchConfig.MaxSPL);
                        }
                    }
                    deviceCallback.ConnectionChanged(clfsSessionId, isConnected ? ConnectionState.Connected : ConnectionState.Failed);
                }
            }
        }

        // Reports Disconnecting and then Disconnected around the wrapper call; an unknown session
        // id is ignored without any callback.
        public void Disconnect(string clfsSessionId)
        {
            this.Log().Info(Invariant($"{nameof(Disconnect)} with clfs session id: {clfsSessionId}"));

            using (Sensor(nameof(Disconnect)))
            {
                var session = sessionStorage.GetSession(clfsSessionId);
                if (session != null)
                {
                    deviceCallback.ConnectionChanged(clfsSessionId, ConnectionState.Disconnecting);
                    session.ApiWrapper.Disconnect();
                    deviceCallback.ConnectionChanged(clfsSessionId, ConnectionState.Disconnected);
                }
            }
        }

        // Only removes the session from storage; it neither disconnects the device nor reports a
        // connection change.
        public void CloseSession(string clfsSessionId)
        {
            this.Log().Info(Invariant($"{nameof(CloseSession)} with clfs session id: {clfsSessionId}"));

            using (Sensor(nameof(CloseSession)))
            {
                sessionStorage.DeleteSession(clfsSessionId);
            }
        }

        public Rationale[] GetMeasurementRationales(string clfsSessionId)
        {
            this.Log().Info(Invariant($"{nameof(GetMeasurementRationales)} with clfs session id: {clfsSessionId}"));

            using (Sensor(nameof(GetMeasurementRationales)))
            {
                // A missing session gives null here, so the caller gets an empty array instead of
                // null.
                var rationales = sessionStorage.GetSession(clfsSessionId)?.ApiWrapper.GetMeasurementRationales();
                return rationales ?? Array.Empty<Rationale>();
            }
        }

        public MeasurementStimulus[] GetMeasurementStimuli(string clfsSessionId)
        {
            this.Log().Info(Invariant($"{nameof(GetMeasurementStimuli)} with clfs session id: {clfsSessionId}"));

            using (Sensor(nameof(GetMeasurementStimuli)))
            {
                // Same pattern as the rationales: a missing session yields an empty array.
                var stimuli = sessionStorage.GetSession(clfsSessionId)?.ApiWrapper.GetMeasurementStimuli();
                return stimuli ?? Array.Empty<MeasurementStimulus>();
            }
        }

        // Queue context for measurement work, for example "s1" gives "s1Measure". This keeps
        // measurement items apart from actions queued under the plain id, so StopMeasurement can
        // cancel only the measurement items.
        string MeasurementContext(string clfsSessionId) => clfsSessionId + "Measure";

        public void StartMeasurement(string clfsSessionId, MeasurementComposition measurementComposition)
        {
            this.Log().Info(Invariant($"{nameof(StartMeasurement)} with clfs session id: {clfsSessionId}"));

            using (Sensor("Measure"))
            {
                deviceCallback.MeasurementStarted(clfsSessionId);

                var clfsSession = sessionStorage.GetSession(clfsSessionId);
                // Stored so Retry can repeat this call; Retry recognises it by the closure's
                // method name containing "StartMeasurement".
                clfsSession.LastAction = () => StartMeasurement(clfsSessionId, measurementComposition);
                clfsSession.WasMeasurementStopped = false;
                // Outputs from the previous run are cleared and persisted before anything is
                // queued, so GetMeasurementOutputs does not return stale results while this run is
                // in progress.
                clfsSession.MeasurementOutputs.Clear();
                sessionStorage.SetSession(clfsSession);

                // Set by Retry when the device needs configuration; restoring here overwrites
                // LastAction with the restore call.
                if (clfsSession.DeviceConfigurationLost)
                {
                    RestoreDeviceConfiguration(clfsSessionId);
                }

                var isDeviceCalibrated = clfsSession.ApiWrapper.IsDeviceCalibrated(measurementComposition.InputLevels.StrictSides());
                // MeasurementStarted has already been reported, yet a null calibration answer ends
                // the call with no further callback.
                if (isDeviceCalibrated == null)
                {
                    return;
                }

                // When calibration is missing, the mode and the uncalibrated sides are reported
                // and nothing is queued.
                if (!isDeviceCalibrated.IsDeviceCalibrated)
                {
                    deviceCallback.DeviceUncalibrated(clfsSessionId, isDeviceCalibrated.Mode, isDeviceCalibrated.UncalibratedSides);
                    return;
                }

                clfsSession.ApiWrapper.OpenMeasurementSession(measurementComposition);
                // The sides are grouped by input level. For example, Left {L1, L2} and Right {L1}
                // become L1 → [Left, Right] and L2 → [Left]. Each level is then measured once for
                // all the sides that need it.
                var measurementTokens = new List<IFunctionToken<MeasurementOutput[]>>();
                var measuredLevels = new Dictionary<LevelId, IList<StrictSide>>();
                foreach (var side in measurementComposition.InputLevels.StrictSides())
                {
                    foreach (var level in measurementComposition.InputLevels.Value(side))
                    {
                        if (!measuredLevels.ContainsKey(level))
                        {
                            measuredLevels[level] = new List<StrictSide>();
                        }
                        measuredLevels[level].Add(side);
                    }
                }
                foreach (var inputLevel in measuredLevels)
                {
                    // One queued function per level on the measurement context. Inside it, a
                    // priority action on the session context marks the level's sides as running,
                    // and the Wait ensures that flag is stored before the device measures.
                    var token = actionQueue.QueueFunction(MeasurementContext(clfsSessionId), () =>
                    {
                        actionQueue.QueuePriorityAction(clfsSessionId, () =>
                        {
                            var updatedClfsSession = sessionStorage.GetSession(clfsSessionId);
                            foreach (var side in inputLevel.Value)
                            {
                                updatedClfsSession.IsMeasurementRunning.Assign(side, true);
                            }
                            sessionStorage.SetSession(updatedClfsSession);
                        }, "StartMeasurement").Wait();
                        // Uses the EqualizeSetup and ApiWrapper captured from the session fetched
                        // at the start, not the re-fetched session.
                        return Measure(clfsSession.EqualizeSetup, clfsSession.ApiWrapper, inputLevel.Value.ToArray(), inputLevel.Key);
                    }, "StartMeasurement");
                    measurementTokens.Add(token);
                }

                // Queued after all the per-level functions in the same context. It gathers their
                // token results, merges them with the wrapper's previously completed measurements
                // (Union with MeasurementOutputComparer drops duplicates), and hands the set to
                // CompleteMeasurement on the session context.
                actionQueue.QueueAction(MeasurementContext(clfsSessionId), () =>
                {
                    var measurements = CollectMeasurements(measurementTokens);
                    var previousCompletedMeasurements = clfsSession.ApiWrapper.GetPreviousCompletedMeasurements();
                    measurements = measurements.Union(previousCompletedMeasurements, new MeasurementOutputComparer()).ToArray();
                    actionQueue.QueueAction(clfsSessionId, () => CompleteMeasurement(clfsSessionId, measurementComposition, measurements), "StartMeasurement");
                }, "StartMeasurement");
            }
        }

        // Returns false when the session does not exist, instead of throwing.
        public bool IsMeasuring(string clfsSessionId, StrictSide side)
        {
            var session = sessionStorage.GetSession(clfsSessionId);
            return session != null && session.IsMeasurementRunning.Value(side);
        }

        // Skips null tokens, tokens whose Result is null and null outputs, then flattens what
        // remains into one array.
        MeasurementOutput[] CollectMeasurements(List<IFunctionToken<MeasurementOutput[]>> tokens)
        {
            return tokens
                .Where(token => token?.Result != null)
                .SelectMany(validToken => validToken.Result)
                .Where(measurement => measurement != null)
                .ToArray();
        }

        // Runs one device measurement for a level across the given sides and saves every output
        // back to the wrapper under its own side.
        MeasurementOutput[] Measure(EqualizeSetup eqSetup, ISelmeMexWrapper api, StrictSide[] sides, LevelId inputLevel)
        {
            this.Log().Debug("Entering measure block");

            // Arrays compare by reference here, so any new sides array replaces ActiveSide even
            // when it has the same contents.
            if (eqSetup.ActiveSide != sides)
            {
                eqSetup.ActiveSide = sides;
            }

            // A null result from the device counts as no results. Each non-null result expands
            // into outputs built from the wrapper's client data, the sides and the level.
            var measurements = (api.Measure(sides, inputLevel, eqSetup) ?? Array.Empty<IMeasurementResults>())
                .Where(a => a != null)
                .SelectMany(p => p.ToMeasurementOutput(api.GetClientData(), sides, inputLevel))
                .ToArray();

            foreach (var measurement in measurements)
            {
                api.SaveMeasurement(measurement.Side, inputLevel, measurement);
            }

            this.Log().Debug("Leaving measure block");

            return measurements.ToArray();
        }

        // Stores the merged outputs, clears both running flags and persists them, then reports
        // either finished (with the device setup) or stopped, depending on whether StopMeasurement
        // set WasMeasurementStopped.
        void CompleteMeasurement(string clfsSessionId, MeasurementComposition measurementComposition, MeasurementOutput[] measurements)
        {
            var clfsSession = sessionStorage.GetSession(clfsSessionId);
            clfsSession.MeasurementOutputs = measurements.ToList();
            clfsSession.IsMeasurementRunning.Left = false;
            clfsSession.IsMeasurementRunning.Right = false;
            sessionStorage.SetSession(clfsSession);

            if (!clfsSession.WasMeasurementStopped)
            {
                LogMeasurementOutputs(measurements);
                var deviceSetup = clfsSession.ApiWrapper.GetDeviceSetup();
                deviceCallback.MeasurementFinished(clfsSessionId, measurementComposition, measurements, deviceSetup);
            }
            else
            {
                // On the stopped path an empty result set only triggers a warning;
                // MeasurementStopped is reported either way.
                if (!clfsSession.MeasurementOutputs.Any())
                {
                    this.Log().Warn(Invariant($"{nameof(CompleteMeasurement)} No measurements outputs after completion!"));
                }
                deviceCallback.MeasurementStopped(clfsSessionId);
            }
        }

        // Writes nothing unless a logger exists and the performance sensor is enabled.
        void LogMeasurementOutputs(ICollection<MeasurementOutput> measurementOutputs)
        {
            if (Logging != null && Logging.IsSensorEnabled(PerformanceSensorName))
            {
                foreach (var measurementOutput in measurementOutputs)
                {
                    this.Log().Info(Invariant($"--- Measurement output for {measurementOutput.Side} side and level {measurementOutput.InputLevel} ---"));
                    // Uses reflection to find every public property of type Spectrum on the
                    // output, then sends each value to the sensor under that property's name.
                    foreach (var spectrum in measurementOutput.GetType().GetProperties().Where(x => x.PropertyType == typeof(Spectrum)))
                    {
                        var spectrumValue = (Spectrum)spectrum.GetValue(measurementOutput);
                        var spectrumName = spectrum.Name;
                        Logging.Sensor(spectrumValue, PerformanceSensorName, spectrumName);
                    }
                }
            }
        }

        // Marks the session as stopped and, when measurement items are still queued or a side is
        // running, queues a priority CancelAll on the measurement context and tells the device to
        // stop. It then clears the wrapper's measurements, resets both sides, persists the session
        // and reports MeasurementStopped.
        public void StopMeasurement(string clfsSessionId)
        {
            this.Log().Info(Invariant($"{nameof(StopMeasurement)} with clfs session id: {clfsSessionId}"));

            using (Sensor("StopMeasurement"))
            {
                var session = sessionStorage.GetSession(clfsSessionId);
                // This flag also makes a later CompleteMeasurement report MeasurementStopped
                // instead of MeasurementFinished, and makes CanStopMeasurement return false.
                session.WasMeasurementStopped = true;
                
                if (!actionQueue.IsQueueEmpty(MeasurementContext(clfsSessionId)) || session.IsMeasurementRunning.Left || session.IsMeasurementRunning.Right)
                {
                    this.Log().Debug($"Canceling measurement actions");
                    actionQueue.QueuePriorityAction(MeasurementContext(clfsSessionId), () =>
                        actionQueue.CancelAll(MeasurementContext(clfsSessionId)), "StopMeasurement");
                    session.ApiWrapper.StopMeasurement();

                    this.Log().Debug($"Waiting on measurement handle - START");
                    this.Log().Debug($"Waiting on measurement handle - DONE");
                }
                session.ApiWrapper.ClearMeasurements();
                session.IsMeasurementRunning.Assign(StrictSide.Left, false);
                session.IsMeasurementRunning.Assign(StrictSide.Right, false);
                sessionStorage.SetSession(session);
                
                this.Log().Debug($"Measurement stopped callback");
                deviceCallback.MeasurementStopped(clfsSessionId);
                
            }
        }

        // False while equalization is in progress or once a stop has been requested.
        public bool CanStopMeasurement(string clfsSessionId)
        {
            this.Log().Info(Invariant($"{nameof(CanStopMeasurement)} with clfs session id: {clfsSessionId}"));

            using (Sensor(nameof(CanStopMeasurement) + "Action"))
            {
                var session = sessionStorage.GetSession(clfsSessionId);
                return !session.EqualizeSetup.EqualizeInProgress && !session.WasMeasurementStopped;
            }
        }

        public bool CanStartMeasurement(string clfsSessionId)
        {
            this.Log().Info(Invariant($"{nameof(CanStartMeasurement)} with clfs session id: {clfsSessionId}"));

            using (Sensor(nameof(CanStartMeasurement) + "Action"))
            {
                // A missing session means no measurement can start; otherwise the wrapper decides.
                var session = sessionStorage.GetSession(clfsSessionId);
                if (session == null)
                {
                    return false;
                }
                return session.ApiWrapper.CanStartMeasurement();
            }
        }

        public MeasurementMode GetMeasurementMode(string clfsSessionId)
        {
            this.Log().Info(Invariant($"{nameof(GetMeasurementMode)} with clfs session id: {clfsSessionId}"));

            using (Sensor(nameof(GetMeasurementMode) + "Action"))
            {
                var session = sessionStorage.GetSession(clfsSessionId);
                return session.ApiWrapper.GetCurrentMeasurementMode();
            }
        }

        public Level[] GetMeasurementLevels(string clfsSessionId, MeasurementMode mode, StimulusId stimulusId)
        {
            this.Log().Info(Invariant($"{nameof(GetMeasurementLevels)} with clfs session id: {clfsSessionId}"));

            using (Sensor(nameof(GetMeasurementLevels)))
            {
                // A missing session yields an empty array.
                var levels = sessionStorage.GetSession(clfsSessionId)?.ApiWrapper.GetMeasurementLevels(mode, stimulusId);
                return levels ?? Array.Empty<Level>();
            }
        }

        public MeasurementOutput[] GetMeasurementOutputs(string clfsSessionId)
        {
            // Null session or null output list both give an empty array. The result is a new
            // array, so callers cannot change the stored list through it.
            return sessionStorage.GetSession(clfsSessionId)?.MeasurementOutputs?.ToArray() ?? Array.Empty<MeasurementOutput>();
        }

        // Repeats the session's last recorded action. The exception is a StartMeasurement on a
        // device that needs configuration: then the configuration loss is flagged, a priority
        // callback asks for configuration, and a restore followed by a stop is queued on the
        // measurement context.
        public void Retry(string clfsSessionId)
        {
            using (Sensor("Retry"))
            {
                var clfsSession = sessionStorage.GetSession(clfsSessionId);
                // Nothing recorded yet, so there is only a warning and no exception.
                if (clfsSession.LastAction == null)
                {
                    this.Log().Warn("No action to be retried");
                    return;
                }

                if (clfsSession.LastAction.Method.Name.Contains("StartMeasurement") && clfsSession.ApiWrapper.DoesDeviceNeedsConfiguration())
                {
                    clfsSession.DeviceConfigurationLost = true;
                    actionQueue.QueuePriorityAction(MeasurementContext(clfsSessionId), () =>
                        deviceCallback.DeviceConfigurationRequired(clfsSessionId), "Retry");
                    actionQueue.QueueAction(MeasurementContext(clfsSessionId), () =>
                    {
                        RestoreDeviceConfiguration(clfsSessionId);
                        StopMeasurement(clfsSessionId);
                    }, "Retry");
                    return;
                }

                // Runs synchronously on the caller's thread. This may be StartMeasurement,
                // SetDeviceConfiguration or RestoreDeviceConfiguration, whichever stored itself
                // last.
                clfsSession.LastAction();
            }
        }

        public Device GetDeviceInfo(string clfsSessionId)
        {
            this.Log().Info(Invariant($"{nameof(GetDeviceInfo)} with clfs session id: {clfsSessionId}"));

            using (Sensor("GetDeviceInfoAction"))
            {
                var session = sessionStorage.GetSession(clfsSessionId);
                return session.ApiWrapper.GetDeviceInfo();
            }
        }

        // Returns null when the session is unknown, when the wrapper returns no assessment, or
        // when the chosen side has no audiometry. Otherwise it converts that side's RECD with the
        // Verifit-measured source.
        public RECD GetMeasuredRecd(string clfsSessionId, StrictSide side)
        {
            this.Log().Info(Invariant($"{nameof(GetMeasuredRecd)} with clfs session id: {clfsSessionId}"));

            using (Sensor("GetMeasuredRecdAction"))
            {
                var session = sessionStorage.GetSession(clfsSessionId);
                if (session == null)
                {
                    return null;
                }

                var assessment = session.ApiWrapper.GetMeasuredRecd(side);
                var sideMeasurement = side == StrictSide.Left ? assessment?.LeftAudiometry : assessment?.RightAudiometry;
                return sideMeasurement?.recd.ToDeviceRecd(RECDSource.VerifitMeasured);
            }
        }

        public void SetDeviceConfiguration(string clfsSessionId, DeviceConfiguration deviceSetup)
        {
            this.Log().Info(Invariant($"{nameof(SetDeviceConfiguration)} with clfs session id: {clfsSessionId}"));

            using (Sensor(nameof(SetDeviceConfiguration)))
            {
                var session = sessionStorage.GetSession(clfsSessionId);
                // Recorded and persisted before the device call, so Retry can repeat this
                // configuration if the call fails.
                session.LastAction = () => SetDeviceConfiguration(clfsSessionId, deviceSetup);
                sessionStorage.SetSession(session);

                session.ApiWrapper.SetDeviceConfiguration(deviceSetup);

                deviceCallback.DeviceConfigurationChanged(clfsSessionId);
            }
        }

        public void SkipBinauralSoundFieldAssist(string clfsSessionId)
        {
            this.Log().Info(Invariant($"{nameof(SkipBinauralSoundFieldAssist)} with clfs session id: {clfsSessionId}"));

            using (Sensor(nameof(SkipBinauralSoundFieldAssist)))
            {
                // No null check: the session must exist.
                sessionStorage.GetSession(clfsSessionId).ApiWrapper.SkipBinauralSoundFieldAssist();
            }
        }

        // Records itself as LastAction, so a later Retry repeats the restore. The lost flag
        // becomes true again whenever TryRestoreDeviceConfiguration fails, and the next
        // StartMeasurement then retries the restore.
        void RestoreDeviceConfiguration(string clfsSessionId)
        {
            this.Log().Info(Invariant($"{nameof(RestoreDeviceConfiguration)} with clfs session id: {clfsSessionId}"));

            using (Sensor("TryRestoreDeviceConfiguration"))
            {
                var session = sessionStorage.GetSession(clfsSessionId);
                session.LastAction = () => RestoreDeviceConfiguration(clfsSessionId);
                sessionStorage.SetSession(session);

                session.DeviceConfigurationLost = !session.ApiWrapper.TryRestoreDeviceConfiguration();

                // Reported whether or not the restore succeeded.
                deviceCallback.DeviceConfigurationChanged(clfsSessionId);
            }
        }

        // Returns a disposable timing scope under the class's sensor name; the using blocks close
        // it even on an early return or an exception.
        IDisposable Sensor(string name)
        {
            return this.Log().CreatePerformanceSensor(PerformanceSensorName, name);
        }
    }
}
