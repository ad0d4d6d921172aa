/*
 * Measures the insertion gain procedure by supplying the base measurement step with the procedure
 * type, its input levels and its unaided hook. In turbo mode only 65 dB is measured; otherwise
 * every configured input level is measured. After the base unaided measurement, the REM targets
 * are refreshed in a committed session transaction. The class keeps its own copies of several
 * constructor arguments that it also passes to the base, for use in these overrides.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    class PerformMeasurementInsertionGainStep : PerformMeasurementStep
    {
        /// <summary>
        /// These copies serve the overrides in this class, which use them instead of the base
        /// class's.
        /// </summary>
        readonly RemMeasurementConfiguration config;
        Lazy<IActionQueue> actionQueue;
        Lazy<ISessionStorage> sessionStorage;
        Lazy<ITargetSource> targetSource;
        string fittingSessionId;

        public PerformMeasurementInsertionGainStep(Lazy<IMeasurementDataAccessor> measurementDataAccessor,
                                                   Lazy<IRemSystemManager> remSystemManager,
                                                   Lazy<IRemDeviceStateDataAccessor> remDeviceStateDataAccessor,
                                                   Lazy<IFittingEngineEventBroker> eventBroker,
                                                   Lazy<ISessionStorage> sessionStorage,
                                                   Lazy<IActionQueue> actionQueue,
                                                   Lazy<ITargetSource> targetSource,
                                                   string fittingSessionId,
                                                   string remSessionId,
                                                   RemMeasurementConfiguration config,
                                                   IMeasurementContext context,
                                                   MeasurementType type)
                                                   : base(measurementDataAccessor,
                                                        remDeviceStateDataAccessor,
                                                        remSystemManager,
                                                        eventBroker,
                                                        sessionStorage,
                                                        actionQueue,
                                                        targetSource,
                                                        fittingSessionId,
                                                        remSessionId,
                                                        config,
                                                        context,
                                                        type)
        {
            this.actionQueue = actionQueue;
            this.config = config;
            this.fittingSessionId = fittingSessionId;
            this.sessionStorage = sessionStorage;
            this.targetSource = targetSource;
        }

        protected override RemProcedure RemProcedure => RemProcedure.InsertionGain;

        protected override int[] GetInitialMeasurementInputLevels(SessionData sessionData)
        {
            // The turbo level matches the adjustment step, which in turbo mode validates only the
            // 65 dB correction.
            if (config.TurboMode)
            {
                // Only measure at 65 dB
                return new[] { 65 };
            }

            // Levels are returned in configuration order, and no extra 65 dB level is added.
            return config.InputLevels.ToArray();
        }

        /// <summary>
        /// For insertion gain this hook takes no action, so a previous measurement is left
        /// unchanged.
        /// </summary>
        protected override void UpdatedPreviousMeasurement(SessionData sessionData)
        {
        }

        protected override void PerformUnaided()
        {
            // The targets are refreshed only after base.PerformUnaided returns, so the refresh
            // runs on the session as it stands once the unaided measurement is finished.
            base.PerformUnaided();

            // Update targets and commit
            SessionHelpers.CommitTransaction(sessionStorage, actionQueue, fittingSessionId, tx =>
            {
                targetSource.Value.RefreshRemTargets(tx.Session);
            });
        }
    }
}
