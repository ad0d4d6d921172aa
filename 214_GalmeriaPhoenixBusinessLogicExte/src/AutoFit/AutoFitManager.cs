/*
 * Routes fitting-session requests to the Rem hardware manager, the measurement, calibration, print
 * and session cores and the session store, and reports outcomes through the event broker. Most
 * public methods first map the fitting session id to its Rem connection id, logging and returning
 * early when there is none. Reads use GetSessionForRead; changes go through a write transaction
 * whose Commit follows the change. Graph updates are sent as ResponseChanged curve invalidations
 * built by the private helpers. Most public calls run inside a performance sensor and many log the
 * call. Measurement starts and AutoFit close are also recorded as usage events whose failures are
 * only logged.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit.UsageLogging;
using Galmeria.Phoenix.BusinessLogic.AutoFitEngine;
using Galmeria.Phoenix.BusinessLogic.AutoFitManager;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    /// <summary>
    /// Exported as the singleton IAutoFitManager, so every consumer shares one instance. The class
    /// keeps no per-session fields; all per-session state is reached through session storage and
    /// Rem connection storage, keyed by the fitting session id.
    /// </summary>
    [Export("Implementation", typeof(IAutoFitManager), IsSingleton = true)]
    internal class AutoFitManager : IAutoFitManager, ISiiDataProvider, ILoggable
    {
        /// <summary>
        /// Every sensor created by Sensor() is filed under this name, with the calling member's
        /// name as the operation.
        /// </summary>
        private const string PerformanceSensorName = nameof(AutoFitManager);

        /// <summary>
        /// Dependencies are held as Lazy, so each one is created on first use rather than when this
        /// singleton is built. A few have shorthand properties below; the rest are read through
        /// .Value at the call site.
        /// </summary>
        private readonly Lazy<IRemSystemManager> remSystemManager;
        private readonly Lazy<IAutoFitEngine> autoFitEngine;
        private readonly Lazy<IFittingEngineEventBroker> callback;
        private readonly Lazy<ISessionStorage> sessionStorage;
        private readonly Lazy<IRemConnectionStorage> remConnectionStorage;
        private readonly Lazy<IRemDeviceStateDataAccessor> remDeviceStateDataAccessor;
        private readonly Lazy<IHearingInstrumentDataAccessor> hearingInstrumentDataAccessor;
        private readonly Lazy<IApplicationUsageLogging> usageLogging;
        private readonly Lazy<IErrorHandlingDataAccessor> errorHandlingDataAccessor;
        private readonly Lazy<ITargetSource> targetSource;
        private readonly Lazy<IAutoFitMeasurementCore> measurementCore;
        private readonly Lazy<IMeasurementDataAccessor> measurementDataAccessor;
        private readonly Lazy<ICalibrationCore> calibrationCore;
        private readonly Lazy<IPrintCore> printCore;
        private readonly Lazy<ISessionCore> sessionCore;

        /// <summary>
        /// Each shorthand returns the Lazy's Value, which is the same instance after the first
        /// access.
        /// </summary>
        private IRemSystemManager RemSystemManager => this.remSystemManager.Value;

        private IAutoFitEngine AutoFitEngine => this.autoFitEngine.Value;

        private IFittingEngineEventBroker Callback => this.callback.Value;

        private ISessionStorage SessionStorage => this.sessionStorage.Value;

        private IRemConnectionStorage RemConnectionStorage => this.remConnectionStorage.Value;

        /// <summary>
        /// Comes from an optional import and is null when none was supplied; logging in this class
        /// goes through this.Log().
        /// </summary>
        public ILogging Logging { get; private set; }

        /// <summary>
        /// Only stores the lazies, so building the manager does not resolve any dependency.
        /// </summary>
        [ImportingConstructor]
        public AutoFitManager(
            Lazy<IRemSystemManager> remSystemManager,
            Lazy<IAutoFitEngine> autoFitEngine,
            Lazy<IFittingEngineEventBroker> callback,
            Lazy<IAutoFitMeasurementCore> measurementCore,
            Lazy<IMeasurementDataAccessor> measurementDataAccessor,
            Lazy<ISessionStorage> sessionStorage,
            Lazy<IRemConnectionStorage> remConnectionStorage,
            Lazy<IRemDeviceStateDataAccessor> remDeviceStateDataAccessor,
            Lazy<IHearingInstrumentDataAccessor> hearingInstrumentDataAccessor,
            Lazy<IApplicationUsageLogging> usageLogging,
            Lazy<IErrorHandlingDataAccessor> errorHandlingDataAccessor,
            Lazy<ITargetSource> targetSource,
            Lazy<ICalibrationCore> calibrationCore,
            Lazy<IPrintCore> printCore,
            Lazy<ISessionCore> sessionCore,
            [Instance(IsOptional = true)] ILogging<AutoFitManager> logging = null)
        {
            this.usageLogging = usageLogging;
            this.remSystemManager = remSystemManager;
            this.autoFitEngine = autoFitEngine;
            this.callback = callback;
            this.measurementCore = measurementCore;
            this.measurementDataAccessor = measurementDataAccessor;
            this.sessionStorage = sessionStorage;
            this.remConnectionStorage = remConnectionStorage;
            this.remDeviceStateDataAccessor = remDeviceStateDataAccessor;
            this.hearingInstrumentDataAccessor = hearingInstrumentDataAccessor;
            this.errorHandlingDataAccessor = errorHandlingDataAccessor;
            this.targetSource = targetSource;
            this.calibrationCore = calibrationCore;
            this.printCore = printCore;
            this.sessionCore = sessionCore;
            Logging = logging;
        }

        #region Session

        /// <summary>
        /// Refuses to open a second Rem session for a fitting session that is already mapped. Graph
        /// curves are invalidated and an instrument settings requery is suggested only when the
        /// session core reports success.
        /// </summary>
        public void OpenSession(string fittingSessionId, RemProcedure remProcedure)
        {
            LogMemberCall();
            using (Sensor())
            {
                // An existing mapping means the session is already open. The call is logged as an
                // error and nothing is changed.
                if (RemConnectionStorage.TryFindRemConnectionId(fittingSessionId, out var remSessionId))
                {
                    this.Log().Error(nameof(OpenSession) + " ignored. Rem session id:{0} for fitting session id:{1} already exists", remSessionId, fittingSessionId);
                    return;
                }

                // When the session core returns false, no curve invalidation or requery event is
                // raised.
                if (sessionCore.Value.OpenSession(fittingSessionId, remProcedure))
                {
                    UpdateAllCurvesOnGraph(fittingSessionId);

                    Callback.InstrumentSettingsRequerySuggested(fittingSessionId);
                }
            }
        }

        /// <summary>
        /// Requires an existing mapping. The Rem session id and the measurement core's
        /// ConnectionCallback are handed to the session core, so closing uses the same callback
        /// that Connect registered.
        /// </summary>
        public void CloseSession(string fittingSessionId)
        {
            LogMemberCall();
            using (Sensor())
            {
                if (!RemConnectionStorage.TryFindRemConnectionId(fittingSessionId, out var remSessionId))
                {
                    this.Log().Error(nameof(CloseSession) + " ignored. Rem session id:{0} for fitting session id:{1} doesn't exist", remSessionId, fittingSessionId);
                    return;
                }

                sessionCore.Value.CloseSession(fittingSessionId, remSessionId, measurementCore.Value.ConnectionCallback);

                // Curves are invalidated after every close that reaches this point; nothing from
                // the session core's close is checked first.
                UpdateAllCurvesOnGraph(fittingSessionId);
            }
        }

        #endregion Session

        #region Connection to the HIs

        /// <summary>
        /// Checks run in order: first the mapping must exist, then a configuration must be present.
        /// A null configuration is logged as simulation mode and returns before the session core is
        /// called, so no hardware connection is made.
        /// </summary>
        public void Connect(string fittingSessionId, RemModuleConfiguration remModuleConfiguration, RemProcedure procedure)
        {
            LogMemberCall();
            using (Sensor())
            {
                if (!RemConnectionStorage.TryFindRemConnectionId(fittingSessionId, out var remSessionId))
                {
                    this.Log().Error(nameof(Connect) + " ignored. Rem session id: {0} for fitting session id: {1} doesn't exist", remSessionId, fittingSessionId);
                    return;
                }

                if (remModuleConfiguration == null)
                {
                    this.Log().Info(nameof(Connect) + ": No rem module configuration provided, continue in simulation mode");
                    return;
                }

                // Passes the measurement core's ConnectionCallback, the same one CloseSession
                // later supplies.
                sessionCore.Value.Connect(fittingSessionId, remSessionId, remModuleConfiguration, procedure, measurementCore.Value.ConnectionCallback);
            }
        }

        /// <summary>
        /// When the module is not connected, the hardware is left alone and AutoFitDisconnected is
        /// raised directly, so listeners still see a disconnect. Otherwise the session core
        /// performs the disconnect.
        /// </summary>
        public void Disconnect(string fittingSessionId)
        {
            LogMemberCall();
            using (Sensor())
            {
                if (!RemConnectionStorage.TryFindRemConnectionId(fittingSessionId, out var remSessionId))
                {
                    this.Log().Error(nameof(Disconnect) + ": ignored. Rem session id:{0} for fitting session id:{1} doesn't exist", remSessionId, fittingSessionId);
                    return;
                }

                if (!this.remDeviceStateDataAccessor.Value.IsConnectedToRem(fittingSessionId))
                {
                    this.Log().Info(nameof(Disconnect) + ": Module not connected to rem, letting UI know. Fitting session id: {0}", fittingSessionId);
                    Callback.AutoFitDisconnected(fittingSessionId);
                }
                else
                {
                    sessionCore.Value.Disconnect(fittingSessionId, remSessionId);
                }

                // Raised on both branches, but not when the mapping lookup failed.
                Callback.AutoFitAvailableRationalesChanged(fittingSessionId);
            }
        }

        #endregion

        #region Audiometry

        /// <summary>
        /// The usage event is recorded before validation, so rejected requests are still counted.
        /// The configuration must be non-null, because its MeasurementType is read unguarded. For
        /// example, passing a configuration whose type is Aided logs "StartUnaidedMeasurement
        /// ignored. Wrong measurement type: Aided" and returns.
        /// </summary>
        public void StartUnaidedMeasurement(string fittingSessionId, RemMeasurementConfiguration measurementConfiguration)
        {
            LogMemberCall();
            LogMeasurementEvent(fittingSessionId, measurementConfiguration);
            using (Sensor())
            {
                if (!IsMeasurementConfigurationValid(measurementConfiguration, AutoFitMeasurementType.Unaided))
                {
                    return;
                }

                // Uses the private lookup, which logs its own error when the mapping is missing.
                if (!TryFindRemConnectionId(fittingSessionId, out var remSessionId))
                {
                    return;
                }

                measurementCore.Value.StartUnaidedManualMeasurement(fittingSessionId, remSessionId, measurementConfiguration);
            }
        }

        /// <summary>
        /// Same gating as the unaided start. Afterwards the procedure is read and logged, and print
        /// data is updated and committed in its own transaction before the measurement core starts
        /// the run.
        /// </summary>
        public void StartAidedMeasurement(string fittingSessionId, RemMeasurementConfiguration measurementConfiguration)
        {
            LogMemberCall();
            LogMeasurementEvent(fittingSessionId, measurementConfiguration);
            using (Sensor())
            {
                if (!IsMeasurementConfigurationValid(measurementConfiguration, AutoFitMeasurementType.Aided))
                {
                    return;
                }

                if (!TryFindRemConnectionId(fittingSessionId, out var remSessionId))
                {
                    return;
                }

                var remProcedure = GetRemProcedure(fittingSessionId);
                LogMeasurementConfiguration(remProcedure, measurementConfiguration);

                // Must precede StartAidedMeasurement so the print data is already prepared when
                // measuring begins.
                SetPrintDataBeforeAidedMeasurement(fittingSessionId, remProcedure, measurementConfiguration);

                measurementCore.Value.StartAidedMeasurement(fittingSessionId, remSessionId, measurementConfiguration);
            }
        }

        /// <summary>
        /// No mapping lookup, call logging or usage event here. The measurement core is simply told
        /// to Resume whatever run it holds.
        /// </summary>
        public void ContinueAutomaticAidedMeasurement(string fittingSessionId)
        {
            using (Sensor())
            {
                measurementCore.Value.Resume();
            }
        }

        /// <summary>
        /// The Rem activity is stopped on the hardware first, then the measurement core is stopped.
        /// Both are skipped when the mapping is missing.
        /// </summary>
        public void StopMeasurement(string fittingSessionId)
        {
            LogMemberCall();
            using (Sensor())
            {
                if (!RemConnectionStorage.TryFindRemConnectionId(fittingSessionId, out var remSessionId))
                {
                    this.Log().Error(nameof(StopMeasurement) + ": aborted. Rem session id:{0} for fitting session id:{1} doesn't exist", remSessionId, fittingSessionId);
                    return;
                }

                RemSystemManager.StopRemActivity(remSessionId);
                measurementCore.Value.Stop();
            }
        }

        #endregion Audiometry

        #region TubeCalibration

        /// <summary>
        /// Builds a usage event from the requested sides with type TubeCalibration. The calibration
        /// core receives only the fitting session id; no mapping check is made here.
        /// </summary>
        public void StartTubeCalibration(string fittingSessionId, StrictSide[] sidesToCalibrate)
        {
            LogMemberCall();
            LogMeasurementEvent(fittingSessionId, new RemMeasurementConfiguration
            {
                Side = sidesToCalibrate,
                MeasurementType = AutoFitMeasurementType.TubeCalibration
            });
            using (Sensor())
            {
                calibrationCore.Value.StartTubeCalibration(fittingSessionId, sidesToCalibrate);
            }
        }

        /// <summary>
        /// Returns the sides the calibration core reports as able to start; the call is only
        /// wrapped in logging and a sensor.
        /// </summary>
        public StrictSide[] CanStartTubeCalibration(string fittingSessionId)
        {
            LogMemberCall();
            using (Sensor())
            {
                return calibrationCore.Value.CanStartTubeCalibration(fittingSessionId);
            }
        }

        public StrictSide[] CanStopTubeCalibration(string fittingSessionId)
        {
            using (Sensor())
            {
                return calibrationCore.Value.CanStopTubeCalibration(fittingSessionId);
            }
        }

        /// <summary>
        /// Needs both the Rem session id and a write transaction. Commit runs only after
        /// RequestTubeCalibration returns, so an exception there leaves the transaction disposed
        /// without Commit.
        /// </summary>
        public void RequestTubeCalibration(string fittingSessionId)
        {
            using (Sensor())
            {
                if (!RemConnectionStorage.TryFindRemConnectionId(fittingSessionId, out var remSessionId))
                {
                    this.Log().Error(nameof(RequestTubeCalibration) + ": aborted. Rem session id:{0} for fitting session id:{1} doesn't exist", remSessionId, fittingSessionId);
                    return;
                }

                using (var sessionTransaction = sessionStorage.Value.GetSessionForWrite(fittingSessionId))
                {
                    calibrationCore.Value.RequestTubeCalibration(sessionTransaction.Session, remSessionId);
                    sessionTransaction.Commit();
                }
            }
        }

        #endregion
        #region Methods to be called before StartMeasurement

        /// <summary>
        /// The Can* queries each read a session snapshot and return the sides the measurement data
        /// accessor allows for that action.
        /// </summary>
        public StrictSide[] CanStartUnaidedMeasurement(string fittingSessionId)
        {
            LogMemberCall();
            using (Sensor())
            {
                SessionData sessionData = sessionStorage.Value.GetSessionForRead(fittingSessionId);
                return measurementDataAccessor.Value.CanStartUnaidedMeasurement(sessionData);
            }
        }

        public StrictSide[] CanStopUnaidedMeasurement(string fittingSessionId)
        {
            using (Sensor())
            {
                SessionData sessionData = sessionStorage.Value.GetSessionForRead(fittingSessionId);
                return this.measurementDataAccessor.Value.CanStopUnaidedMeasurement(sessionData);
            }
        }

        public StrictSide[] CanStartAidedMeasurement(string fittingSessionId, GainAdjustmentMode adjustmentMode)
        {
            LogMemberCall();
            using (Sensor())
            {
                var sessionData = sessionStorage.Value.GetSessionForRead(fittingSessionId);
                return measurementDataAccessor.Value.CanStartAidedMeasurement(sessionData, adjustmentMode);
            }
        }

        public StrictSide[] CanStopAidedMeasurement(string fittingSessionId)
        {
            LogMemberCall();
            using (Sensor())
            {
                var sessionData = sessionStorage.Value.GetSessionForRead(fittingSessionId);
                return measurementDataAccessor.Value.CanStopAidedMeasurement(sessionData);
            }
        }

        /// <summary>
        /// Asks the hardware for a probe guide configuration. A null result is logged at Info and
        /// no event is raised.
        /// </summary>
        public void InitializeProbeGuide(string fittingSessionId)
        {
            LogMemberCall();
            using (Sensor())
            {
                if (!RemConnectionStorage.TryFindRemConnectionId(fittingSessionId, out var remSessionId))
                {
                    this.Log().Error(nameof(InitializeProbeGuide)+ ": aborted. Rem session for fitting session id:" + fittingSessionId + " doesn't exist");
                    return;
                }

                ProbeGuideConfig config = RemSystemManager.PrepareProbeGuide(remSessionId);
                if (config == null)
                {
                    this.Log().Info(nameof(InitializeProbeGuide)+ ": Probe guide not initialized.");
                    return;
                }

                // The placement threshold and distance range from the hardware configuration are
                // forwarded unchanged to the listeners.
                Callback.AutoFitProbeGuideReady(fittingSessionId, config.ProperPlacementThreshold, config.MinDistance, config.MaxDistance);
            }
        }

        /// <summary>
        /// Unlike the aided and unaided starts, this goes straight to the Rem system manager as a
        /// single-side ProbeGuideMeasurement activity, bypassing the measurement core.
        /// </summary>
        public void StartProbeGuideMeasurement(string fittingSessionId, StrictSide side)
        {
            LogMemberCall();
            LogMeasurementEvent(fittingSessionId, new RemMeasurementConfiguration { Side = new[] { side }, MeasurementType = AutoFitMeasurementType.ProbeGuide });
            using (Sensor())
            {
                if (!RemConnectionStorage.TryFindRemConnectionId(fittingSessionId, out var remSessionId))
                {
                    this.Log().Error(nameof(StartProbeGuideMeasurement)+ ": aborted. Rem session for fitting session id:" + fittingSessionId + " doesn't exist");
                    return;
                }

                RemActivityConfiguration config = new RemActivityConfiguration()
                {
                    ActivitySide = new[] { side },
                    ActivityType = RemActivityType.ProbeGuideMeasurement
                };
                RemSystemManager.StartRemActivity(remSessionId, config);
            }
        }

        /// <summary>
        /// Uses the same StopRemActivity call as StopMeasurement but leaves the measurement core
        /// untouched.
        /// </summary>
        public void StopProbeGuideMeasurement(string fittingSessionId)
        {
            LogMemberCall();
            using (Sensor())
            {
                if (!RemConnectionStorage.TryFindRemConnectionId(fittingSessionId, out var remSessionId))
                {
                    this.Log().Error(nameof(StopProbeGuideMeasurement)+ ": aborted. Rem session for fitting session id:" + fittingSessionId + " doesn't exist");
                    return;
                }

                RemSystemManager.StopRemActivity(remSessionId);
            }
        }

        public StrictSide[] CanStartProbeGuideMeasurement(string fittingSessionId)
        {
            LogMemberCall();
            using (Sensor())
            {
                var sessionData = sessionStorage.Value.GetSessionForRead(fittingSessionId);
                return measurementDataAccessor.Value.CanStartProbeGuideMeasurement(sessionData);
            }
        }

        /// <summary>
        /// Closes the probe guide on the hardware for the mapped Rem session; a missing mapping is
        /// logged and ignored.
        /// </summary>
        public void CloseProbeGuide(string fittingSessionId)
        {
            LogMemberCall();
            using (Sensor())
            {
                if (!RemConnectionStorage.TryFindRemConnectionId(fittingSessionId, out var remSessionId))
                {
                    this.Log().Error(nameof(CloseProbeGuide) + ": aborted. Rem session for fitting session id:" + fittingSessionId + " doesn't exist");
                    return;
                }

                RemSystemManager.CloseProbeGuide(remSessionId);
            }
        }

        #endregion
        #region Methods called after StartMeasurement

        /// <summary>
        /// Converts the accessor's measuring state for the session into the info for one side.
        /// </summary>
        public AidedMeasuringInfo GetAidedMeasuringInfo(string fittingSessionId, StrictSide side)
        {
            using (Sensor())
            {
                SessionData sessionData = sessionStorage.Value.GetSessionForRead(fittingSessionId);
                return measurementDataAccessor.Value.GetMeasuringState(sessionData).ToAidedMeasuringInfo(side);
            }
        }

        public Sideable<AutoFitFinishState> GetFinishState(string fittingSessionId)
        {
            LogMemberCall();
            using (Sensor())
            {
                var sessionData = sessionStorage.Value.GetSessionForRead(fittingSessionId);
                return measurementDataAccessor.Value.GetFinishState(sessionData);
            }
        }

        public bool WereAnyChangesDone(string fittingSessionId)
        {
            LogMemberCall();
            using (Sensor())
            {
                var sessionData = sessionStorage.Value.GetSessionForRead(fittingSessionId);
                return measurementDataAccessor.Value.WereAnyChangesDone(sessionData);
            }
        }

        /// <summary>
        /// Reads the last error stored for the Rem session and logs it at Error level on every
        /// call. The returned ErrorInfo must be non-null, since its fields are read for the log
        /// line.
        /// </summary>
        public ErrorInfo GetLastErrorInfo(string fittingSessionId)
        {
            LogMemberCall();
            using (Sensor())
            {
                ErrorInfo errorInfo = errorHandlingDataAccessor.Value.GetErrorInfoFromRemSession(fittingSessionId);
                this.Log().Error("GetLastErrorInfo: Category: {0} Message: {1}", errorInfo.ErrorCategory, errorInfo.ErrorDescription);

                return errorInfo;
            }
        }

        public Sideable<Spectrum> GetInitialReug(string fittingSessionId)
        {
            using (Sensor())
            {
                SessionData session = sessionStorage.Value.GetSessionForRead(fittingSessionId);
                return measurementDataAccessor.Value.GetInitialReug(session);
            }
        }

        /// <summary>
        /// Print queries read a snapshot and delegate to the print core with the caller's
        /// procedure, side and response type.
        /// </summary>
        public AutoFitPrintCurve[] GetPrintCurves(string fittingSessionId, RemProcedure remProcedure, StrictSide side, ResponseType responseType)
        {
            using (Sensor())
            {
                var sessionData = this.SessionStorage.GetSessionForRead(fittingSessionId);
                return this.printCore.Value.GetPrintCurves(sessionData, remProcedure, side, responseType);
            }
        }

        public Sideable<Spectrum> GetPrintReug(string fittingSessionId)
        {
            using (Sensor())
            {
                var sessionData = this.SessionStorage.GetSessionForRead(fittingSessionId);
                return this.printCore.Value.GetPrintReug(sessionData);
            }
        }

        /// <summary>
        /// A null procedure is passed through as is; the print core decides what it means.
        /// </summary>
        public bool HasAutoFitPrintReportResults(string fittingSessionId, RemProcedure? remProcedure = null)
        {
            using (Sensor())
            {
                var sessionData = this.SessionStorage.GetSessionForRead(fittingSessionId);
                return this.printCore.Value.HasAutoFitPrintReportResults(sessionData, remProcedure);
            }
        }
        #endregion

        #region External configuration of AutoFitManager

        /// <summary>
        /// A missing mapping is not an error here. It is logged at Debug with invariant-culture
        /// formatting and answered with NotSupported.
        /// </summary>
        public AutoFitCapabilityValue GetAutoFitCapabilityValue(string fittingSessionId, AutoFitCapability capability)
        {
            using (Sensor())
            {
                if (!RemConnectionStorage.TryFindRemConnectionId(fittingSessionId, out var remSessionId))
                {
                    this.Log().Debug(FormattableString.Invariant($"{nameof(GetAutoFitCapabilityValue)} ignored. Rem session id:{remSessionId} for fitting session id:{fittingSessionId} doesn't exist"));
                    return AutoFitCapabilityValue.NotSupported;
                }

                // Otherwise the answer comes from the capability set the hardware reports for that
                // Rem session.
                return RemSystemManager.GetRemSystemCapabilities(remSessionId).GetValueOf(capability);
            }
        }

        /// <summary>
        /// Calls a static member of the MeasurementDataAccessor type, so it needs no session, no
        /// sensor and no Lazy resolution.
        /// </summary>
        public MeasurementMethod[] GetSupportedMeasurementMethods(RemProcedure remProcedure)
        {
            return MeasurementDataAccessor.GetSupportedMeasurementMethods(remProcedure);
        }

        public MeasurementMethod GetMeasurementMethod(string fittingSessionId)
        {
            using (Sensor())
            {
                var sessionData = this.sessionStorage.Value.GetSessionForRead(fittingSessionId);
                return this.remDeviceStateDataAccessor.Value.GetMeasurementMethod(sessionData);
            }
        }

        /// <summary>
        /// Sets the session level measurement method for HI and RE/SPL measurements
        /// </summary>
        public void SetMeasurementMethod(string fittingSessionId, MeasurementMethod measurementMethod)
        {
            // The change flag is copied out of the transaction's scope, so the event and the
            // hardware update happen only after the transaction is disposed.
            bool wasMeasurementMethodChanged = false;
            // Filled by TrySetMeasurementMethod.
            MeasurementMethod? oldMeasurementEnvironment;
            using (var sessionDataTransaction = sessionStorage.Value.GetSessionForWrite(fittingSessionId))
            {
                // Commit happens only when TrySetMeasurementMethod reports a modification; setting
                // the current method again commits nothing and raises no event.
                bool measurementMethodWasModified = measurementDataAccessor.Value.TrySetMeasurementMethod(sessionDataTransaction.Session, measurementMethod, out oldMeasurementEnvironment);
                if (measurementMethodWasModified)
                {
                    wasMeasurementMethodChanged = true;
                    sessionDataTransaction.Commit();
                }
            }

            if (wasMeasurementMethodChanged)
            {
                Callback.AutoFitMeasurementMethodChanged(fittingSessionId, measurementMethod);

                // The hardware environment is updated only when a Rem connection exists and the
                // out value has a value. A session with no Rem mapping gets the event but no
                // hardware call.
                if (RemConnectionStorage.TryFindRemConnectionId(fittingSessionId, out var remSessionId)
                    && oldMeasurementEnvironment.HasValue)
                {
                    MeasurementEnvironment measurementEnvironment = oldMeasurementEnvironment.Value.ToMeasurementEnvironment();
                    this.remSystemManager.Value.SetMeasurementEnvironment(remSessionId, measurementEnvironment);
                }
            }
        }

        /// <summary>
        /// Rationale queries and changes all go through the target source.
        /// </summary>
        public AutoFitRationale[] GetAvailableRationales(string fittingSessionId)
        {
            using (Sensor())
            {
                var sessionData = sessionStorage.Value.GetSessionForRead(fittingSessionId);
                return this.targetSource.Value.GetAvailableRationales(sessionData);
            }
        }

        /// <summary>
        /// The stacked usings dispose the transaction before the sensor. Commit follows
        /// SetRationale, and no event is raised from here about the change.
        /// </summary>
        public void SetRationale(string fittingSessionId, AutoFitRationale autoFitRationale)
        {
            using (Sensor())
            using (var sessionTransaction = sessionStorage.Value.GetSessionForWrite(fittingSessionId))
            {
                this.targetSource.Value.SetRationale(sessionTransaction.Session, autoFitRationale);
                sessionTransaction.Commit();
            }
        }

        /// <summary>
        /// Same shape as SetRationale, with the target source choosing the rationale.
        /// </summary>
        public void SetDefaultRationale(string fittingSessionId)
        {
            using (Sensor())
            using (var sessionTransaction = sessionStorage.Value.GetSessionForWrite(fittingSessionId))
            {
                this.targetSource.Value.SetDefaultRationale(sessionTransaction.Session);
                sessionTransaction.Commit();
            }
        }

        public AutoFitRationale GetSelectedRationale(string fittingSessionId)
        {
            using (Sensor())
            {
                var sessionData = this.sessionStorage.Value.GetSessionForRead(fittingSessionId);
                return this.targetSource.Value.GetSelectedRationale(sessionData);
            }
        }

        public bool HasAutoFitResults(string fittingSessionId)
        {
            LogMemberCall();
            using (Sensor())
            {
                var sessionData = this.sessionStorage.Value.GetSessionForRead(fittingSessionId);
                return this.measurementDataAccessor.Value.HasAutoFitResults(sessionData);
            }
        }

        public bool HasAutoFitCorrection(string fittingSessionId)
        {
            LogMemberCall();
            using (Sensor())
            {
                var sessionData = this.sessionStorage.Value.GetSessionForRead(fittingSessionId);
                return this.measurementDataAccessor.Value.HasAutoFitCorrection(sessionData);
            }
        }

        /// <summary>
        /// Returns the input levels (by frequency) at which measurements were done.
        /// </summary>
        public Sideable<int[]> GetAutomaticMeasuredInputLevels(string fittingSessionId, RemProcedure remProcedure)
        {
            using (Sensor())
            {
                var sessionData = this.sessionStorage.Value.GetSessionForRead(fittingSessionId);
                return this.measurementDataAccessor.Value.GetAutomaticMeasuredInputLevels(sessionData, remProcedure);
            }
        }

        /// <summary>
        /// Returns the input levels (by frequency) at which measurements were done.
        /// </summary>
        public Sideable<int[]> GetManualMeasuredInputLevels(string fittingSessionId, RemProcedure remProcedure)
        {
            using (Sensor())
            {
                var sessionData = this.sessionStorage.Value.GetSessionForRead(fittingSessionId);
                return measurementDataAccessor.Value.GetManualMeasuredInputLevels(sessionData, remProcedure);
            }
        }

        public Sideable<bool> IsManualMeasurementSelected(string fittingSessionId)
        {
            using (Sensor())
            {
                var sessionData = this.sessionStorage.Value.GetSessionForRead(fittingSessionId);
                return this.measurementDataAccessor.Value.IsManualMeasurementSelected(sessionData);
            }
        }

        public Sideable<Spectrum> GetPredictedReug(string fittingSessionId)
        {
            using (Sensor())
            {
                var sessionData = this.sessionStorage.Value.GetSessionForRead(fittingSessionId);
                return this.measurementDataAccessor.Value.GetPredictedReug(sessionData);
            }
        }

        public SiiMeasurement[] GetSiiMeasurements(string fittingSessionId)
        {
            using (Sensor())
            {
                var sessionData = this.sessionStorage.Value.GetSessionForRead(fittingSessionId);
                return this.measurementDataAccessor.Value.GetSii(sessionData);
            }
        }

        /// <summary>
        /// The guard calls the public HasAutoFitResults, which opens its own read snapshot, sensor
        /// and call log before the write transaction starts. With no results, nothing is written
        /// and no event is raised.
        /// </summary>
        public void RemoveCorrection(string fittingSessionId)
        {
            LogMemberCall();
            using (Sensor())
            {
                if (!HasAutoFitResults(fittingSessionId))
                {
                    this.Log().Info(nameof(RemoveCorrection) + ": aborted. There are no AutoFit results. Fitting session id: {0}", fittingSessionId);
                    return;
                }

                using (var sessionTransaction = this.SessionStorage.GetSessionForWrite(fittingSessionId))
                {
                    // Removal returns the represcription cases. They are serialized with
                    // ToXmlString for the ReprescriptionSuggested event.
                    ReprescriptionCases represcriptionCases = this.measurementDataAccessor.Value.RemoveCorrections(sessionTransaction.Session);
                    sessionTransaction.Commit();

                    // Events are raised only after Commit, inside the still-open using block.
                    Callback.AutoFitResultsRemoved(fittingSessionId);
                    Callback.ReprescriptionSuggested(fittingSessionId, represcriptionCases.ToXmlString());

                    // Invalidates every curve type on every program slot, which is broader than
                    // the Memory1-only invalidation used elsewhere.
                    UpdateCurvesAfterRemovingCorrection(fittingSessionId);
                }
            }
        }

        /// <summary>
        /// All changes share one transaction and are committed together: the instruments snapshot,
        /// queuing the side for represcription, and the manual trimming flag. Under InsertionGain
        /// the side's REUG is also stored for print.
        /// </summary>
        public void SetGainIsManuallyChanged(string fittingSessionId, StrictSide side)
        {
            LogMemberCall();
            using (Sensor())
            using (var sessionTransaction = this.SessionStorage.GetSessionForWrite(fittingSessionId))
            {
                SessionData sessionData = sessionTransaction.Session;
                // The procedure is read from the same session data being modified, before any
                // change is made.
                RemProcedure procedure = this.remDeviceStateDataAccessor.Value.GetRemProcedure(sessionData);
                this.hearingInstrumentDataAccessor.Value.CreateInstrumentsSnapshot(sessionData, SnapshotType.AfterManualMeasurement);
                this.measurementDataAccessor.Value.AddSideToReprescribeForSpeechmapping(sessionData, side);
                this.measurementDataAccessor.Value.SetIsManualTrimmingDone(sessionData, side, true);

                if (procedure == RemProcedure.InsertionGain)
                {
                    this.printCore.Value.SetReugForPrint(sessionData, new[] { side });
                }
                sessionTransaction.Commit();
            }
        }

        #endregion
        #region Targets graph
        /// <summary>
        /// Wraps the private overload in a write transaction. Commit is needed because the private
        /// overload resets the target-calculation flags in the session.
        /// </summary>
        public void UpdateTargetGain(string fittingSessionId)
        {
            LogMemberCall();
            using (Sensor())
            using (var sessionTransaction = this.SessionStorage.GetSessionForWrite(fittingSessionId))
            {
                this.UpdateTargetGain(sessionTransaction.Session);
                sessionTransaction.Commit();
            }
        }

        #endregion

        #region Fine Tuning
        public Sideable<AutoFitPrintData> GetAutoFitPrintData(string fittingSessionId, RemProcedure remProcedure)
        {
            LogMemberCall();
            using (Sensor())
            {
                var sessionData = this.SessionStorage.GetSessionForRead(fittingSessionId);
                return this.printCore.Value.GetAutoFitPrintData(sessionData, remProcedure);
            }
        }

        /// <summary>
        /// UpdateGraphsOnResult is passed to the session core as a callback for refreshing graphs.
        /// The requery event depends on whether instruments were affected; AutoFitResultsRemoved is
        /// raised after every apply that returns.
        /// </summary>
        public void ApplyResults(string fittingSessionId, Sideable<CloseStatus> closeInfo)
        {
            LogMemberCall();
            using (Sensor())
            {
                var applyResult = sessionCore.Value.ApplyResults(fittingSessionId, closeInfo, UpdateGraphsOnResult);
                if (applyResult.WereInstrumentsAffected)
                {
                    Callback.InstrumentSettingsRequerySuggested(fittingSessionId);
                }

                Callback.AutoFitResultsRemoved(fittingSessionId);
            }
        }

        /// <summary>
        /// Calibration state per side comes from the calibration core, read from a snapshot.
        /// </summary>
        public Sideable<bool> IsCalibrationAcquired(string fittingSessionId)
        {
            LogMemberCall();
            using (Sensor())
            {
                var sessionData = this.SessionStorage.GetSessionForRead(fittingSessionId);
                return this.calibrationCore.Value.IsCalibrationAcquired(sessionData);
            }
        }
        #endregion

        /// <summary>
        /// Records usage events only and changes no state. It returns silently when not connected
        /// and has no sensor. Example: applyAutomatic with Left true and Right false gives
        /// appliedSides [Left], so the data-collected event covers Left only; the closed event is
        /// logged whenever the module is connected.
        /// </summary>
        public void FinishAutoFit(string fittingSessionId, Sideable<bool> applyAutomatic, Sideable<bool> applyManual)
        {
            if (!this.remDeviceStateDataAccessor.Value.IsConnectedToRem(fittingSessionId))
            {
                return;
            }

            SessionData sessionData = this.SessionStorage.GetSessionForRead(fittingSessionId);
            // SidesWhere keeps the sides whose flag is true.
            StrictSide[] appliedSides = applyAutomatic.SidesWhere(shouldApply => shouldApply).ToArray();

            LogAutoFitDataCollectedEvents(sessionData, appliedSides);
            // applyManual is passed on as the manual-trimming flags of the closed event.
            LogAutoFitClosedEvent(sessionData, applyManual, appliedSides);
        }

        /// <summary>
        /// Delegates removal to the measurement core with only the fitting session id; no mapping
        /// lookup is made.
        /// </summary>
        public void RemovePreviousMeasurements(string fittingSessionId)
        {
            LogMemberCall();

            using (Sensor())
            {
                this.measurementCore.Value.RemovePreviousMeasurement(fittingSessionId);
            }
        }

        #region Helper methods

        /// <summary>
        /// Opens its own read snapshot, separate from any transaction the caller may hold.
        /// </summary>
        private RemProcedure GetRemProcedure(string fittingSessionId)
        {
            var sessionData = this.sessionStorage.Value.GetSessionForRead(fittingSessionId);
            return remDeviceStateDataAccessor.Value.GetRemProcedure(sessionData);
        }

        /// <summary>
        /// CallerMemberName puts the public method's name into the log message, so rejected
        /// requests show which entry point refused them.
        /// </summary>
        private bool IsMeasurementConfigurationValid(RemMeasurementConfiguration measurementConfiguration, AutoFitMeasurementType expectedMeasurementType, [CallerMemberName] string callerMemberName = null)
        {
            AutoFitMeasurementType actualMeasurementType = measurementConfiguration.MeasurementType;
            bool isValid = actualMeasurementType == expectedMeasurementType;
            if (!isValid)
            {
                // The doubled braces leave a literal {0} in the interpolated string, which the
                // logger then fills with the actual type.
                this.Log().Error($"{callerMemberName} ignored. Wrong measurement type: {{0}}", actualMeasurementType);
            }
            return isValid;
        }

        /// <summary>
        /// Only automatic and semi-automatic aided runs touch print data; manual runs leave it
        /// unchanged. For Speechmapping the REUG for the measured sides is stored for
        /// printing first. Automatic runs also drop earlier automatic results for those sides, so
        /// the printout holds only the new run.
        /// </summary>
        private void SetPrintDataBeforeAidedMeasurement(string fittingSessionId, RemProcedure remProcedure, RemMeasurementConfiguration measurementConfiguration)
        {
            // Any other gain mode returns before a transaction is opened, leaving print data
            // unchanged.
            var isAutomaticAidedMeasurement = measurementConfiguration.GainAdjustmentMode == GainAdjustmentMode.AutomaticAdjustment;
            var isSemiAutomaticAidedMeasurement = measurementConfiguration.GainAdjustmentMode == GainAdjustmentMode.SemiAutomaticAidedAdjustment;
            if (!isAutomaticAidedMeasurement && !isSemiAutomaticAidedMeasurement)
            {
                return;
            }

            using (var sessionTransaction = sessionStorage.Value.GetSessionForWrite(fittingSessionId))
            {
                SessionData sessionData = sessionTransaction.Session;

                if (remProcedure.ToAutoFitProcedure() == AutoFitProcedure.Speechmapping)
                {
                    // Stores the REUG for exactly the sides in the configuration.
                    printCore.Value.SetReugForPrint(sessionData, measurementConfiguration.Side.ToArray());
                }

                if (isAutomaticAidedMeasurement)
                {
                    // Skipped for semi-automatic runs, which keep their earlier automatic print
                    // results.
                    this.printCore.Value.RemoveAutomaticMeasurementsFromPrintData(sessionTransaction.Session, measurementConfiguration.Side);
                }

                sessionTransaction.Commit();
            }
        }

        /// <summary>
        /// Invalidates eleven fixed curve types on Memory1 for both sides in a single
        /// ResponseChanged event. Each side gets its own freshly built array.
        /// </summary>
        private void UpdateAllCurvesOnGraph(string fittingSessionId)
        {
            var curveTypes = new[] { CurveType.UnaidedModTympanometry,
                CurveType.ReugUnaided,
                CurveType.ReugAidedAutomatic,
                CurveType.ReugAidedManual,
                CurveType.ReugAidedWithCorrection,
                CurveType.ReugPredicted,
                CurveType.ReugAidedSpeechmapping,
                CurveType.ReugMeasured,
                CurveType.ReugManual,
                CurveType.ReugPrescribed,
                CurveType.ReugAutomatic
            };

            Callback.ResponseChanged(fittingSessionId, new Sideable<ChangedResponseCurve[]>
            {
                Left = curveTypes.Select(curve => new ChangedResponseCurve
                {
                    CurveType = curve,
                    Programs = new[] { ProgramSlot.Memory1 }
                }).ToArray(),
                Right = curveTypes.Select(curve => new ChangedResponseCurve
                {
                    CurveType = curve,
                    Programs = new[] { ProgramSlot.Memory1 }
                }).ToArray()
            });
        }

        /// <summary>
        /// Used by the two measurement starts. The error text always says StartMeasurement,
        /// whichever of them called it.
        /// </summary>
        private bool TryFindRemConnectionId(string fittingSessionId, out string remSessionId)
        {
            bool foundRemSession = RemConnectionStorage.TryFindRemConnectionId(fittingSessionId, out remSessionId);
            if (!foundRemSession)
            {
                this.Log().Error($"StartMeasurement aborted. Rem session id:{remSessionId} for fitting session id:{fittingSessionId} doesn't exist");
            }
            return foundRemSession;
        }

        /// <summary>
        /// Builds one entry per CurveType value, each listing every ProgramSlot. Distinct removes
        /// enum members that share a numeric value, since GetValues lists each of them. The same
        /// array instance is used for both sides.
        /// </summary>
        private void UpdateCurvesAfterRemovingCorrection(string fittingSessionId)
        {
            var allProgramSlots = ((ProgramSlot[])Enum.GetValues(typeof(ProgramSlot))).Distinct().ToArray();
            var allCurves = ((CurveType[])Enum.GetValues(typeof(CurveType))).Select(curve => new ChangedResponseCurve
            {
                CurveType = curve,
                Programs = allProgramSlots,
            }).ToArray();

            var curveInvalidation = new Sideable<ChangedResponseCurve[]>
            {
                Left = allCurves,
                Right = allCurves,
            };

            Callback.ResponseChanged(fittingSessionId, curveInvalidation);
        }

        /// <summary>
        /// Runs as the callback of ApplyResults. The target flags are forced on and consumed first,
        /// then the aided curves are invalidated.
        /// </summary>
        private void UpdateGraphsOnResult(SessionData sessionData)
        {
            UpdateTargetOnGraphs(sessionData);
            UpdateAidedGainOnGraphs(sessionData.SessionId);
        }

        private void UpdateTargetOnGraphs(SessionData sessionData)
        {
            // Setting both flags to true makes sure the following UpdateTargetGain raises the
            // ReugTarget invalidation.
            remDeviceStateDataAccessor.Value.SetTargetShouldBeCalculated(sessionData, new Sideable<bool> { Left = true, Right = true });
            UpdateTargetGain(sessionData);
        }

        /// <summary>
        /// Sends four separate ResponseChanged events, one per curve type, each covering Memory1 on
        /// both sides.
        /// </summary>
        private void UpdateAidedGainOnGraphs(string fittingSessionId)
        {
            var audiogramTargetCurveTypes = new[]
            {
                CurveType.ReugReal,
                CurveType.ReugAidedManual,
                CurveType.ReugAidedAutomatic,
                CurveType.ReugAidedWithCorrection
            };

            foreach (CurveType audiogramTargetCurveType in audiogramTargetCurveTypes)
            {
                Callback.ResponseChanged(fittingSessionId, new Sideable<ChangedResponseCurve[]>
                {
                    Left = new ChangedResponseCurve[]
                    {
                        new ChangedResponseCurve
                        {
                            CurveType = audiogramTargetCurveType,
                            Programs = new[] { ProgramSlot.Memory1 }
                        },
                    },
                    Right = new ChangedResponseCurve[]
                    {
                        new ChangedResponseCurve
                        {
                            CurveType = audiogramTargetCurveType,
                            Programs = new[] { ProgramSlot.Memory1 }
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Consumes the target-calculation flags. If either side is set, ReugTarget on Memory1 is
        /// invalidated for both sides, and the flags are then replaced with a new default
        /// Sideable&lt;bool&gt;. Example: Left true and Right false still invalidates both sides,
        /// because the same array is sent for Left and Right.
        /// </summary>
        private void UpdateTargetGain(SessionData sessionData)
        {
            Sideable<bool> targetShouldBeCalculated = remDeviceStateDataAccessor.Value.GetTargetShouldBeCalculated(sessionData);
            if (targetShouldBeCalculated.Left || targetShouldBeCalculated.Right)
            {
                var curveInvalidation = new ChangedResponseCurve[] { new ChangedResponseCurve { CurveType = CurveType.ReugTarget, Programs = new[] { ProgramSlot.Memory1 } } };
                Callback.ResponseChanged(sessionData.SessionId, new Sideable<ChangedResponseCurve[]> { Left = curveInvalidation, Right = curveInvalidation });
            }
            remDeviceStateDataAccessor.Value.SetTargetShouldBeCalculated(sessionData, new Sideable<bool>());
        }

        /// <summary>
        /// Returns the performance sensor that the using blocks dispose at the end of each call.
        /// CallerMemberName supplies the operation name.
        /// </summary>
        private IDisposable Sensor([CallerMemberName] string name = null)
        {
            return this.Log().CreatePerformanceSensor(PerformanceSensorName, name);
        }

        /// <summary>
        /// The factory runs inside the try, so exceptions from building the event and from tracking
        /// it are both caught and logged rather than passed to the caller.
        /// </summary>
        private void AddUsageLogPoint<T>(Func<T> logFactory) where T : UsageLoggingEventBase
        {
            try
            {
                this.usageLogging.Value.TrackEvent(logFactory());
            }
            catch (Exception e)
            {
                this.Log().Error("Exception thrown while trying to add usage logging point.", e);
            }
        }

        /// <summary>
        /// The IsInfoEnabled check skips the string concatenation when Info logging is off.
        /// </summary>
        private void LogMemberCall([CallerMemberName] string callerName = null)
        {
            if (this.Log().IsInfoEnabled && callerName != null)
            {
                this.Log().Info("AutoFitManager<--" + callerName);
            }
        }

        private void LogMeasurementConfiguration(RemProcedure remProcedure, RemMeasurementConfiguration measurementConfiguration, [CallerMemberName] string callerName = null)
        {
            GainAdjustmentMode gainMode = measurementConfiguration.GainAdjustmentMode;
            // The doubled braces keep {0} and {1} as placeholders for the logger.
            this.Log().Info($"{callerName}: Rem procedure: {{0}}. Gain adjustment mode: {{1}}",
                remProcedure,
                gainMode);
        }

        /// <summary>
        /// The lambda defers building the event until AddUsageLogPoint's try block runs.
        /// </summary>
        private void LogMeasurementEvent(string fittingSessionId, RemMeasurementConfiguration measurementConfiguration)
        {
            this.AddUsageLogPoint(() => AutoFitUsageLogEventFactory.CreateMeasurementEvent(fittingSessionId, measurementConfiguration));
        }

        private void LogAutoFitClosedEvent(SessionData sessionData, Sideable<bool> isManualTrimmingDone, StrictSide[] appliedSides)
        {
            this.AddUsageLogPoint(() => AutoFitUsageLogEventFactory.CreateAutoFitClosedEvent(sessionData, isManualTrimmingDone, appliedSides));
        }

        private void LogAutoFitDataCollectedEvents(SessionData sessionData, StrictSide[] appliedSides)
        {
            // With no applied sides, for example when applyAutomatic is false on both, no
            // data-collected event is recorded.
            if (!appliedSides.Any())
            {
                return;
            }

            // The procedure is read once here and shared by the event and by GetAutoFitDelta.
            RemProcedure procedure = this.remDeviceStateDataAccessor.Value.GetRemProcedure(sessionData);
            this.AddUsageLogPoint(() => AutoFitUsageLogEventFactory.CreateAutoFitDataCollectedEvent(sessionData, appliedSides, procedure, this.GetAutoFitDelta(sessionData, procedure)));
        }

        /// <summary>
        /// Builds the per-side correction recorded in the data-collected usage event. Under
        /// Speechmapping the correction comes from speech mapping. Otherwise it is read
        /// from the patient's real-ear data, and a side with no real-ear data gets a null
        /// correction instead of throwing.
        /// </summary>
        private Sideable<Spectrum> GetAutoFitDelta(SessionData sessionData, RemProcedure procedure)
        {
            Sideable<Spectrum> autoFitDelta = new Sideable<Spectrum>();

            // Both sides are filled, even when only one side was applied.
            foreach (StrictSide side in new[] { StrictSide.Left, StrictSide.Right })
            {
                Spectrum correction = procedure == RemProcedure.Speechmapping
                    ? this.measurementDataAccessor.Value.GetSpeechmappingCorrection(sessionData, side)
                    : sessionData.ClientData
                        .ClinicalPatient
                        .RealEarData
                        .Value(side)
                        ?.Correction;

                // A side with no correction is assigned null.
                autoFitDelta.Assign(side, correction);
            }

            return autoFitDelta;
        }
        #endregion
    }
}
