/*
 * Writes diagnostic gain data for each configured side after the REA correction has been applied,
 * inside a session transaction. Nothing is logged unless the "AutoFitManager" sensor is enabled.
 * For each side it logs simulated gain and the end map, then derives the unaided gain from the
 * unaided curve. It subtracts that unaided gain, and the input signal, from the aided 65 dB output
 * to get the measured insertion gain, which it sends to the sensor.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.AutoFitEngine;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    class LogMeasurementResultStep : IMeasurementStep, ILoggable
    {
        readonly Lazy<IAutoFitGainLogger> gainLogger;
        readonly Lazy<IAutoFitEngine> autoFitEngine;
        readonly Lazy<IActionQueue> actionQueue;
        readonly Lazy<ISessionStorage> sessionStorage;
        readonly RemMeasurementConfiguration config;
        readonly string fittingSessionId;

        public ILogging Logging { get; private set; }

        public LogMeasurementResultStep(Lazy<IAutoFitGainLogger> gainLogger,
            Lazy<IAutoFitEngine> autoFitEngine,
            Lazy<ISessionStorage> sessionStorage,
            Lazy<IActionQueue> actionQueue,
            string fittingSessionId,
            RemMeasurementConfiguration config,
            ILogging logging)
        {
            this.Logging = logging;
            this.gainLogger = gainLogger;
            this.autoFitEngine = autoFitEngine;
            this.sessionStorage = sessionStorage;
            this.actionQueue = actionQueue;
            this.fittingSessionId = fittingSessionId;
            this.config = config;
        }

        public void Perform()
        {
            SessionHelpers.CommitTransaction(sessionStorage, actionQueue, fittingSessionId, tx =>
            {
                Log2ndAidedMeasurementData(tx.Session, config.Side.ToArray());

            });
        }

        void Log2ndAidedMeasurementData(SessionData sessionData, StrictSide[] sides)
        {
            // The sensor check gates all work, including the engine curve lookups.
            if (this.Log().IsSensorEnabled("AutoFitManager"))
            {
                foreach (StrictSide side in sides)
                {
                    gainLogger.Value.LogSimulatedGain(sessionData, side, "after REA correction applied");
                    gainLogger.Value.LogEndMap(sessionData, side, "after REA correction applied");

                    var reugRemSimulated = autoFitEngine.Value.GetUnaidedCurve(sessionData, side);
                    if (reugRemSimulated == null)
                    {
                        this.Log().Debug("MeasurementCore: REUG is NULL");
                        // This returns from the whole method, so logging stops for this side and
                        // for all later sides.
                        return;
                    }
                    // Unaided gain is the output minus the input main signal. The output is copied
                    // first, so the subtraction does not change the curve's own values.
                    var rig65Gain = reugRemSimulated.RemOutput?.Values.Copy();
                    rig65Gain?
                        .Subtract(reugRemSimulated.RemInput?.MainSignal.Values);
                    // A stored RemGain is preferred, and the computed difference is used only when
                    // it is null.
                    var rig65Stat = reugRemSimulated.RemGain == null ? rig65Gain : reugRemSimulated.RemGain.Values;

                    // Requests the aided insertion gain curve at 65 dB only, for this side.
                    var curveDefinition65 =
                        new AutoFitCurveDefinition(side,
                            new[] { 65d },
                            AutoFitAidedCurveType.InsertionGain);

                    var rig = autoFitEngine.Value.GetAidedInsertionGainCurves(sessionData,
                                curveDefinition65).SingleOrDefault();
                    // Aided output minus aided input, minus unaided gain, gives the insertion
                    // gain. If no curve is found, the value stays null and null is what the sensor
                    // receives.
                    var rig65Subject = rig?.RemOutput?.Values.Copy();
                    rig65Subject?.Subtract(rig.RemInput?.MainSignal.Values);
                    rig65Subject?.Subtract(rig65Stat);

                    this.Log().Sensor(rig65Subject,
                     "AutoFitManager",
                     FormattableString.Invariant($"AutoFitManager - CalculateCorrection: Measured IG after REAC correction applied ({65}) activitySide: {side} smoothed for UI: {true} "));
                }
            }
        }
    }
}
