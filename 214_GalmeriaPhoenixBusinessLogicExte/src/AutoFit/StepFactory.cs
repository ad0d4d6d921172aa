/*
 * Holds the services and per-measurement state that the measurement steps need, and builds the
 * steps common to both REM procedures. Four procedure-specific steps are left abstract. Subclasses
 * pass their injected services to the constructor, and Initialize then stores the fitting and REM
 * session ids, the configuration and the measurement context. Every Create method reads these
 * values, so calling one before Initialize hands null values to the step it builds. The mute and
 * unmute steps come from one helper that differs only in the requested state, and the two logging
 * steps get loggers derived from this factory's own logging.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.AutoFitEngine;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.ReprescribeEngine;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    internal abstract class StepFactory : IStepFactory, ILoggable
    {
        /// <summary>
        /// Each service is kept as a Lazy, so nothing is resolved until a built step reads its
        /// Value.
        /// </summary>
        protected Lazy<IReprescribeEngine> ReprescribeEngine { get; set; }

        protected Lazy<ISpeechmappingReprescribe> SpeechmappingReprescribe { get; set; }

        protected Lazy<IUtilityManagerFacade> UtilityManagerFacade { get; set; }

        protected Lazy<ISessionStorage> SessionStorage { get; set; }

        protected Lazy<IMediumConnectionStorage> MediumConnectionStorage { get; set; }

        protected Lazy<IRemDeviceStateDataAccessor> RemDeviceStateDataAccessor { get; set; }

        protected Lazy<IActionQueue> ActionQueue { get; set; }

        protected Lazy<IRemSystemManager> RemSystemManager { get; set; }

        protected Lazy<IFittingEngineEventBroker> EventBroker { get; set; }

        protected Lazy<IAutoFitGainLogger> GainLogger { get; set; }

        protected Lazy<IAutoFitCalculator> AutoFitCalculator { get; set; }

        protected Lazy<IAutoFitEngine> AutoFitEngine { get; set; }

        protected Lazy<ITargetSource> TargetSource { get; set; }

        public ILogging Logging { get; private set; }

        /// <summary>
        /// Config, both session ids and MeasurementContext are per-measurement state, set only by
        /// Initialize and not by the constructor.
        /// </summary>
        protected RemMeasurementConfiguration Config { get; set; }

        protected string FittingSessionId { get; set; }

        protected string RemSessionId { get; set; }

        protected IMeasurementContext MeasurementContext { get; set; }

        protected Lazy<IMeasurementDataAccessor> MeasurementDataAccessor { get; set; }

        protected StepFactory(
            Lazy<IAutoFitCalculator>           autoFitCalculator,
            Lazy<IAutoFitGainLogger>           gainLogger,
            Lazy<IAutoFitEngine>               autoFitEngine,
            Lazy<IReprescribeEngine>           represcribeEngine,
            Lazy<ISpeechmappingReprescribe>    speechmappingReprescribe,
            Lazy<IUtilityManagerFacade>        utilityManagerFacade,
            Lazy<IRemDeviceStateDataAccessor>  remDeviceStateDataAccessor,
            Lazy<ISessionStorage>              sessionStorage,
            Lazy<IMediumConnectionStorage>     mediumConnectionStorage,
            Lazy<IRemSystemManager>            remSystemManager,
            Lazy<IFittingEngineEventBroker>    eventBroker,
            Lazy<IActionQueue>                 actionQueue,
            Lazy<IMeasurementDataAccessor>     measurementDataAccessor,
            Lazy<ITargetSource>                targetSource,
            ILogging                           logging)
        {
            this.AutoFitCalculator               = autoFitCalculator;
            this.GainLogger                      = gainLogger;
            this.AutoFitEngine                   = autoFitEngine;
            this.ReprescribeEngine               = represcribeEngine;
            SpeechmappingReprescribe             = speechmappingReprescribe;
            UtilityManagerFacade                 = utilityManagerFacade;
            this.RemDeviceStateDataAccessor      = remDeviceStateDataAccessor;
            SessionStorage                       = sessionStorage;
            MediumConnectionStorage              = mediumConnectionStorage;
            RemSystemManager                     = remSystemManager;
            this.EventBroker                     = eventBroker;
            this.ActionQueue                     = actionQueue;
            this.MeasurementDataAccessor         = measurementDataAccessor;
            this.TargetSource                    = targetSource;
            this.Logging                         = logging;
        }

        /// <summary>
        /// The same context object is handed to every step built afterwards, and this is how those
        /// steps share the auto-reset events and the IsAffectingMuteState flag. ChangeMuteStateStep
        /// and EqualizationStep copy these values when they are built, so calling Initialize again
        /// affects only steps created later.
        /// </summary>
        public void Initialize(string fittingSessionId, string remSessionId, RemMeasurementConfiguration config, IMeasurementContext measurementContext)
        {
            FittingSessionId = fittingSessionId;
            RemSessionId = remSessionId;
            Config = config;
            MeasurementContext = measurementContext;
        }

        public IMeasurementStep CreateMuteInstrumentStep()
        {
            return CreateChangeMuteStateStep(ChangeMuteStateStep.MuteState.Muted);
        }

        /// <summary>
        /// Both mute steps look up the connection through the medium connection storage rather than
        /// the session storage.
        /// </summary>
        private IMeasurementStep CreateChangeMuteStateStep(ChangeMuteStateStep.MuteState muteState)
        {
            return new ChangeMuteStateStep(this.UtilityManagerFacade, this.MediumConnectionStorage, this.MeasurementContext, this.FittingSessionId, this.Config, muteState);
        }

        public IMeasurementStep CreateUnmuteInstrumentStep()
        {
            return CreateChangeMuteStateStep(ChangeMuteStateStep.MuteState.Unmuted);
        }

        public IMeasurementStep CreatePrepareMeasurementStep()
        {
            return new PrepareMeasurementStep(this.EventBroker, this.FittingSessionId, this.MeasurementContext);
        }

        public IMeasurementStep CreateEqualizationStep()
        {
            // Gets both ids: the fitting id to read the measurement method from the session, and
            // the REM id to start the activity.
            return new EqualizationStep(this.RemSystemManager, this.RemDeviceStateDataAccessor, this.SessionStorage, this.MeasurementContext, this.Config, this.FittingSessionId, this.RemSessionId);
        }

        public IMeasurementStep CreateLogAfterMeasurement()
        {
            // The logger comes from this factory's logging, through Log().CreateLogging, and is
            // created for the step's own type.
            return new LogMeasurementResultStep(this.GainLogger, this.AutoFitEngine, this.SessionStorage, this.ActionQueue, this.FittingSessionId, this.Config, this.Log().CreateLogging<LogMeasurementResultStep>());
        }

        public IMeasurementStep CreatePrepareSessionStateForAidedMeasurementStep()
        {
            return new PrepareSessionStateForAidedMeasurementStep(this.MeasurementDataAccessor, this.SessionStorage, this.ActionQueue, this.RemDeviceStateDataAccessor, this.FittingSessionId, this.Config, this.Log().CreateLogging<PrepareSessionStateForAidedMeasurementStep>());
        }

        /// <summary>
        /// The four procedure-specific steps, for which InsertionGainStepFactory and
        /// SpeechmappingStepFactory each supply their own version.
        /// </summary>
        public abstract IMeasurementStep CreatePerformGainAdjustment();

        public abstract IMeasurementStep CreatePerformMeasurementStep(MeasurementType type);

        public abstract IMeasurementStep CreateSessionDataForAutomaticMeasurement();

        public abstract IMeasurementStep CreateConsiderReprescriptionStep();
    }
}
