/*
 * Supplies the insertion-gain versions of the four procedure-specific measurement steps, on top of
 * the common steps inherited from StepFactory. The constructor only forwards every injected
 * service to the base, which stores them. Each Create method builds a new step from those services
 * plus the session ids, configuration and measurement context that StepFactory.Initialize sets, so
 * Initialize must run before any of them. The export is not a singleton, so each import receives
 * its own factory with its own initialized state.
 */
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.AutoFitEngine;
using System;
using Galmeria.Phoenix.BusinessLogic.ReprescribeEngine;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    [Export(typeof(InsertionGainStepFactory), IsSingleton = false)]
    internal class InsertionGainStepFactory : StepFactory
    {
        [ImportingConstructor]
        public InsertionGainStepFactory(
            Lazy<IAutoFitCalculator>             autoFitCalculator,
            Lazy<IAutoFitGainLogger>             gainLogger,
            Lazy<IAutoFitEngine>                 autoFitEngine,
            Lazy<IReprescribeEngine>             represcribeEngine,
            Lazy<ISpeechmappingReprescribe>      speechmappingReprescribe,
            Lazy<IUtilityManagerFacade>          utilityManagerFacade,
            Lazy<ISessionStorage>                sessionStorage,
            Lazy<IMediumConnectionStorage>       mediumConnectionStorage,
            Lazy<IRemSystemManager>              remSystemManager,
            Lazy<IFittingEngineEventBroker>      eventBroker,
            Lazy<IActionQueue>                   actionQueue,
            Lazy<IMeasurementDataAccessor>       measurementDataAccessor,
            Lazy<IRemDeviceStateDataAccessor>    remDeviceStateDataAccessor,
            Lazy<ITargetSource>                  targetSource,
            [Instance(IsOptional = true)] ILogging<InsertionGainStepFactory> logging = null)
            : base(autoFitCalculator, gainLogger, autoFitEngine, represcribeEngine, speechmappingReprescribe, utilityManagerFacade, remDeviceStateDataAccessor, sessionStorage, mediumConnectionStorage, remSystemManager, eventBroker, actionQueue, measurementDataAccessor, targetSource, logging)
        {
        }

        public override IMeasurementStep CreatePerformGainAdjustment()
        {
            // Gain adjustment here uses the auto-fit calculator, the gain logger and the general
            // represcription engine, not the gain adjuster of the speech-mapping path.
            return new AdjustmentInsertionGainStep(this.AutoFitCalculator, this.GainLogger, ReprescribeEngine, this.SessionStorage, this.MeasurementDataAccessor, this.EventBroker, this.ActionQueue, this.FittingSessionId, this.Config, this.MeasurementContext);
        }

        public override IMeasurementStep CreateSessionDataForAutomaticMeasurement()
        {
            // Builds a separate insertion-gain session-data step rather than the plain
            // CreateSessionDataForAutomaticMeasurementStep that the speech-mapping factory uses.
            return new CreateSessionDataForAutomaticMeasurementStepInsertionGainStep(this.MeasurementDataAccessor, this.SessionStorage, this.ActionQueue, this.Logging, this.FittingSessionId, this.Config);
        }

        public override IMeasurementStep CreateConsiderReprescriptionStep()
        {
            // Passes the general represcription engine, logging and the measurement context, where
            // the speech-mapping version takes the speech-mapping represcriber and neither of the
            // last two.
            return new ConsiderReprescriptionInsertionGainStep(this.ReprescribeEngine, this.EventBroker, this.SessionStorage, this.ActionQueue, this.Config, this.Logging, this.FittingSessionId, this.MeasurementContext);
        }

        public override IMeasurementStep CreatePerformMeasurementStep(MeasurementType type)
        {
            // The type is passed straight through, so one factory yields steps for any measurement
            // type. Each step also carries the target source and both session ids.
            return new PerformMeasurementInsertionGainStep(this.MeasurementDataAccessor, this.RemSystemManager, this.RemDeviceStateDataAccessor, this.EventBroker, this.SessionStorage, this.ActionQueue, this.TargetSource, this.FittingSessionId, this.RemSessionId, this.Config, this.MeasurementContext, type);
        }
    }
}
