/*
 * Supplies the speech-mapping versions of the four procedure-specific measurement steps. Besides
 * forwarding the shared services to StepFactory, it keeps an instrument gain adjuster of its own
 * for the gain-adjustment step. Each Create method builds a new step from the stored services and
 * from the ids, configuration and context set by StepFactory.Initialize, which must be called
 * first. It is not exported as a singleton, so each consumer gets a separately initialized
 * instance.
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
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    [Export(typeof(SpeechmappingStepFactory), IsSingleton = false)]
    internal class SpeechmappingStepFactory : StepFactory
    {
        /// <summary>
        /// Only the speech-mapping gain-adjustment step takes this service, so it is stored here
        /// and not in the base.
        /// </summary>
        private readonly Lazy<IInstrumentGainAdjuster> gainAdjuster;

        /// <summary>
        /// The parameters arrive in a different order from the base constructor's, and the base
        /// call reorders them. A newly added service must therefore be matched by name and not by
        /// position.
        /// </summary>
        [ImportingConstructor]
        public SpeechmappingStepFactory(
            Lazy<ITargetSource>                    targetSource,
            Lazy<IInstrumentGainAdjuster>          gainAdjuster,
            Lazy<IAutoFitCalculator>               autoFitCalculator,
            Lazy<IAutoFitGainLogger>               gainLogger,
            Lazy<IAutoFitEngine>                   autoFitEngine,
            Lazy<IReprescribeEngine>               represcribeEngine,
            Lazy<ISpeechmappingReprescribe>        speechmappingReprescribe,
            Lazy<IUtilityManagerFacade>            utilityManagerFacade,
            Lazy<ISessionStorage>                  sessionStorage,
            Lazy<IMediumConnectionStorage>         mediumConnectionStorage,
            Lazy<IRemSystemManager>                remSystemManager,
            Lazy<IFittingEngineEventBroker>        eventBroker,
            Lazy<IActionQueue>                     actionQueue,
            Lazy<IMeasurementDataAccessor>         measurementDataAccessor,
            Lazy<IRemDeviceStateDataAccessor>      remDeviceStateDataAccessor,
            [Instance(IsOptional = true)] ILogging<SpeechmappingStepFactory> logging = null)
            : base(autoFitCalculator, gainLogger, autoFitEngine, represcribeEngine, speechmappingReprescribe, utilityManagerFacade, remDeviceStateDataAccessor, sessionStorage, mediumConnectionStorage, remSystemManager, eventBroker, actionQueue, measurementDataAccessor, targetSource, logging)
        {
            // The logging, the target source and every other service go to the base, and only the
            // gain adjuster is kept in this class.
            this.gainAdjuster = gainAdjuster;
        }

        public override IMeasurementStep CreatePerformGainAdjustment()
        {
            // Gain adjustment is driven by the target source and the gain adjuster, not by the
            // calculator and represcription engine that insertion gain uses.
            return new AdjustmentSpeechmappingStep(this.MeasurementDataAccessor, this.TargetSource, this.gainAdjuster, this.SessionStorage, this.EventBroker, this.ActionQueue, this.FittingSessionId, this.Config, this.MeasurementContext);
        }

        public override IMeasurementStep CreatePerformMeasurementStep(MeasurementType type)
        {
            // The type is passed through unchanged, and the step receives both the REM session id
            // and the fitting session id.
            return new PerformMeasurementSpeechmappingStep(this.RemSystemManager, this.RemDeviceStateDataAccessor, this.EventBroker, this.MeasurementDataAccessor, this.SessionStorage, this.ActionQueue, this.TargetSource, this.FittingSessionId, this.RemSessionId, this.Config, this.MeasurementContext, type);
        }

        public override IMeasurementStep CreateSessionDataForAutomaticMeasurement()
        {
            // Uses the plain session-data step, whose procedure-specific hook is empty, so only
            // the common measuring state and the aided-measurement flag are written.
            return new CreateSessionDataForAutomaticMeasurementStep(this.MeasurementDataAccessor, this.SessionStorage, this.ActionQueue, this.Logging, this.FittingSessionId, this.Config);
        }

        public override IMeasurementStep CreateConsiderReprescriptionStep()
        {
            // Represcription goes through the speech-mapping represcriber and the measurement data
            // accessor, and it takes no measurement context or logging.
            return new ConsiderReprescriptionSpeechmappingStep(this.SpeechmappingReprescribe, this.EventBroker, this.SessionStorage, this.MeasurementDataAccessor, this.ActionQueue, this.Config, this.FittingSessionId);
        }
    }
}
