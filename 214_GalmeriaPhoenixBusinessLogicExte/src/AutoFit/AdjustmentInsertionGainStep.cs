/*
 * Runs the insertion gain auto-fit adjustment for one fitting session. It first computes a
 * correction at 65 dB for every configured side and checks that every correction is valid. If any
 * check fails, it records a pinched-tube warning, raises it through the event broker and blocks
 * until the measurement context releases it. It then saves the 65 dB corrections and represcribes
 * all user programs. Cancellation is checked after each stage, and the step aborts by throwing
 * MeasurementStepAbortedException.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.ReprescribeEngine;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    class AdjustmentInsertionGainStep : IMeasurementStep
    {
        readonly Lazy<IFittingEngineEventBroker> eventBroker;
        readonly Lazy<IReprescribeEngine> represcribeEngine;
        readonly Lazy<ISessionStorage> sessionStorage;
        readonly Lazy<IMeasurementDataAccessor> measurementDataAccessor;
        readonly Lazy<IActionQueue> actionQueue;
        readonly Lazy<IAutoFitCalculator> autoFitCalculator;
        readonly Lazy<IAutoFitGainLogger> gainLogger;

        readonly string fittingSessionId;
        readonly RemMeasurementConfiguration config;
        readonly IMeasurementContext context;

        public AdjustmentInsertionGainStep(Lazy<IAutoFitCalculator> autoFitCalculator,
            Lazy<IAutoFitGainLogger> gainLogger,
            Lazy<IReprescribeEngine> represcribeEngine,
            Lazy<ISessionStorage> sessionStorage,
            Lazy<IMeasurementDataAccessor> measurementDataAccessor,
            Lazy<IFittingEngineEventBroker> eventBroker,
            Lazy<IActionQueue> actionQueue,
            string fittingSessionId,
            RemMeasurementConfiguration config,
            IMeasurementContext context)
        {
            this.autoFitCalculator = autoFitCalculator;
            this.gainLogger = gainLogger;
            this.represcribeEngine = represcribeEngine;
            this.sessionStorage = sessionStorage;
            this.measurementDataAccessor = measurementDataAccessor;
            this.eventBroker = eventBroker;
            this.actionQueue = actionQueue;
            this.fittingSessionId = fittingSessionId;
            this.config = config;
            this.context = context;
        }

        public void Perform()
        {
            // The session is read once, outside any transaction, for the calculation. The out
            // value holds the 65 dB corrections whether or not validation passes, so the save
            // below uses them even after the warning path.
            if (!TryCalculateCorrection(sessionStorage.Value.GetSessionForRead(fittingSessionId), config, out var correction))
            {
                // The event is reset before the warning is published, so a release caused by the
                // user's response cannot be cleared by a later reset.
                context.MeasurementAutoResetEvent.Reset();
                SessionHelpers.CommitTransaction(sessionStorage, actionQueue, fittingSessionId, tx =>
                {
                    measurementDataAccessor.Value.SetPinchedTubeWarningOccurred(tx.Session, true);
                });
                // The warning is raised only after the flag transaction has committed, so
                // listeners see the stored pinched-tube state.
                eventBroker.Value.AutoFitGainAdjustmentWarningOccurred(
                    fittingSessionId, GainAdjustmentWarning.PinchedTube.ToXmlString());
                context.MeasurementAutoResetEvent.Hold(); /* Waiting for user to close AF w/ warning */
            }

            // After the warning wait, this is the point where closing the auto-fit ends the step,
            // before any correction is stored.
            if (context.ShouldMeasurementBeCanceled)
            {
                throw new MeasurementStepAbortedException();
            }

            // Each configured side gets its 65 dB correction saved in a single committed
            // transaction.
            SessionHelpers.CommitTransaction(sessionStorage, actionQueue, fittingSessionId, tx =>
            {
                foreach (var side in config.Side)
                {
                    measurementDataAccessor.Value.SaveCorrection(tx.Session, side, correction.Value(side));
                }
            });

            if (context.ShouldMeasurementBeCanceled)
            {
                throw new MeasurementStepAbortedException();
            }

            // Represcribe for insertion gain and write to instrument memory
            ReprescribeForInsertionGain(fittingSessionId, config.Side.ToArray());

            if (context.ShouldMeasurementBeCanceled)
            {
                throw new MeasurementStepAbortedException();
            }
        }

        /// <summary>
        /// Represcribes every user program for the given sides inside a transaction and replaces
        /// the transaction's session with the result. It then blocks on the programming event, and
        /// afterwards tells listeners to requery instrument settings.
        /// </summary>
        private void ReprescribeForInsertionGain(string fittingSessionId, StrictSide[] sides)
        {
            SessionHelpers.CommitTransaction(sessionStorage, actionQueue, fittingSessionId, tx =>
            {
                var result = represcribeEngine.Value.Represcribe(
                    tx.Session,
                    ReprescriptionCause.RealEarMeasurement,
                    sides,
                    ProgramSlots.AllUserPrograms,
                    new ReprescriptionOptions() { ReprescribeTinnitus = false
                    });
                tx.Session = result.ReprescribedSession;
                // The reset happens inside the transaction, before commit, so a release signalled
                // once the committed session is programmed is not lost.
                context.ProgrammingAutoResetEvent.Reset();
            });
            // Blocks until programming is released, so the requery below reflects the newly
            // written settings.
            context.ProgrammingAutoResetEvent.Hold();
            eventBroker.Value.InstrumentSettingsRequerySuggested(fittingSessionId);
        }

        /// <summary>
        /// Returns false if any computed correction fails the calculator's validity check. Only the
        /// 65 dB corrections are returned; corrections at other levels are computed just to be
        /// validated and are then discarded.
        /// </summary>
        private bool TryCalculateCorrection(
            SessionData sessionData, RemMeasurementConfiguration config, out Sideable<Spectrum> correction65)
        {
            var sides = config.Side;
            correction65 = new Sideable<Spectrum>();
            foreach (var side in sides)
            {
                gainLogger.Value.LogEndMap(sessionData, side, "before REA Correction applied");
                // The 65 dB correction is computed even when 65 is not among the configured input
                // levels.
                correction65.Assign(side, autoFitCalculator.Value.CalculateCorrection(sessionData, side, 65));
            }

            if (correction65.Any(c => !(autoFitCalculator.Value.IsCorrectionValid(c))))
            {
                return false; /* 65 dB correction is invalid. Validity test applies only for 65 dB */
            }

            if (config.TurboMode) // Turbo Mode -> skip the other level calculations
            {
                return true;
            }

            // Example: with levels {50, 65, 80} and both sides, four more corrections are
            // calculated, for 50 and 80 on each side. The first invalid one returns false, so any
            // remaining levels are not checked.
            var levels = config.InputLevels.ToArray();
            foreach (var side in sides)
            {
                foreach (var level in levels.Where(lvl => lvl != 65))
                {
                    var correction = autoFitCalculator.Value.CalculateCorrection(sessionData, side, level);
                    if (!autoFitCalculator.Value.IsCorrectionValid(correction))
                    {
                        return false; /* Correction is invalid. */
                    }
                }
            }

            return true;
        }
    }
}
