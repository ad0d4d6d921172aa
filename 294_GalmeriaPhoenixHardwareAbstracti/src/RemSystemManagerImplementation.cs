/*
 * Manages REM sessions by id. OpenSession creates a session in the injected session storage and
 * reports back through the caller's callback. Connect builds a module controller, takes its REM
 * service and activates the module. Every later call looks the session up again by id, and most of
 * them also require an active module before forwarding to that service. When a check fails,
 * queries return an empty array, an empty Sideable or null, and commands return without acting.
 * Connection status lives in the session's RemSystemState, where CONNECTING or DISCONNECTING
 * blocks a further Connect or Disconnect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
// using Himsa.IMC.DataDefinitions.DataResults;
using Himsa.IMC2.DataDefinitions;
// using Galmeria.HiMeasure.Framework.Logging;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2;
// using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.Logging;
// using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemCommunication.Sender;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemServiceAccessor;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemSessionStorage;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.Support;
// using Galmeria.Phoenix.Logging;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager
{
    /// <summary>
    /// Exported for IRemSystemManager with IsSingleton set; the class keeps no per-session fields,
    /// so all session state is reached through the storage by id.
    /// </summary>
    [Export("RemSystemManagerImplementation", typeof(IRemSystemManager), IsSingleton = true)]
    public sealed class RemSystemManagerImplementation : IRemSystemManager, ILoggable
    {
        /// <summary>
        /// Shared category for every performance sensor opened here; the method name passed to
        /// Sensor tells the measurements apart.
        /// </summary>
        private const string PerformanceSensorName = "RemSystemManager";

        /// <summary>
        /// The store every operation reads the session from by remSessionId; OpenSession adds to
        /// it, StartRemActivity writes back to it and CloseSession removes from it.
        /// </summary>
        private readonly IRemSessionStorage<RemSession> remSessionStorage;
        private readonly IRemSessionStorage<RemLaunchSession> remLaunchSessionStorage;
        /// <summary>
        /// Used only in Connect to build the controller whose RemService the session then uses for
        /// all forwarded calls.
        /// </summary>
        private readonly IModuleControllerFactory moduleControllerFactory;
        private readonly ITimerProvider timerProvider;
        /// <summary>
        /// Optional; when no logger is supplied it stays null, Logging returns null, and
        /// OpenSession hands that null on to the new session.
        /// </summary>
        private readonly Lazy<ILogging<RemSystemManagerImplementation>>? logging;
        public ILogging? Logging => logging?.Value;

        /// <summary>
        /// Composition calls this constructor with the storages, factory and timer provider; the
        /// logger parameter defaults to null when not available.
        /// </summary>
        [ImportingConstructor]
        public RemSystemManagerImplementation(
            IRemSessionStorage<RemSession> remSessionStorage,
            IRemSessionStorage<RemLaunchSession> remLaunchSessionStorage,
            IModuleControllerFactory moduleControllerFactory,
            ITimerProvider timerProvider,
            [Instance(IsOptional = true)] Lazy<ILogging<RemSystemManagerImplementation>>? logging = null)
        {
            this.remSessionStorage = remSessionStorage;
            this.moduleControllerFactory = moduleControllerFactory;
            this.logging = logging;
            this.remLaunchSessionStorage = remLaunchSessionStorage;
            this.timerProvider = timerProvider;
        }

        /// <summary>
        /// Creates a fresh session in DISCONNECTED state with no module or service yet, then
        /// announces it through the callback given here.
        /// </summary>
        public void OpenSession(string remSessionId, IRemSystemCallback remSystemCallback)
        {
            using var _ = Sensor(nameof(OpenSession));
            this.Log().Debug("RemSystemManagerImplementation.OpenSessionAction: Session id: {0} opened", remSessionId);

            var remSession = new RemSession(remSessionId, timerProvider)
            {
                Logging = Logging,
                RemSystemState = new RemSystemState { RemConnectionStatus = RemConnectionStatus.DISCONNECTED },
                RemSystemCallback = remSystemCallback
            };

            // Stored before the callback fires, so a callback that immediately calls Connect with
            // this id finds the session.
            remSessionStorage.SetSession(remSession);
            remSession.RemSystemCallback.RemSessionOpened(remSessionId);
        }

        /// <summary>
        /// Refuses when the session is missing, its module is already active, or its status is
        /// CONNECTING or DISCONNECTING. Otherwise it builds the controller without UI, with
        /// standalone mode taken from the launch configuration, and activates the module.
        /// </summary>
        public void Connect(string remSessionId, RemLaunchConfiguration remLaunchConfig)
        {
            using var _ = Sensor(nameof(Connect));
            if (!SessionExists(remSessionId, out var session))
            {
                this.Log().Error("Cannot Connect because rem session does not exist: " + remSessionId);
                return;
            }

            if (session.IsModuleActive)
            {
                this.Log().Error("RemSystemManagerImplementation.ConnectAction: Module is already active, connecting aborted. Session id: {0}", remSessionId);
                return;
            }
            // IsBusy logs the reason itself, so this return needs no further message.
            if (IsBusy(session.RemSystemState.RemConnectionStatus)) return;
            // Set before the controller is created and activated, so a second Connect arriving
            // during activation is rejected by IsBusy rather than building another controller.
            session.RemSystemState = new RemSystemState { RemConnectionStatus = RemConnectionStatus.CONNECTING };
            session.ModuleController = moduleControllerFactory.Create(session, remLaunchConfig.IsStandalone, RemShowMode.NoUI);
            // Copied onto the session so every later forwarded call goes through
            // session.RemService and not through the controller.
            session.RemService = session.ModuleController.RemService;
            session.RemLaunchConfiguration = remLaunchConfig;
            session.ActivateModule();
        }

        /// <summary>
        /// For an inactive module it only reports DISCONNECTED through the session and does nothing
        /// more. For an active module in CONNECTING or DISCONNECTING it logs and returns. In any
        /// other status it marks DISCONNECTING and asks the service to disconnect.
        /// </summary>
        public void Disconnect(string remSessionId)
        {
            using var _ = Sensor(nameof(Disconnect));
            if (!SessionExists(remSessionId, out var session))
            {
                this.Log().Error("Cannot Disconnect because rem session does not exist: " + remSessionId);
                return;
            }

            if (!session.IsModuleActive)
            {
                this.Log().Debug("RemSystemManagerImplementation.DisconnectAction: Module isn't active. Session id: {0}, RemStatus: Disconnected", remSessionId);
                // Reported even though nothing is torn down, so callers asking to disconnect an
                // idle session still get a status notification.
                session.RemSystemStatusChanged(new RemSystemState { RemConnectionStatus = RemConnectionStatus.DISCONNECTED });
            }

            if (IsBusy(session.RemSystemState.RemConnectionStatus)) return;

            if (session.IsModuleActive)
            {
                this.Log().Debug("RemSystemManagerImplementation.DisconnectAction: Module is active. Session id: {0}, RemStatus: Disconnecting", remSessionId);
                // Marked before the service call, so a Connect or Disconnect arriving while
                // disconnecting is stopped by IsBusy.
                session.RemSystemState = new RemSystemState { RemConnectionStatus = RemConnectionStatus.DISCONNECTING };
                // RemService was set in Connect before the module became active, so an active
                // module implies a service here.
                session.RemService!.Disconnect();
            }
        }

        /// <summary>
        /// Deactivates an active module first and then removes the session whatever its connection
        /// status; afterwards every call with this id takes the missing-session path.
        /// </summary>
        public void CloseSession(string remSessionId)
        {
            using var _ = Sensor(nameof(CloseSession));
            if (!SessionExists(remSessionId, out var session))
            {
                this.Log().Error("Cannot CloseSession because rem session does not exist: " + remSessionId);
                return;
            }

            if (session.IsModuleActive)
            {
                this.Log().Debug("RemSystemManagerImplementation.CloseSessionAction: Module is active. Deactivating. Session id: {0}", remSessionId);
                session.DeactivateModule();
            }
            this.Log().Debug("RemSystemManagerImplementation.CloseSessionAction: Session id: {0} closed", remSessionId);
            remSessionStorage.DeleteSession(remSessionId);
        }

        /// <summary>
        /// Forwards a store request to the REM service; it is ignored when the session is missing
        /// or the module is inactive.
        /// </summary>
        public void StoreDataInRemSystem(string remSessionId)
        {
            using var _ = Sensor(nameof(StoreDataInRemSystem));
            if (!SessionExists(remSessionId, out var session))
            {
                this.Log().Error("Cannot StoreData in REM because rem session does not exist: " + remSessionId);
                return;
            }

            if (!session.IsModuleActive)
            {
                this.Log().Error("RemSystemManagerImplementation.StoreDataInRemSystemAction: Module is active. Data storing aborted. Session id: {0}", remSessionId);
                return;
            }
            session.RemService!.StoreData();
        }

        /// <summary>
        /// Unlike the other queries, this one does not require an active module; only a missing
        /// session yields an empty array.
        /// </summary>
        public RemSystemCapability[] GetRemSystemCapabilities(string remSessionId)
        {
            using var _ = Sensor(nameof(GetRemSystemCapabilities));
            if (!SessionExists(remSessionId, out var session))
            {
                return Array.Empty<RemSystemCapability>();
            }
            return session.Capabilities;
        }

        /// <summary>
        /// Validates, records the activity type on the session and writes the session back to
        /// storage, then starts the matching service operation. StopRemActivity later picks its
        /// stop call from that recorded type.
        /// </summary>
        public void StartRemActivity(string remSessionId, RemActivityConfiguration activityConfig)
        {
            using var _ = Sensor(nameof(StartRemActivity));
            if (!SessionExists(remSessionId, out var session))
            {
                this.Log().Error("Cannot start REM activity because rem session does not exist: " + remSessionId);
                return;
            }

            if (!session.IsModuleActive)
            {
                this.Log().Error("RemSystemManagerImplementation.StartRemActivityAction: Module isn't active. Action aborted. Session id: {0}", remSessionId);
                return;
            }

            // The null-conditional also covers a null activityConfig, so both a missing
            // configuration and a missing side abort here.
            if (activityConfig?.ActivitySide == null)
            {
                this.Log().Error("RemSystemManagerImplementation.StartRemActivityAction: ActivitySide not set. Action aborted. Session id: {0}", remSessionId);
                return;
            }

            var activityType = activityConfig.ActivityType;
            var measurementEnvironment = activityConfig.MeasurementEnvironment;
            IEnumerable<StrictSide> activitySide = activityConfig.ActivitySide;
            SignalType signalType = activityConfig.SignalType;
            int inputlevel = activityConfig.InputLevel;
            int measurementCurveIndex = activityConfig.MeasurementCurveIndex;
            this.Log().Debug("RemSystemManagerImplementation.StartRemActivityAction: Current activityConfig data (ActivityType: {0}, Side: {1}, SignalType: {2}, InputLevel: {3}). Session id: {4}, MeasurementCurveIndex: {5}",
                activityType, activitySide, signalType, inputlevel, remSessionId, measurementCurveIndex);
            // Recorded and stored before the switch, so an unrecognised type is already stored
            // when the default case throws, and a later StopRemActivity then throws as well.
            session.CurrentActivityType = activityType;

            remSessionStorage.SetSession(session);
            switch (activityType)
            {
                // AutoFit's names: its tube calibration starts a Measurement and its probe microphone
                // calibration a ReferenceMicrophoneCalibration (the module's probe calibration), its
                // equalization step a Test and its loudspeaker calibration a Calibration, its in-situ
                // speech mappings their REM procedure's speech mapping, its aided, unaided and RECD
                // measurements a measurement as the speech mappings do.
                case RemActivityType.TubeCalibration:
                case RemActivityType.Measurement:
                case RemActivityType.ReferenceMicrophoneCalibration:
                    this.Log().Debug("RemSystemManagerImplementation.StartRemActivityAction: Activity started. Type: {0}. Session id: {1}", activityType, remSessionId);
                    // These three types pass only the sides; type, environment, level, signal and
                    // duration are not sent.
                    session.RemService!.StartTubeCalibration(activitySide);
                    break;
                case RemActivityType.EqualizerAlignment:
                case RemActivityType.Test:
                case RemActivityType.Calibration:
                    this.Log().Debug("RemSystemManagerImplementation.StartRemActivityAction: Activity started. Type: {0}. Session id: {1}", activityType, remSessionId);
                    // Equalization receives the activity type so the service can tell the three
                    // types apart; no curve index is passed.
                    session.RemService!.StartEqualization(activitySide, activityType, measurementEnvironment, inputlevel, signalType, activityConfig.Duration);
                    break;
                case RemActivityType.SpeechMapping:
                case RemActivityType.SpeechMappingWithRem:
                case RemActivityType.ierSimSpeechMapping:
                case RemActivityType.AutoAidedMeasurement:
                case RemActivityType.ManualAidedMeasurement:
                case RemActivityType.UnAidedMeasurement:
                case RemActivityType.Recd:
                case RemActivityType.NoiseMapping:
                    this.Log().Debug("RemSystemManagerImplementation.StartRemActivityAction: Activity started. Type: {0}. Session id: {1}", activityType, remSessionId);
                    // This group always measures with VocalEffort.Normal; the effort stored by
                    // SetRemVocalEffort is ignored here.
                    session.RemService!.StartMeasurement(activitySide, activityType, measurementEnvironment, inputlevel, measurementCurveIndex, signalType, activityConfig.Duration, VocalEffort.Normal);
                    break;
                case RemActivityType.SpeechIntelligibilityIndex:
                    this.Log().Debug("RemSystemManagerImplementation.StartRemActivityAction: Activity started. Type: {0}. Session id: {1}", activityType, remSessionId);
                    // Only this type uses the vocal effort stored on the session by
                    // SetRemVocalEffort.
                    session.RemService!.StartMeasurement(activitySide, activityType, measurementEnvironment, inputlevel, measurementCurveIndex, signalType, activityConfig.Duration, session.VocalEffort);
                    break;
                case RemActivityType.ProbeGuide:
                    this.Log().Debug($"RemSystemManagerImplementation.{nameof(StartRemActivity)}: Activity started. Type: {activityType}. Session id: {remSessionId}");
                    // Probe guidance takes a single side, the first one given; an empty but
                    // non-null ActivitySide makes First throw InvalidOperationException.
                    session.RemService!.StartProbeGuide(activitySide.First());
                    break;
                default:
                    throw new InvalidOperationException($"{session.CurrentActivityType} is not recognized");
            }
        }

        /// <summary>
        /// Chooses the stop call from the type recorded by StartRemActivity. The groups mirror the
        /// start switch, so each activity is stopped by the counterpart of the call that began it.
        /// </summary>
        public void StopRemActivity(string remSessionId)
        {
            using var _ = Sensor(nameof(StopRemActivity));
            if (!SessionExists(remSessionId, out var session))
            {
                this.Log().Error("Cannot Stop REM activity because rem session does not exist: " + remSessionId);
                return;
            }

            if (!session.IsModuleActive)
            {
                this.Log().Error("RemSystemManagerImplementation.StopRemActivityAction: Module isn't active. Action aborted. Session id: {0}", remSessionId);
                return;
            }
            switch (session.CurrentActivityType)
            {
                case RemActivityType.TubeCalibration:
                case RemActivityType.Measurement:
                case RemActivityType.ReferenceMicrophoneCalibration:
                    this.Log().Debug("RemSystemManagerImplementation.StopRemActivityAction: Activity stopped. Type: {0}. Session id: {1}", session.CurrentActivityType, remSessionId);
                    session.RemService!.StopTubeCalibration();
                    return;
                case RemActivityType.EqualizerAlignment:
                case RemActivityType.Test:
                case RemActivityType.Calibration:
                    this.Log().Debug("RemSystemManagerImplementation.StopRemActivityAction: Activity stopped. Type: {0}. Session id: {1}", session.CurrentActivityType, remSessionId);
                    session.RemService!.StopEqualization();
                    return;
                case RemActivityType.SpeechMapping:
                case RemActivityType.SpeechMappingWithRem:
                case RemActivityType.ierSimSpeechMapping:
                case RemActivityType.AutoAidedMeasurement:
                case RemActivityType.ManualAidedMeasurement:
                case RemActivityType.UnAidedMeasurement:
                case RemActivityType.Recd:
                case RemActivityType.NoiseMapping:
                // Speech intelligibility index has its own start case but stops like the other
                // measurements.
                case RemActivityType.SpeechIntelligibilityIndex:
                    this.Log().Debug("RemSystemManagerImplementation.StopRemActivityAction: Activity stopped. Type: {0}. Session id: {1}", session.CurrentActivityType, remSessionId);
                    session.RemService!.StopMeasurement();
                    return;
                case RemActivityType.ProbeGuide:
                    this.Log().Debug($"RemSystemManagerImplementation.{nameof(StopRemActivity)}: Activity stopped. Type: {session.CurrentActivityType}. Session id: {remSessionId}");
                    session.RemService!.StopProbeGuide();
                    break;
                default:
                    throw new InvalidOperationException($"{session.CurrentActivityType} is not recognized");
            }
        }

        /// <summary>
        /// Forwards the query; a missing session or an inactive module gives an empty array rather
        /// than null.
        /// </summary>
        public RemSignalProperties[] GetCSignals(string remSessionId)
        {
            using var _ = Sensor(nameof(GetCSignals));
            if (!SessionExists(remSessionId, out var session))
            {
                return Array.Empty<RemSignalProperties>();
            }

            if (!session.IsModuleActive)
            {
                return Array.Empty<RemSignalProperties>();
            }

            return session.RemService!.GetCSignals();
        }

        /// <summary>
        /// Same guard pattern as GetCSignals, with an empty array when the service cannot be
        /// reached.
        /// </summary>
        public RemCouplerType[] GetCCouplerCodes(string remSessionId)
        {
            using var _ = Sensor(nameof(GetCCouplerCodes));
            if (!SessionExists(remSessionId, out var session))
            {
                return Array.Empty<RemCouplerType>();
            }

            if (!session.IsModuleActive)
            {
                return Array.Empty<RemCouplerType>();
            }

            return session.RemService!.GetCCouplerCodes();
        }

        /// <summary>
        /// Same guard pattern as GetCSignals, with an empty array when the service cannot be
        /// reached.
        /// </summary>
        public RemMeasurementType[] GetCMeasTypes(string remSessionId)
        {
            using var _ = Sensor(nameof(GetCMeasTypes));
            if (!SessionExists(remSessionId, out var session))
            {
                return Array.Empty<RemMeasurementType>();
            }

            if (!session.IsModuleActive)
            {
                return Array.Empty<RemMeasurementType>();
            }

            return session.RemService!.GetCMeasTypes();
        }

        /// <summary>
        /// Reduces the service's target information to rationale names in definition order; for
        /// example, two target definitions give a two-element array of their RationaleName values.
        /// </summary>
        public string[] GetSupportedRationales(string remSessionId)
        {
            using var _ = Sensor(nameof(GetSupportedRationales));
            if (!SessionExists(remSessionId, out var session))
            {
                return Array.Empty<string>();
            }

            if (!session.IsModuleActive)
            {
                return Array.Empty<string>();
            }

            var val = session.RemService!.GetRemTargetInfo();
            // Null TargetDefinitions gives an empty array, so callers never receive null from this
            // method.
            return val.TargetDefinitions?.Select(a=>a.RationaleName).ToArray() ?? Array.Empty<string>();
        }

        /// <summary>
        /// Returns null, not an empty target, when the session is missing or its module is
        /// inactive; otherwise it returns whatever the service computes for the parameters.
        /// </summary>
        public RemTarget? GetRemTarget(string remSessionId, RemTargetParameters targetParameters)
        {
            using var _ = Sensor(nameof(GetRemTarget));
            if (!SessionExists(remSessionId, out var session))
            {
                return null;
            }

            if (!session.IsModuleActive)
            {
                return null;
            }

            return session.RemService!.GetRemTarget(targetParameters);
        }

        /// <summary>
        /// A missing session or an inactive module gives a new, empty Sideable instead of null.
        /// </summary>
        public Sideable<RemCalibration> RequestCalibration(string remSessionId)
        {
            using var _ = Sensor(nameof(RequestCalibration));
            if (!SessionExists(remSessionId, out var session))
            {
                return new Sideable<RemCalibration>();
            }

            if (!session.IsModuleActive)
            {
                return new Sideable<RemCalibration>();
            }

            return session.RemService!.RequestCalibration();
        }

        /// <summary>
        /// Only stores the effort on the session; it takes effect at the next
        /// SpeechIntelligibilityIndex start and is dropped silently when the module is inactive.
        /// </summary>
        public void SetRemVocalEffort(string remSessionId, VocalEffort vocalEffort)
        {
            using var _ = Sensor(nameof(SetRemVocalEffort));
            if (!SessionExists(remSessionId, out var session))
            {
                return ;
            }

            if (!session.IsModuleActive)
            {
                return;
            }

            session.VocalEffort = vocalEffort;
        }

        /// <summary>
        /// Sends a target curve only when the session's capabilities allow it; the public target,
        /// activity type, rationale and curve index are first turned into the service's format by
        /// HimsaConverter.
        /// </summary>
        public void SetTargetCurve(string remSessionId, RemTarget remTarget, RemActivityType activityType, string rationale, int curveIndex)
        {
            using var _ = Sensor(nameof(SetTargetCurve));
            if (!SessionExists(remSessionId, out var session))
            {
                return;
            }

            if (!session.IsModuleActive)
            {
                return;
            }

            // First throws InvalidOperationException when the capabilities hold no
            // SetTargetCurveFromImHwa entry; only a present entry marked NOT_AVAILABLE skips
            // quietly.
            RemSystemCapability setTargetCurve = session.Capabilities.First(c => c.Capability == RemCapability.SetTargetCurveFromImHwa);
            if (setTargetCurve.Value == RemCapabilityValue.NOT_AVAILABLE)
            {
                return;
            }
            var imcRemTarget = HimsaConverter.ToTargetCurve(remTarget, activityType, rationale, curveIndex);
            session.RemService!.SetTargetCurve(imcRemTarget);
        }
        /// <summary>
        /// Returns the service's probe guide configuration, or null when the session is missing or
        /// inactive; StartRemActivity with ProbeGuide then runs the guide.
        /// </summary>
        public ProbeGuideConfig? PrepareProbeGuide(string remSessionId)
        {
            using var _ = Sensor(nameof(PrepareProbeGuide));
            if(!SessionExists(remSessionId, out var session))
            {
                return null;
            }

            if(!session.IsModuleActive)
            {
                return null;
            }
            return session.RemService!.PrepareProbeGuide();
        }

        /// <summary>
        /// Forwarded only for an active module; it returns silently otherwise.
        /// </summary>
        public void CloseProbeGuide(string remSessionId)
        {
            using var _ = Sensor(nameof(CloseProbeGuide));
            if(!SessionExists(remSessionId, out var session))
            {
                return;
            }

            if(!session.IsModuleActive)
            {
                return;
            }

            session.RemService!.CloseProbeGuide();
        }

        /// <summary>
        /// Wraps the storage lookup. A null result means the id is unknown, and a true result
        /// guarantees a non-null session for the caller.
        /// </summary>
        private bool SessionExists(string remSessionId, out RemSession? session)
        {
            session = remSessionStorage.GetSession(remSessionId);
            if (session == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Treats only the two transitional states as busy. It logs the error itself so that
        /// Connect and Disconnect can just return when this is true.
        /// </summary>
        private bool IsBusy(RemConnectionStatus remConnectionStatus)
        {
            if (remConnectionStatus == RemConnectionStatus.CONNECTING || remConnectionStatus == RemConnectionStatus.DISCONNECTING)
            {
                this.Log().Error("RemSystemManagerImplementation.IsBusy: Unable to Connect/Disconnect, current connection status is: {0}", remConnectionStatus);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Callers hold the returned sensor with using var _, so it spans the whole method until it
        /// returns or throws.
        /// </summary>
        private IDisposable Sensor(string name)
        {
            return this.Log().CreatePerformanceSensor(PerformanceSensorName, name);
        }

        /// <summary>
        /// Forwards the environment to the service. A missing session returns silently, while an
        /// inactive module is logged as an error before returning.
        /// </summary>
        public void SetMeasurementEnvironment(string remSessionId, MeasurementEnvironment measurementEnvironment)
        {
            using var _ = Sensor(nameof(SetMeasurementEnvironment));
            if (!SessionExists(remSessionId, out var session))
            {
                return;
            }

            if (!session.IsModuleActive)
            {
                this.Log().Error("RemSystemManagerImplementation.SetMeasurementEnvironment: Module isn't active. Action aborted. Session id: {0}", remSessionId);
                return ;
            }

            session.RemService!.SetMeasurementEnvironment(measurementEnvironment);
        }
    }
}
