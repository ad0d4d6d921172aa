/*
 * Represcribes the UPP02 program slot for the configured sides after a real ear measurement, with
 * tinnitus represcription turned off. The represcription runs inside a committed session
 * transaction, and the represcribed session replaces the transaction's session, so the result is
 * what gets stored. Start and finish are logged through the class's own logging. Once the
 * transaction returns, listeners are told to requery instrument settings for the fitting session.
 * Unlike the adjustment step, it does not wait on a programming event.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.ReprescribeEngine;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    class ConsiderReprescriptionInsertionGainStep : IMeasurementStep, ILoggable
    {
        readonly Lazy<IReprescribeEngine> represcribeEngine;
        readonly Lazy<IFittingEngineEventBroker> eventBroker;
        readonly Lazy<ISessionStorage> sessionStorage;
        readonly Lazy<IActionQueue> actionQueue;

        readonly string fittingSessionId;
        readonly RemMeasurementConfiguration config;
        readonly IMeasurementContext measurementContext;

        public ILogging Logging { get; private set; }

        public ConsiderReprescriptionInsertionGainStep(Lazy<IReprescribeEngine> represcribeEngine,
                                         Lazy<IFittingEngineEventBroker> eventBroker,
                                         Lazy<ISessionStorage> sessionStorage,
                                         Lazy<IActionQueue> actionQueue,
                                         RemMeasurementConfiguration config,
                                         ILogging logging,
                                         string fittingSessionId,
                                         IMeasurementContext measurementContext)
        {
            this.represcribeEngine = represcribeEngine;
            this.eventBroker = eventBroker;
            this.sessionStorage = sessionStorage;
            this.actionQueue = actionQueue;
            this.config = config;
            Logging = logging;
            this.fittingSessionId = fittingSessionId;
            this.measurementContext = measurementContext;
        }

        public void Perform()
        {
            SessionHelpers.CommitTransaction(sessionStorage, actionQueue, fittingSessionId, tx =>
            {
                this.Log().Info("Starting represcription for ConsiderReprescriptionInsertionGainStep");
                // Only the single slot UPP02 is passed, whereas the adjustment step passes
                // ProgramSlots.AllUserPrograms.
                var result = represcribeEngine.Value.Represcribe(tx.Session,
                    ReprescriptionCause.RealEarMeasurement,
                                                                 config.Side.ToArray(),
                                                                 new[] { ProgramSlot.UPP02 },
                                                                 new ReprescriptionOptions
                                                                 {
                                                                     ReprescribeTinnitus = false
                                                                 }
                                                                 );

                // Without this assignment, the committed session would not contain the
                // represcribed settings.
                tx.Session = result.ReprescribedSession;
                this.Log().Info("Finished represceription ConsiderReprescriptionInsertionGainStep");
            });
            // Raised only after the commit, so listeners read the stored represcription.
            eventBroker.Value.InstrumentSettingsRequerySuggested(fittingSessionId);
        }
    }
}
