/*
 * Adapts an IMC2 real-ear measurement module to the application's REM service interface. It starts
 * and stops equalization, measurements and tube calibration, forwards progress and end events to a
 * registered callback, and runs versioned custom commands for targets, calibration, discovery and
 * the probe guide. Subscribe has to come first, since most public methods return early while no
 * callback is set. A running activity is guarded by a 30-second countdown, while between
 * activities an 8-second timer checks that module heartbeats keep arriving. The activity flags are
 * wrappers shared with the tube calibration service, so both read and change the same state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Timer = System.Timers.Timer;
using Himsa.IMC2.DataDefinitions;
using Himsa.Noah.IMC;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.CustomCommand;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.CustomCommand.ProbeGuide;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.DocumentParsers;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemServiceAccessor;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.Support;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2
{
    /// <summary>
    /// Tracks one activity at a time. StartEqualization and StartMeasurement refuse to start while
    /// isActivityRunning is set, and the end, error and timeout paths clear it again.
    /// </summary>
    public sealed class IMC2RemService : IRemService, IDisposable, ILoggable
    {
        private readonly IIMC2Service imc2Service;
        private readonly IRemProgressDataConverter remProgressDataConverter;
        /// <summary>
        /// Start while an activity runs and Stop once a stop has been requested. The end handler
        /// copies it into the event arguments so the final status reflects whether the activity was
        /// stopped.
        /// </summary>
        private readonly ValueWrapper<IMC2ActivityContext> activityContext = new ValueWrapper<IMC2ActivityContext>(IMC2ActivityContext.Stop);
        /// <summary>
        /// Chooses how module errors are routed in Imc2ServiceOnErrorOccurred and which activity
        /// type goes into each reported state. Custom commands set it to GetTarget or
        /// CustomMeasurement as well.
        /// </summary>
        private readonly ValueWrapper<RemActivityType> currentActivity = new ValueWrapper<RemActivityType>(RemActivityType.Advanced);
        private readonly ValueWrapper<bool> isActivityRunning = new ValueWrapper<bool>(false);
        /// <summary>
        /// Sides of the last started activity. Timeout, error and stop paths reuse it when they
        /// report a status without being given sides.
        /// </summary>
        private IEnumerable<StrictSide> ActivitySide { get; set; }
        /// <summary>
        /// Level passed to the progress converter with every progress and end event.
        /// PrepareAudiologicalConditions sets it, and forces it to 90 for MPO signals.
        /// </summary>
        private int requestedInputLevel;
        private IRemServiceCallback remServiceCallback;
        /// <summary>
        /// Milliseconds the countdown timer allows without a progress event before the activity is
        /// treated as interrupted.
        /// </summary>
        private const int MAX_ACTIVITY_TIME = 30000;
        /// <summary>
        /// Used both as the heartbeat timer interval and as the largest gap allowed since the last
        /// heartbeat or received data.
        /// </summary>
        private const int CONNECTION_TIME = 8000;

        /// <summary>
        /// Created in the constructor but started only by the first module heartbeat, through
        /// EnableHeartbeatTimer.
        /// </summary>
        private readonly Timer heartbeatTimer;
        /// <summary>
        /// Kept in UTC and moved forward by heartbeats, received data and each reattachment of the
        /// timer handler.
        /// </summary>
        private DateTime heartbeatTimestamp;
        private const int REM_ACTIVITY_PROGRESS_INTERVAL = 250;
        private const int AIDED_RESPONSE_PROGRESS_INTERVAL = 250;

        /// <summary>
        /// One throttler per ear, so progress from the left and right sides is rate-limited
        /// independently.
        /// </summary>
        private readonly Sideable<ActionThrottler> actionThrottler;
        /// <summary>
        /// Replaced for every activity by PrepareTimersForActivity. The calibration service reads
        /// it through a delegate so that it always gets the current instance.
        /// </summary>
        private CountdownTimer countdownTimer;

        private readonly IMC2RemServiceProbeGuideControl probeGuideCtl;
        private readonly ITimerProvider timerProvider;
        private readonly IMC2CalibrationRemService calibrationRemService;
        /// <summary>
        /// Set by the ServerIsReady event. Until then SetMeasurementEnvironment only stores the
        /// value.
        /// </summary>
        private bool serverReady;
        private MeasurementEnvironment measurementEnvironment;

        public IIMCClient ImcClient
        {
            get { return imc2Service.ImcClient; }
        }
        public ILogging Logging { get; }

        public IMC2RemService(IIMC2Service service,
            IRemProgressDataConverter remProgressDataConverter,
            ILogging logger = null)
        {
            this.imc2Service = service;
            this.remProgressDataConverter = remProgressDataConverter;
            // Interval only. No Elapsed handler is attached and the timer is not started here.
            this.heartbeatTimer = new Timer(CONNECTION_TIME);
            Logging = logger;
            timerProvider = new TimerProvider();
            actionThrottler = new Sideable<ActionThrottler>()
            {
                Left = new ActionThrottler(null),
                Right = new ActionThrottler(null)
            };

            // The calibration service gets the shared wrappers and delegates back into this class,
            // so tube calibration uses the same timeout, result handling, progress and end
            // handlers as the other activities. The countdown getter is a lambda because the field
            // is replaced per activity.
            this.calibrationRemService = new IMC2CalibrationRemService(service, remProgressDataConverter, isActivityRunning, currentActivity,
                activityContext,
                (side, action) => PrepareTimersForActivity(side, action, RemActivityStatus.Error),
                (side, result, unsubscribeAction) =>
                    HandleResult(side, result, unsubscribeAction),
                () => this.countdownTimer, Imc2ServiceOnProgressing, Imc2ServiceOnActivityEnded);

            // The probe guide control receives remServiceCallback as it is at this point. The
            // callback is given to it later through Subscribe.
            this.probeGuideCtl = new IMC2RemServiceProbeGuideControl(timerProvider, remServiceCallback);
        }

        /// <summary>
        /// Runs every 8 s once heartbeats have started. Example: last heartbeat at t=0 and a tick
        /// at t=8.2 s gives a gap of 8.2 s, which is over 8 s, so the connection is reported lost.
        /// </summary>
        private void HeartBeatTimerElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            // The probe guide can ask to skip a single check. The flag is consumed so that the
            // next tick checks normally.
            if (probeGuideCtl.IgnoreDisconnectionOrInactivity)
            {
                probeGuideCtl.IgnoreDisconnectionOrInactivity = false;
                return;
            }

            if (DateTime.Now.ToUniversalTime() - heartbeatTimestamp > TimeSpan.FromMilliseconds(CONNECTION_TIME))
            {
                // Stops both the timer and heartbeat listening, so a lost connection is reported
                // once and not on every later tick.
                DisableHeartbeatTimer();
                IgnoreRemModuleHeartbeat();
                probeGuideCtl.InUnrecoverableState = false;
                // During an activity the loss is reported together with an Error status for its
                // sides. When idle, only the connection error is sent.
                if (isActivityRunning.Value)
                {
                    HandleActivityInterruptionAndSendConnectionLost(ActivitySide);
                }
                else
                {
                    remServiceCallback?.RemSystemStatusChanged(new RemSystemState
                    {
                        RemConnectionStatus = RemConnectionStatus.Error
                    });
                }
            }
        }

        /// <summary>
        /// Tears down in this order: disconnect the module, stop heartbeat handling, dispose the
        /// probe guide control and the countdown, then stop the heartbeat timer if it runs.
        /// </summary>
        public void Disconnect()
        {
            imc2Service.Disconnect();
            IgnoreRemModuleHeartbeat();
            probeGuideCtl.Dispose();
            countdownTimer?.Dispose();
            countdownTimer = null;
            if (heartbeatTimer.Enabled)
            {
                DisableHeartbeatTimer();
            }
        }

        public void StoreData()
        {
            imc2Service.StoreData();
        }

        public void StartTubeCalibration(IEnumerable<StrictSide> side)
        {
            // Kept here so StopTubeCalibration and the error paths can address the same sides.
            ActivitySide = side;
            calibrationRemService.StartTubeCalibration(side);
        }

        public void StartEqualization(IEnumerable<StrictSide> side,
            RemActivityType remActivityType, MeasurementEnvironment measurementEnvironment,
            int inputLevel, SignalType signal, int duration)
        {
            // The call is ignored without a callback or while another activity, including a tube
            // calibration, is running.
            if (remServiceCallback == null || isActivityRunning.Value)
            {
                return;
            }

            isActivityRunning.Value = true;
            currentActivity.Value = RemActivityType.Equalization;
            ActivitySide = side;
            // Start is set before the call to the module, so an end event arriving before any stop
            // request is reported as a normal end.
            activityContext.Value = IMC2ActivityContext.Start;
            MeasurementConditions measurementConditions = PrepareAudiologicalConditions(side, remActivityType, measurementEnvironment,
                inputLevel, signal, duration);
            // Handlers are attached before the module is started so that no early progress or end
            // event is missed. unsubscribeAction detaches exactly these two handlers on failure or
            // timeout.
            imc2Service.Progressing += Imc2ServiceOnProgressing;
            imc2Service.EqualizationEnded += Imc2ServiceOnActivityEnded;
            Action unsubscribeAction = () =>
            {
                imc2Service.Progressing -= Imc2ServiceOnProgressing;
                imc2Service.EqualizationEnded -= Imc2ServiceOnActivityEnded;
            };

            // Arms the 30 s countdown and pauses heartbeat monitoring before the start request,
            // because the module may not send heartbeats while it measures.
            PrepareTimersForActivity(side, unsubscribeAction);
            IMC2RetParam startMeasurementResult = imc2Service.StartEqualization(measurementConditions);
            // Passes no conditions, so a failed equalization always goes down the generic error
            // path and never the MPO path.
            HandleResult(side, startMeasurementResult, unsubscribeAction);
        }

        public void StartMeasurement(IEnumerable<StrictSide> side,
            RemActivityType remActivityType, MeasurementEnvironment measurementEnvironment,
            int inputLevel, int measurementCurveIndex, SignalType signal, int duration,
            VocalEffort vocalEffort = VocalEffort.Normal)
        {
            if (remServiceCallback == null || isActivityRunning.Value)
            {
                return;
            }

            isActivityRunning.Value = true;
            // Unlike equalization, the caller's type is stored, so the end state and error routing
            // use the specific measurement kind.
            currentActivity.Value = remActivityType;
            ActivitySide = side;
            activityContext.Value = IMC2ActivityContext.Start;

            MeasurementConditions measurementConditions = PrepareAudiologicalConditions(side, remActivityType, measurementEnvironment,
                inputLevel, signal, duration, vocalEffort);

            imc2Service.Progressing += Imc2ServiceOnProgressing;
            imc2Service.MeasurementEnded += Imc2ServiceOnActivityEnded;
            // Equalization is suppressed only for Advanced and aided measurements (AutoFit's follow its own
            // equalization step).
            imc2Service.SuppressEqualization(remActivityType is RemActivityType.Advanced or RemActivityType.Aided
                or RemActivityType.AutoAidedMeasurement or RemActivityType.ManualAidedMeasurement);
            Action unsubscribeAction = () =>
            {
                imc2Service.Progressing -= Imc2ServiceOnProgressing;
                imc2Service.MeasurementEnded -= Imc2ServiceOnActivityEnded;
            };

            // Same order as equalization: handlers attached, timers prepared, then the module is
            // asked to start.
            PrepareTimersForActivity(side, unsubscribeAction);
            var startMeasurementResult = imc2Service.StartMeasurement(measurementConditions, measurementCurveIndex);

            // Conditions are passed so that an MPO request the module does not support can be told
            // apart from other failures.
            HandleResult(side, startMeasurementResult, unsubscribeAction, measurementConditions);
        }

        /// <summary>
        /// Only a non-success return is acted on. On success, the progress and end events drive the
        /// rest.
        /// </summary>
        private void HandleResult(IEnumerable<StrictSide> side,
            IMC2RetParam startMeasurementResult,
            Action unsubscribeAction,
            MeasurementConditions? measurementConditions = null)
        {
            if (startMeasurementResult != IMC2RetParam.Success_0)
            {
                // An unsupported MPO measurement is reported as Aborted together with the MPO
                // capability marked unsupported. Every other failure is handled as a lost
                // connection.
                if (startMeasurementResult == IMC2RetParam.NotSupported_2 &&
                    measurementConditions.HasValue &&
                    measurementConditions.Value.MeasurementIdentification == TMeasurementIdentification.MPO)
                {
                    HandleMpoMeasurementNotSupportedError(side, unsubscribeAction);
                }
                else
                {
                    HandleError(side, unsubscribeAction);
                }
            }
        }

        /// <summary>The measurements StartMeasurement runs: its own and those the REM system manager starts for its names.</summary>
        private static bool IsMeasurement(RemActivityType activity) => activity is RemActivityType.Aided or RemActivityType.Advanced
            or RemActivityType.Quick or RemActivityType.SpeechMapping or RemActivityType.SpeechMappingWithRem or RemActivityType.ierSimSpeechMapping
            or RemActivityType.AutoAidedMeasurement or RemActivityType.ManualAidedMeasurement or RemActivityType.UnAidedMeasurement
            or RemActivityType.Recd or RemActivityType.NoiseMapping or RemActivityType.SpeechIntelligibilityIndex;

        /// <summary>
        /// Detaches the handlers and stops the countdown before reporting, so the timeout can no
        /// longer fire for this activity.
        /// </summary>
        private void HandleMpoMeasurementNotSupportedError(IEnumerable<StrictSide> side, Action unsubscribeAction)
        {
            unsubscribeAction.Invoke();
            countdownTimer.Stop();
            ClearStateAndSendActivityStatus(side, RemActivityStatus.Aborted);
            remServiceCallback?.RemCapabilityStatusChanged(RemCapability.Mpo, RemCapabilityValue.Unsupported);
        }

        /// <summary>
        /// Also used for connection errors raised by the module. It reports a connection error and
        /// an Error activity status for the sides.
        /// </summary>
        private void HandleError(IEnumerable<StrictSide> side, Action unsubscribeAction)
        {
            unsubscribeAction.Invoke();
            countdownTimer?.Stop();
            HandleActivityInterruptionAndSendConnectionLost(side);
        }

        /// <summary>
        /// Removes module heartbeat listening and the heartbeat timer handler, but leaves the timer
        /// running. The end handler attaches both again when the activity finishes.
        /// </summary>
        private void PrepareTimersForActivity(IEnumerable<StrictSide> side, Action unsubscribeAction, RemActivityStatus statusIfActivityInterrupted = RemActivityStatus.Error)
        {
            IgnoreRemModuleHeartbeat();
            IgnoreHeartbeatTimer();
            // Any earlier countdown is disposed so that only one timeout can fire. On expiry it
            // detaches the activity handlers and reports the given status, Error by default and
            // Stopped for stop requests.
            countdownTimer?.Dispose();
            countdownTimer = new CountdownTimer(() =>
                {
                    unsubscribeAction.Invoke();
                    HandleActivityInterruptionAndSendConnectionLost(side, statusIfActivityInterrupted);
                },
                MAX_ACTIVITY_TIME);
        }

        private void IgnoreRemModuleHeartbeat()
        {
            imc2Service.HeartbeatOccurred -= OnHeartbeatOccurred;
        }

        private void ListenRemModuleHeartbeat()
        {
            imc2Service.HeartbeatOccurred += OnHeartbeatOccurred;
        }

        private void DisableHeartbeatTimer()
        {
            IgnoreHeartbeatTimer();
            heartbeatTimer.Stop();
        }

        /// <summary>
        /// Starts the timer only once. Later heartbeats only move the timestamp forward.
        /// </summary>
        private void EnableHeartbeatTimer()
        {
            if (!heartbeatTimer.Enabled)
            {
                ListenToHeartbeatTimer();
                heartbeatTimer.Start();
            }
        }

        private void ListenToHeartbeatTimer()
        {
            // The timestamp is reset before the handler is attached, so the first check measures
            // from now and not from a heartbeat seen before the activity.
            heartbeatTimestamp = DateTime.Now.ToUniversalTime();
            heartbeatTimer.Elapsed += HeartBeatTimerElapsed;
        }

        private void IgnoreHeartbeatTimer()
        {
            heartbeatTimer.Elapsed -= HeartBeatTimerElapsed;
        }

        /// <summary>
        /// Always reports a connection error. An activity status follows only when sides are known.
        /// </summary>
        private void HandleActivityInterruptionAndSendConnectionLost(IEnumerable<StrictSide> side,
            RemActivityStatus remActivityStatus = RemActivityStatus.Error)
        {
            remServiceCallback?.RemSystemStatusChanged(new RemSystemState
            {
                RemConnectionStatus = RemConnectionStatus.Error
            });

            if (side != null)
            {
                ClearStateAndSendActivityStatus(side, remActivityStatus);
            }
        }

        private void ClearStateAndSendActivityStatus(IEnumerable<StrictSide> side, RemActivityStatus remActivityStatus)
        {
            // Only terminal statuses such as Error, Stopped or Aborted are accepted. NotActive or
            // Active throws, because this method ends the activity.
            if (remActivityStatus is RemActivityStatus.NotActive or RemActivityStatus.Active)
            {
                throw new ArgumentException($"Unhandled {nameof(remActivityStatus)} parameter value: {remActivityStatus}");
            }
            // A null side yields empty data without a side. Progress data is cleared and the
            // running flag dropped after the callback is sent.
            RemActivityState emptyState = remProgressDataConverter.CreateEmptyRemData(side != null ? HimsaConverter.ToTSide(side) : null);
            emptyState.ActivityStatus = remActivityStatus;
            emptyState.ActivityType = currentActivity.Value;
            remProgressDataConverter.ClearProgressData();
            remServiceCallback?.RemActivityStatusChanged(emptyState);
            isActivityRunning.Value = false;
        }

        public void StopTubeCalibration()
        {
            calibrationRemService.StopTubeCalibration(ActivitySide);
        }

        public void StopEqualization()
        {
            // When no equalization is running, a Stopped status is still sent so that the caller's
            // view is reset. ActivitySide may be null here.
            if (remServiceCallback == null ||
                !isActivityRunning.Value ||
                currentActivity.Value != RemActivityType.Equalization)
            {
                ClearStateAndSendActivityStatus(ActivitySide, RemActivityStatus.Stopped);
                return;
            }

            // A stop was already requested, so a second request only clears the running flag and
            // sends nothing to the module.
            if (activityContext.Value == IMC2ActivityContext.Stop)
            {
                isActivityRunning.Value = false;
                return;
            }

            // Context is set to Stop before the module call, so the later end event is reported as
            // stopped. The new countdown has an empty unsubscribe action and reports Stopped if no
            // end event arrives within 30 s.
            countdownTimer.Stop();
            activityContext.Value = IMC2ActivityContext.Stop;
            PrepareTimersForActivity(ActivitySide, () => { }, RemActivityStatus.Stopped);
            imc2Service.StopEqualization();
        }

        public void StopMeasurement()
        {
            if (remServiceCallback == null)
            {
                return;
            }

            // With no activity running, a Stopped status is sent so that the caller's state
            // matches.
            if (!isActivityRunning.Value)
            {
                ClearStateAndSendActivityStatus(ActivitySide, RemActivityStatus.Stopped);
                return;
            }

            // A running equalization or tube calibration is left alone here, since only
            // measurement types are stopped by this method.
            if (IsMeasurement(currentActivity.Value))
            {
                if (activityContext.Value == IMC2ActivityContext.Stop)
                {
                    isActivityRunning.Value = false;
                    return;
                }

                // The countdown is rearmed before the context changes and progress data is cleared
                // before the module is told to stop, so stale points are not merged into the final
                // result.
                countdownTimer.Stop();
                PrepareTimersForActivity(ActivitySide, () => { }, RemActivityStatus.Stopped);
                activityContext.Value = IMC2ActivityContext.Stop;
                remProgressDataConverter.ClearProgressData();
                imc2Service.StopMeasurement();
            }
        }

        public void SetMaxSoundlevel(IEnumerable<StrictSide> sides, Spectrum levels)
        {
            if (remServiceCallback == null)
            {
                return;
            }

            // Both arguments are required. Values must have at least as many entries as
            // Frequencies, because it is indexed by the same position.
            if (sides == null || levels == null)
            {
                this.Log().Error("SetMaxSoundLevel: Neither sides nor levels can be null");
                return;
            }

            MeasurementPoint[] measurementPoints = new MeasurementPoint[levels.Frequencies.Length];
            for (int i = 0; i < levels.Frequencies.Length; i++)
            {
                // Frequencies are truncated to whole numbers, so 1000.7 becomes 1000. Each point
                // is marked valid.
                measurementPoints[i] = new MeasurementPoint
                {
                    Frequency = (int)levels.Frequencies[i],
                    Output = (decimal)levels.Values[i],
                    Status = TPointStatus.Valid
                };
            }
            SoundLevel soundLevel = new SoundLevel
            {
                Side = HimsaConverter.ToTSide(sides),
                MeasurePoints = measurementPoints
            };

            // Any return other than success marks the capability unsupported. The outcome is
            // always reported back through the callback.
            RemCapabilityValue remCapabilityValue = imc2Service.SetMaxSoundLevel(soundLevel) == IMC2RetParam.Success_0
                ? RemCapabilityValue.Supported
                : RemCapabilityValue.Unsupported;
            remServiceCallback?.RemCapabilityStatusChanged(RemCapability.MaxSoundLevel, remCapabilityValue);
        }

        public void SetMeasurementEnvironment(MeasurementEnvironment measurementEnvironment)
        {
            // Stored even before the server is ready, so the ready handler can send it later
            // through the parameterless overload.
            this.measurementEnvironment = measurementEnvironment;

            if (serverReady)
            {
                PrepareSystem prepareSystem = CreatePrepareSystemObject(measurementEnvironment);
                imc2Service.SetMeasurementEnviorment(prepareSystem);
            }
        }

        public RemSignalProperties[] GetCSignals()
        {
            if (remServiceCallback == null)
            {
                return [];
            }

            // The signals come back untyped. An object that is not a SignalProperties yields an
            // empty result rather than an error.
            imc2Service.GetCSignals(out object signalsObject);

            // Each signal's frequency points are split into parallel arrays of frequency, input,
            // output, insertion gain and three percentiles. Example: three points give a 3-entry
            // frequencies array, and that same array is used by all six Spectrum objects. When a
            // signal has no spectrum, every array is null.
            return ((signalsObject as SignalProperties)?.Properties ?? Array.Empty<SignalProperty>())
                .Select(property => new { property, frequencies = property.FrequencySpectrum })
                .Select(a => new { a.property, frequencies = a.frequencies?.Select(f => (double)f.Frequency).ToArray() })
                .Select(a => new { a.property, a.frequencies, input = a.property.FrequencySpectrum?.Select(f => (double)f.Input).ToArray() })
                .Select(a => new { a.property, a.frequencies, a.input, output = a.property.FrequencySpectrum?.Select(f => (double)f.Output).ToArray() })
                .Select(a => new { a.property, a.frequencies, a.input, a.output, insertionGain = a.property.FrequencySpectrum?.Select(f => (double)f.InsertionGain).ToArray() })
                .Select(a => new { a.property, a.frequencies, a.input, a.output, a.insertionGain, percentile1 = a.property.FrequencySpectrum?.Select(f => (double)f.Percentile1).ToArray() })
                .Select(a => new { a.property, a.frequencies, a.input, a.output, a.insertionGain, a.percentile1, percentile2 = a.property.FrequencySpectrum?.Select(f => (double)f.Percentile2).ToArray() })
                .Select(a => new { a.property, a.frequencies, a.input, a.output, a.insertionGain, a.percentile1, a.percentile2, percentile3 = a.property.FrequencySpectrum?.Select(f => (double)f.Percentile3).ToArray() })
                .Select(a => new RemSignalProperties
                {
                    FrequencyMax = a.property.FrequencyMax,
                    FrequencyMin = a.property.FrequencyMin,
                    LevelSplMax = a.property.LevelSplMax,
                    LevelSplMin = a.property.LevelSplMin,
                    RMSValue = a.property.RMSValue,
                    SignalName = a.property.SignalName,
                    SignalType = HimsaConverter.ToSignalType(a.property.SignalType),
                    Input = new Spectrum
                    {
                        Frequencies = a.frequencies,
                        Values = a.input
                    },
                    Output = new Spectrum
                    {
                        Frequencies = a.frequencies,
                        Values = a.output
                    },
                    InsertionGain = new Spectrum
                    {
                        Frequencies = a.frequencies,
                        Values = a.insertionGain
                    },
                    Percentile1 = new Spectrum
                    {
                        Frequencies = a.frequencies,
                        Values = a.percentile1
                    },
                    Percentile2 = new Spectrum
                    {
                        Frequencies = a.frequencies,
                        Values = a.percentile2
                    },
                    Percentile3 = new Spectrum
                    {
                        Frequencies = a.frequencies,
                        Values = a.percentile3
                    },
                })
                .ToArray();
        }

        public RemCouplerType[] GetCCouplerCodes()
        {
            if (remServiceCallback == null)
            {
                return [];
            }

            // As the measurement types: the module reports its coupler codes as numbers of RemCouplerType.
            imc2Service.GetCCouplerCodes(out object couplerCodes);
            // Returns null, not an empty array, when the reply is not CouplerCodes or has no
            // codes.
            return (couplerCodes as CouplerCodes?)?.Codes?.Select(c => (RemCouplerType)c).ToArray();
        }

        public RemMeasurementType[] GetCMeasTypes()
        {
            if (remServiceCallback == null)
            {
                return [];
            }

            imc2Service.GetCMeasTypes(out object measTypes);
            // Each reported measurement type number is cast straight to RemMeasurementType. A
            // reply of another type gives null.
            return (measTypes as MeasurementTypes?)?.MeasTypes?.Select(c => (RemMeasurementType)c).ToArray();
        }

        public RemTargetInfo GetRemTargetInfo()
        {
            if (remServiceCallback == null)
            {
                return null;
            }

            // Marking the activity as GetTarget routes any module error raised during this command
            // to the GetTarget branch of the error handler, which does not stop a measurement.
            currentActivity.Value = RemActivityType.GetTarget;
            DocumentParser documentParser = new DocumentParser();
            string requestString = documentParser.SerializeRequest("GetTargetInfo", "1.0.0");
            imc2Service.SendCustomCommand(requestString, out string messageResponse);
            // The deserialization result is not checked, so a failed parse hands the converter
            // whatever the out parameter holds.
            documentParser.TryDeserializeResponse(messageResponse, out TargetInfoDTO remTargetInfo);

            return DTOConverter.ToRemTargetInfo(remTargetInfo);
        }

        public RemTarget GetRemTarget(RemTargetParameters remTargetParameters)
        {
            if (remServiceCallback == null)
            {
                return null;
            }

            currentActivity.Value = RemActivityType.GetTarget;
            DocumentParser documentParser = new DocumentParser();
            string requestString = documentParser.SerializeRequest(DTOConverter.ToTargetParametersDTO(remTargetParameters), "GetTarget", "1.0.0");
            IMC2RetParam result = imc2Service.SendCustomCommand(requestString, out string messageResponse);

            // A target is built only when both the command and the parse succeed. The input level
            // and side come from the request, not from the reply.
            if (result == IMC2RetParam.Success_0 && documentParser.TryDeserializeResponse(messageResponse, out TargetDTO target))
            {
                return DTOConverter.ToRemTarget(target, remTargetParameters.InputLevel, remTargetParameters.Side);
            }

            // A failure is reported to the callback only when the reply holds an error document.
            // Any other failure just returns null.
            if (documentParser.TryDeserializeError(messageResponse, out ErrorDTO error))
            {
                RemErrorDescriptor errorDescription = new RemErrorDescriptor()
                {
                    Category = HimsaConverter.ToRemErrorCategory(IMCErrorType.NoDataError),
                    Message = error.Message
                };
                remServiceCallback?.ErrorOccurred(errorDescription);
            }

            return null;
        }

        public void ShowModule()
        {
            throw new NotSupportedException($"{nameof(IMC2RemService)}.{nameof(ShowModule)} is not supported.");
        }

        public void SendPrescriptionDataToRem(RemSetPrescriptionData prescriptionData)
        {
            throw new NotSupportedException($"{nameof(IMC2RemService)}.{nameof(SendPrescriptionDataToRem)} is not supported.");
        }

        public void SendTargetDataToRem(RemSetTargetData requestTargetData)
        {
            throw new NotSupportedException($"{nameof(IMC2RemService)}.{nameof(SendTargetDataToRem)} is not supported.");
        }

        public void SetTargetCurve(TargetCurve target)
        {
            // The result is always logged. Only NotSupported changes state, by marking custom
            // target curves unsupported. Other failures go unreported.
            var result = imc2Service.SetTargetCurve(target);
            this.Log().Debug($"{nameof(SetTargetCurve)}: {result} received");
            if (result == IMC2RetParam.NotSupported_2)
            {
                remServiceCallback?.RemCapabilityStatusChanged(
                    RemCapability.SetCustomTargetCurve,
                    RemCapabilityValue.Unsupported);
            }
        }

        public string[] Discovery()
        {
            if (remServiceCallback == null)
            {
                return [];
            }

            currentActivity.Value = RemActivityType.GetTarget;
            DocumentParser documentParser = new DocumentParser();

            string requestString = documentParser.SerializeRequest(nameof(Discovery), "1.0.0");
            IMC2RetParam result = imc2Service.SendCustomCommand(requestString, out string messageResponse);

            if (result == IMC2RetParam.Success_0 && documentParser.TryDeserializeResponse(messageResponse, out DiscoveryDTO discovery))
            {
                // Keeps each method that lists at least one version starting with "1.". Example:
                // versions ["2.0.0", "1.1.0"] keep the method and ["2.0.0"] drops it.
                return discovery.Methods
                    .Where(method =>
                        method.Versions.FirstOrDefault(version =>
                            version.StartsWith("1.", StringComparison.Ordinal)) != null)
                    .Select(method => method.Name)
                    .ToArray();
            }

            return [];
        }

        public Sideable<RemCalibration> RequestCalibration()
        {
            if (remServiceCallback == null)
            {
                return new Sideable<RemCalibration>();
            }

            currentActivity.Value = RemActivityType.GetTarget;
            DocumentParser parser = new DocumentParser();

            string requestString = parser.SerializeRequest("GetCalibration", "1.0.0");
            IMC2RetParam result = imc2Service.SendCustomCommand(requestString, out string messageResponse);

            // A failed command or an unparsable reply both give an empty Sideable rather than
            // null.
            if (result != IMC2RetParam.Success_0 || !parser.TryDeserializeResponse(messageResponse, out CalibrationsDTO calibration))
            {
                return new Sideable<RemCalibration>();
            }

            return DTOConverter.ToRemCalibration(calibration);
        }

        public ProbeGuideConfig PrepareProbeGuide()
        {
            if (remServiceCallback == null)
            {
                return null;
            }

            // The probe guide control decides whether it is in an unrecoverable state. If it is,
            // the request is not sent.
            if (this.probeGuideCtl.HandleUnrecoverableState())
            {
                return null;
            }

            this.currentActivity.Value = RemActivityType.GetTarget;
            DocumentParser parser = new DocumentParser();
            string requestString = parser.SerializeRequest(nameof(PrepareProbeGuide), "1.0.0");
            IMC2RetParam result = imc2Service.SendCustomCommand(requestString, out string messageResponse);

            if (result == IMC2RetParam.Success_0 && parser.TryDeserializeResponse(messageResponse, out PrepareProbeGuideDTO probeTubeConfig))
            {
                return DTOConverter.ToProbeTubeConfig(probeTubeConfig);
            }

            // NotSupported from the module and the error code -32601 in the reply both mark the
            // probe guide unsupported. Any other error code is passed to the probe guide control.
            if (result == IMC2RetParam.NotSupported_2)
            {
                this.remServiceCallback?.RemCapabilityStatusChanged(RemCapability.ProbeGuide,
                    RemCapabilityValue.Unsupported);
                return null;
            }

            if (parser.TryDeserializeError(messageResponse, out ErrorDTO error))
            {
                if (error.Code == -32601)
                {
                    this.remServiceCallback?.RemCapabilityStatusChanged(RemCapability.ProbeGuide,
                        RemCapabilityValue.Unsupported);
                }
                else
                {
                    this.probeGuideCtl.HandleCustomError(error);
                }

                return null;
            }

            // Reached when the command returned something other than NotSupported and the reply
            // held neither a usable response nor an error.
            this.Logging?.Error($"{nameof(PrepareProbeGuide)}: Failed to deserialize response. Result: {result}.");
            return null;
        }

        public void StartProbeGuide(StrictSide side)
        {
            if (this.remServiceCallback == null)
            {
                return;
            }

            if (this.probeGuideCtl.HandleUnrecoverableState())
            {
                return;
            }

            // CustomMeasurement sends later module errors to ProbeGuideGenericError, and it is the
            // only state StopProbeGuide accepts.
            this.currentActivity.Value = RemActivityType.CustomMeasurement;
            DocumentParser parser = new DocumentParser();
            var side1 = new StartProbeGuideDTO()
            {
                Side = side.ToString()
            };
            string requestString =
                parser.SerializeRequest(side1, nameof(StartProbeGuide), "1.0.0");
            IMC2RetParam result = this.imc2Service.SendCustomCommand(requestString, out string messageResponse);

            // An error document in the reply wins, even when the command itself returned success.
            if (parser.TryDeserializeError(messageResponse, out ErrorDTO error))
            {
                this.probeGuideCtl.HandleCustomError(error);
                return;
            }

            if (result == IMC2RetParam.Success_0)
            {
                // The probe guide is marked running for the side that was requested, not for a
                // side read from the reply.
                this.probeGuideCtl.HandleStatus(ProbeGuideStatus.Running, side);
                return;
            }

            this.Logging?.Error($"{nameof(StartProbeGuide)}: Failed to deserialize response. Result: {result}.");
        }

        public void StopProbeGuide()
        {
            // The public stop handles the reply. The error path uses the private overload without
            // it.
            this.StopProbeGuide(true);
        }

        public void CloseProbeGuide()
        {
            if (this.remServiceCallback == null)
            {
                return;
            }

            if (this.probeGuideCtl.HandleUnrecoverableState())
            {
                return;
            }

            // Closing moves the activity back to GetTarget, so later errors no longer go to the
            // probe guide handlers.
            this.currentActivity.Value = RemActivityType.GetTarget;
            DocumentParser parser = new DocumentParser();
            string requestString = parser.SerializeRequest(nameof(CloseProbeGuide), "1.0.0");
            IMC2RetParam result = this.imc2Service.SendCustomCommand(requestString, out string messageResponse);

            // As in StartProbeGuide, an error document is checked before the command result.
            if (parser.TryDeserializeError(messageResponse, out ErrorDTO error))
            {
                this.probeGuideCtl.HandleCustomError(error);
                return;
            }

            if (result == IMC2RetParam.Success_0)
            {
                this.probeGuideCtl.HandleClose();
                return;
            }

            this.Logging?.Error($"{nameof(CloseProbeGuide)}: Failed to deserialize response. Result: {result}.");
        }

        /// <summary>
        /// Private and called only from the ServerIsReady handler: connect first, then show the
        /// module.
        /// </summary>
        private void Connect()
        {
            imc2Service.Connect();
            imc2Service.ShowModule();
        }

        public void SetMeasurementEnvironment()
        {
            SetMeasurementEnvironment(measurementEnvironment);
        }

        /// <summary>
        /// Used when the module disconnects or fails to prepare. It detaches every module handler,
        /// including the calibration service's, and stops the heartbeat timer. Subscribe has to run
        /// again to receive events.
        /// </summary>
        private void Unsubscribe()
        {
            IgnoreRemModuleHeartbeat();
            imc2Service.DataReceived -= Imc2ServiceOnDataReceived;
            imc2Service.Progressing -= Imc2ServiceOnProgressing;
            imc2Service.EqualizationEnded -= Imc2ServiceOnActivityEnded;
            imc2Service.MeasurementEnded -= Imc2ServiceOnActivityEnded;
            imc2Service.TubeCalibrationEnded -= Imc2ServiceOnActivityEnded;
            imc2Service.ServerIsReady -= Imc2ServiceOnServerIsReady;
            imc2Service.Connected -= Imc2ServiceOnConnected;
            imc2Service.Disconnected -= Imc2ServiceOnDisconnected;
            imc2Service.PrepareSystemFailed -= Imc2ServicePrepareSystemFailed;
            imc2Service.ErrorOccurred -= Imc2ServiceOnErrorOccurred;
            imc2Service.ExternalEvent -= Imc2ServiceOnExternalEvent;
            this.calibrationRemService.Unsubscribe();
            DisableHeartbeatTimer();
        }

        /// <summary>
        /// The first heartbeat starts the timer, and every heartbeat moves the timestamp forward.
        /// </summary>
        private void OnHeartbeatOccurred(object sender, IMC2DataReadyEventArgs imc2DataReadyEventArgs)
        {
            EnableHeartbeatTimer();
            heartbeatTimestamp = DateTime.Now.ToUniversalTime();
        }

        /// <summary>
        /// Any data from the module counts as a sign of life, the same as a heartbeat, for the
        /// staleness check.
        /// </summary>
        private void Imc2ServiceOnDataReceived(object sender, EventArgs eventArgs)
        {
            heartbeatTimestamp = DateTime.Now.ToUniversalTime();
        }

        private void Imc2ServiceOnDisconnected(object sender, EventArgs eventArgs)
        {
            // Handlers are removed before reporting. The probe guide flag suppresses exactly one
            // NotConnected report and is then reset.
            Unsubscribe();

            if (probeGuideCtl.IgnoreDisconnectionOrInactivity)
            {
                probeGuideCtl.IgnoreDisconnectionOrInactivity = false;
            }
            else
            {
                remServiceCallback?.RemSystemStatusChanged(new RemSystemState
                {
                    RemConnectionStatus = RemConnectionStatus.NotConnected
                });
            }
        }

        private void Imc2ServicePrepareSystemFailed(object sender, EventArgs e)
        {
            Unsubscribe();
            remServiceCallback?.RemSystemStatusChanged(new RemSystemState
            {
                RemConnectionStatus = RemConnectionStatus.Error
            });
        }

        private void Imc2ServiceOnConnected(object sender, EventArgs eventArgs)
        {
            remServiceCallback?.RemSystemStatusChanged(new RemSystemState
            {
                RemConnectionStatus = RemConnectionStatus.Connected
            });
        }

        private void Imc2ServiceOnErrorOccurred(object sender, IMC2ErrorDataEventArgs imc2ErrorDataEventArgs)
        {
            // A connection error ends whatever activity is running through the error path. All
            // four activity handlers are detached, because the running activity type is not
            // checked.
            if (imc2ErrorDataEventArgs.ErrorType == IMCErrorType.ConnectionError)
            {
                Action unsubscribeAction = () =>
                {
                    imc2Service.Progressing -= Imc2ServiceOnProgressing;
                    imc2Service.EqualizationEnded -= Imc2ServiceOnActivityEnded;
                    imc2Service.MeasurementEnded -= Imc2ServiceOnActivityEnded;
                    imc2Service.TubeCalibrationEnded -= Imc2ServiceOnActivityEnded;
                };
                HandleError(ActivitySide, unsubscribeAction);
                return;
            }

            RemErrorCategory remErrorCategory = HimsaConverter.ToRemErrorCategory(imc2ErrorDataEventArgs.ErrorType);
            RemErrorDescriptor remErrorDescriptor = new RemErrorDescriptor
            {
                Category = remErrorCategory,
                Message = imc2ErrorDataEventArgs.Message
            };

            // Other errors first stop the activity they belong to and are then forwarded. Two
            // cases are swallowed and never forwarded: tube calibration not plugged after a stop
            // was requested, and a missing calibration while fetching a target.
            switch (currentActivity.Value)
            {
                case RemActivityType.Calibration:
                case RemActivityType.TubeCalibration:
                    if (remErrorCategory == RemErrorCategory.TubeCalibration_NotPlugged &&
                        activityContext.Value == IMC2ActivityContext.Stop)
                    {
                        return;
                    }

                    this.StopTubeCalibration();
                    break;
                case RemActivityType.Equalization:
                    this.StopEqualization();
                    break;
                // Covers every type in IsMeasurement. Types matching no case, such as Calibration
                // being absent from it, fall through and are only forwarded.
                case var activity when IsMeasurement(activity):
                    StopMeasurement();
                    break;
                case RemActivityType.GetTarget:
                    if (remErrorCategory == RemErrorCategory.GetTarget_NoCalibrationAvailable)
                    {
                        return;
                    }

                    break;
                case RemActivityType.CustomMeasurement:
                    // Probe guide errors update the probe guide control and send a stop without
                    // handling its reply, since the error is forwarded right after.
                    this.ProbeGuideGenericError(remErrorDescriptor.Category);
                    break;
            }

            remServiceCallback?.ErrorOccurred(remErrorDescriptor);
        }

        /// <summary>
        /// Shared by equalization, measurement and tube calibration. It detaches every end handler,
        /// so whichever activity finished, none stays attached.
        /// </summary>
        private void Imc2ServiceOnActivityEnded(object sender, IMC2DataReadyEventArgs imc2DataReadyEventArgs)
        {
            imc2Service.EqualizationEnded -= Imc2ServiceOnActivityEnded;
            imc2Service.MeasurementEnded -= Imc2ServiceOnActivityEnded;
            imc2Service.TubeCalibrationEnded -= Imc2ServiceOnActivityEnded;
            imc2Service.Progressing -= Imc2ServiceOnProgressing;
            // The countdown is stopped and heartbeat monitoring resumed, with a fresh timestamp,
            // before the result is reported.
            countdownTimer.Stop();
            ListenRemModuleHeartbeat();
            ListenToHeartbeatTimer();
            // The context tells the converter whether the end followed a stop request. Start and
            // Stop are mapped to the activity status here.
            imc2DataReadyEventArgs.Context = activityContext.Value;
            var side = HimsaConverter.ToTSide(ActivitySide);
            var remActivityState = remProgressDataConverter.CreateEmptyRemData(side);
            remActivityState.ActivityType = currentActivity.Value;
            remActivityState.ActivityStatus = HimsaConverter.ToRemActivityStatus(imc2DataReadyEventArgs.Context);
            // Final data is converted with the final flag set, and the converter's progress buffer
            // is then cleared for the next activity.
            remProgressDataConverter.SetProgressData(imc2DataReadyEventArgs, remActivityState, requestedInputLevel, side, true);
            remProgressDataConverter.ClearProgressData();
            // An end result carrying no spectra is reported as Error instead of the mapped status.
            if (IsRemActivityStateInvalid(remActivityState, side))
            {
                remActivityState.ActivityStatus = RemActivityStatus.Error;
            }

            remServiceCallback?.RemActivityStatusChanged(remActivityState);
            isActivityRunning.Value = false;
        }

        private void Imc2ServiceOnProgressing(object sender, IMC2DataReadyEventArgs imc2DataReadyEventArgs)
        {
            // Every progress event restarts the 30 s timeout, even when it carries no points, so a
            // module that keeps reporting never times out.
            countdownTimer.Restart();

            if (imc2DataReadyEventArgs.MeasurementPoints.IsNullOrEmpty())
            {
                return;
            }

            // The state takes its side from the event, while data conversion uses ActivitySide.
            // Both are passed on.
            var remActivityState = remProgressDataConverter.CreateEmptyRemData(imc2DataReadyEventArgs.Side);
            remActivityState.ActivityType = currentActivity.Value;
            remActivityState.ActivityStatus = RemActivityStatus.Active;
            var side = HimsaConverter.ToTSide(ActivitySide);
            // Aided responses and other activities have separate interval constants, both
            // currently 250 ms.
            TimeSpan progressTimeInterval = currentActivity.Value == RemActivityType.Aided
                ? TimeSpan.FromMilliseconds(AIDED_RESPONSE_PROGRESS_INTERVAL)
                : TimeSpan.FromMilliseconds(REM_ACTIVITY_PROGRESS_INTERVAL);

            Action onThrottledAction = () =>
            {
                remProgressDataConverter.SetProgressData(imc2DataReadyEventArgs, remActivityState, requestedInputLevel, side, false);
                remServiceCallback?.RemActivityStatusChanged(remActivityState);
            };

            // Each ear's throttler limits how often the state is sent. For Both, the same action
            // is handed to both throttlers. Any other side value sends nothing.
            switch (imc2DataReadyEventArgs.Side)
            {
                case TSide.Left:
                    actionThrottler.Left.ThrottleAction(progressTimeInterval, onThrottledAction);
                    break;
                case TSide.Right:
                    actionThrottler.Right.ThrottleAction(progressTimeInterval, onThrottledAction);
                    break;
                case TSide.Both:
                    actionThrottler.Left.ThrottleAction(progressTimeInterval, onThrottledAction);
                    actionThrottler.Right.ThrottleAction(progressTimeInterval, onThrottledAction);
                    break;
            }
        }

        private void Imc2ServiceOnExternalEvent(object sender, IMC2DataReadyEventArgs e)
        {
            DocumentParser parser = new DocumentParser();
            string methodName = parser.GetMethodName(e.Message);
            // Only ProbeGuideValue notifications are handled. Any other method name is ignored.
            if (methodName == "ProbeGuideValue")
            {
                this.HandleProbeGuideValue(parser, e.Message);
                return;
            }
        }

        private void HandleProbeGuideValue(DocumentParser parser, string jsonPayload)
        {
            if (parser.TryGetDataVersion(jsonPayload, out string version))
            {
                // Only data version 1.x is accepted. Other versions are logged as a warning, and a
                // payload without a version is logged as an error.
                if (version.StartsWith("1."))
                {
                    if (parser.TryDeserializeSlimRequest(jsonPayload, out ProbeGuideValueDTO probeGuideValueDTO))
                    {
                        this.probeGuideCtl.HandleValue(probeGuideValueDTO);
                    }
                    else
                    {
                        this.Logging?.Error("HandleProbeGuideValue: Failed to deserialize ProbeGuideValue.");
                    }
                }
                else
                {
                    this.Logging?.Warn("HandleProbeGuideValue: Unsupported ProbeGuideValue version: " + version);
                }
            }
            else
            {
                this.Logging?.Error("HandleProbeGuideValue: Incorrect json payload. No version info.");
            }
        }

        private PrepareSystem CreatePrepareSystemObject(MeasurementEnvironment measurementEnvironment)
        {
            return new PrepareSystem
            {
                SubSystem = HimsaConverter.ToSubSystemPrepareSystemObject(measurementEnvironment),
                UIStatus = ShowModePrepareSystem.PartialScreen
            };
        }

        private MeasurementConditions PrepareAudiologicalConditions(IEnumerable<StrictSide> side,
            RemActivityType remActivityType,
            MeasurementEnvironment measurementEnvironment,
            int inputLevel,
            SignalType signal,
            int duration,
            VocalEffort vocalEffort = VocalEffort.Normal)
        {
            TSignalType tSignalType = HimsaConverter.ToTSignalType(signal);
            // Speech signals use speech averaging and all others the default. An MPO signal later
            // overrides this with speech averaging.
            TAveragingType averagingType = tSignalType == TSignalType.REAR_SPEECH ? TAveragingType.REAR_Spch : TAveragingType.REAR_Default;
            // Advanced uses the ear simulator, Clinical uses real ear, and any other environment
            // falls back to IEC.
            TCouplerType couplerType =
                measurementEnvironment == MeasurementEnvironment.Advanced
                    ? TCouplerType.EarSimulator_3
                    : measurementEnvironment == MeasurementEnvironment.Clinical
                        ? TCouplerType.RealEar_1
                        : TCouplerType.IEC_0;

            MeasurementConditionsBuilder builder = new MeasurementConditionsBuilder()
                .SetSide(HimsaConverter.ToTSide(side))
                .SetCouplerType(couplerType)
                .SetSignalType(tSignalType)
                .SetAveragingType(averagingType)
                .SetSignalDuration(duration);

            // Only Aided measurements request the 30th and 99th percentiles. The vocal effort is
            // copied by matching enum names, ignoring case, and skipped when no name matches.
            if (remActivityType == RemActivityType.Aided)
            {
                builder.SetPercentiles(new[] { 30, 99 });
                if (Enum.TryParse(vocalEffort.ToString(), true, out TVocalEffort tVocalEffort))
                {
                    builder.SetVocalEffort(tVocalEffort);
                }
            }

            // MPO ignores the caller's level. Example: inputLevel 65 with an Mpo signal gives
            // signal level 90 and requestedInputLevel 90. Any other signal uses 65 for both.
            if (signal == SignalType.Mpo)
            {
                requestedInputLevel = 90;
                builder.SetMeasurementType(TMeasurementIdentification.MPO).SetAveragingType(TAveragingType.REAR_Spch)
                    .SetSignalLevel(90);
            }
            else
            {
                requestedInputLevel = inputLevel;
                builder.SetMeasurementType(HimsaConverter.ToTMeasurementIdentification(remActivityType)).SetSignalLevel(inputLevel);
            }

            return builder.Build();
        }

        /// <summary>
        /// With both sides, missing data on either side makes the result invalid. With one side,
        /// the result is invalid only when both sides lack data, because the side not measured is
        /// expected to be empty. Equalization is never marked invalid.
        /// </summary>
        private bool IsRemActivityStateInvalid(RemActivityState state, TSide tSide)
        {
            bool isDataInvalid;
            if (tSide == TSide.Both)
            {
                isDataInvalid = IsRemDataInvalid(state.ActivityProgressData.Left) ||
                                IsRemDataInvalid(state.ActivityProgressData.Right);
            }
            else
            {
                isDataInvalid = IsRemDataInvalid(state.ActivityProgressData.Left) && IsRemDataInvalid(state.ActivityProgressData.Right);
            }

            return state.ActivityType != RemActivityType.Equalization && isDataInvalid;
        }

        /// <summary>
        /// Data counts as missing only when all four spectra are missing. A single usable spectrum
        /// makes it valid.
        /// </summary>
        private bool IsRemDataInvalid(RemData remData)
        {
            return IsSpectrumInvalid(remData?.InputSpectrum) &&
                   IsSpectrumInvalid(remData?.OutputSpectrum) &&
                   IsSpectrumInvalid(remData?.Percentile30) &&
                   IsSpectrumInvalid(remData?.Percentile99);
        }

        private bool IsSpectrumInvalid(Spectrum spectrum)
        {
            // A spectrum without frequencies or without values counts as missing. Empty arrays are
            // not treated as missing.
            return spectrum == null || spectrum.Frequencies == null || spectrum.Values == null;
        }

        public void Subscribe(IRemServiceCallback callbacks)
        {
            // Handlers are attached before the callback is stored, and activity handlers are
            // attached per activity by the start methods instead.
            imc2Service.ErrorOccurred += Imc2ServiceOnErrorOccurred;
            imc2Service.ServerIsReady += Imc2ServiceOnServerIsReady;
            imc2Service.Connected += Imc2ServiceOnConnected;
            imc2Service.Disconnected += Imc2ServiceOnDisconnected;
            imc2Service.PrepareSystemFailed += Imc2ServicePrepareSystemFailed;
            imc2Service.DataReceived += Imc2ServiceOnDataReceived;
            imc2Service.ExternalEvent += Imc2ServiceOnExternalEvent;
            ListenRemModuleHeartbeat();
            // Setting the callback is what unlocks the public methods, which return early while it
            // is null.
            remServiceCallback = callbacks;
            this.calibrationRemService.Subscribe(callbacks);
            this.probeGuideCtl.Subscribe(callbacks);
        }

        private void Imc2ServiceOnServerIsReady(object sender, EventArgs e)
        {
            // The flag is set before the stored environment is replayed, so the call goes through
            // to the module.
            serverReady = true;
            Connect();
            SetMeasurementEnvironment();
        }

        private void StopProbeGuide(bool handleResponse)
        {
            if (this.remServiceCallback == null)
            {
                return;
            }

            // Only an active probe guide measurement is stopped. Otherwise the call is only
            // logged.
            if (this.currentActivity.Value != RemActivityType.CustomMeasurement)
            {
                this.Log().Warn($"{nameof(StopProbeGuide)}: Probe guide measurement not in progress. Call ignored.");
                return;
            }

            // The activity leaves CustomMeasurement before the command is sent, so a second stop
            // for the same session is ignored.
            this.currentActivity.Value = RemActivityType.GetTarget;
            DocumentParser parser = new DocumentParser();
            string requestString = parser.SerializeRequest(nameof(StopProbeGuide), "1.0.0");
            IMC2RetParam result = this.imc2Service.SendCustomCommand(requestString, out string messageResponse);

            // When called from the error path, the reply is not handled and the probe guide state
            // is left to the error handler.
            if (!handleResponse)
            {
                return;
            }

            if (result == IMC2RetParam.Success_0 && parser.TryDeserializeResponse(messageResponse, out StopProbeGuideDTO stopProbeGuideResult))
            {
                // A successful reply without a side still moves the guide to Prepared, but is
                // logged as nothing stopped.
                if (stopProbeGuideResult?.Side == null)
                {
                    this.probeGuideCtl.HandleStatus(ProbeGuideStatus.Prepared, null);
                    this.Logging?.Error($"{nameof(StopProbeGuide)}: No measurement was stopped.");
                    return;
                }

                // The side text has to match a StrictSide name exactly, since the parse is
                // case-sensitive. An unknown side is only logged and leaves the status unchanged.
                if (Enum.TryParse(stopProbeGuideResult.Side, out StrictSide side))
                {
                    this.probeGuideCtl.HandleStatus(ProbeGuideStatus.Prepared, side);
                }
                else
                {
                    this.Logging?.Error($"{nameof(StopProbeGuide)}: Unrecognized side: " + stopProbeGuideResult.Side);
                }
            }
            else
            {
                // An error reply resets the guide to Idle before the error is handled. Any other
                // failure leaves it Prepared.
                if (parser.TryDeserializeError(messageResponse, out ErrorDTO error))
                {
                    this.probeGuideCtl.HandleStatus(ProbeGuideStatus.Idle, null);
                    this.probeGuideCtl.HandleCustomError(error);
                }
                else
                {
                    this.probeGuideCtl.HandleStatus(ProbeGuideStatus.Prepared, null);
                    this.Logging?.Error($"{nameof(StopProbeGuide)}: Failed to deserialize response. Result: {result}.");
                }
            }
        }

        private void ProbeGuideGenericError(RemErrorCategory remErrorCategory)
        {
            this.probeGuideCtl.HandleGenericError(remErrorCategory);
            this.StopProbeGuide(false);
        }

        public void Dispose()
        {
            // Disposes the log, both timers and the probe guide control. The module event handlers
            // are not detached here.
            this.Log().Dispose();
            heartbeatTimer.Dispose();
            countdownTimer?.Dispose();
            this.probeGuideCtl.Dispose();
        }
    }
}
