/*
 * Adjusts hearing-instrument gain toward the target during a speechmapping measurement and stores
 * the resulting per-side corrections. Perform builds one adjuster input per configured side from
 * the session's target and measured LTASS, then passes them to the gain adjuster inside a session
 * transaction. If the adjuster flags a pinched tube or a high high-frequency adjustment, the step
 * warns the UI and blocks on the measurement context until the user answers. It then either aborts
 * or reruns the adjustment with the same inputs. The speechmapping delta gain is then saved per
 * side, and any trimmer or response curve changes are broadcast through the event broker.
 */
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.AutoFitEngine;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;

internal class AdjustmentSpeechmappingStep : IMeasurementStep
{
    private readonly Lazy<IMeasurementDataAccessor> measurementDataAccessor;
    private readonly Lazy<ITargetSource> targetSource;
    private readonly Lazy<IInstrumentGainAdjuster> gainAdjuster;
    private readonly Lazy<ISessionStorage> sessionStorage;
    private readonly Lazy<IFittingEngineEventBroker> eventBroker;
    private readonly Lazy<IActionQueue> actionQueue;
    private readonly string fittingSessionId;
    private readonly RemMeasurementConfiguration config;
    /// <summary>
    /// Shared with the running measurement: its reset event pauses this step after a warning, and
    /// its cancel flag is checked once the pause ends.
    /// </summary>
    private readonly IMeasurementContext context;

    public AdjustmentSpeechmappingStep(
        Lazy<IMeasurementDataAccessor> measurementDataAccessor,
        Lazy<ITargetSource> targetSource,
        Lazy<IInstrumentGainAdjuster> gainAdjuster,
        Lazy<ISessionStorage> sessionStorage,
        Lazy<IFittingEngineEventBroker> eventBroker,
        Lazy<IActionQueue> actionQueue,
        string fittingSessionId,
        RemMeasurementConfiguration config,
        IMeasurementContext context)
    {
        this.measurementDataAccessor = measurementDataAccessor;
        this.targetSource = targetSource;
        this.gainAdjuster = gainAdjuster;
        this.sessionStorage = sessionStorage;
        this.eventBroker = eventBroker;
        this.actionQueue = actionQueue;
        this.fittingSessionId = fittingSessionId;
        this.config = config;
        this.context = context;
    }

    public void Perform()
    {
        // Only the Adjustment input level is passed, so each configured side yields exactly one
        // adjuster input.
        PerformGainAdjustmentForSpeechmapping(config.Side, new[] { AutoFitInputLevel.Adjustment });
    }

    private void PerformGainAdjustmentForSpeechmapping(IEnumerable<StrictSide> sides, AutoFitInputLevel[] inputLevels)
    {
        // These locals are assigned inside the transaction callbacks and read after them, which is
        // why they are declared outside the lambdas.
        IInstrumentGainAdjusterOutput gainAdjusterOutput = null;
        IInstrumentGainAdjusterInput[] gainAdjusterInputs = null;
        var pinchedTubeDetected = false;
        var highFrequencyHighAdjustmentDetected = false;

        SessionHelpers.TryCommitTransaction(sessionStorage, actionQueue, fittingSessionId, tx =>
        {
            // ToArray runs the lazy input iterator while the transaction's session is open, and it
            // keeps the same inputs for a rerun after a warning.
            gainAdjusterInputs = PrepareAdjusterInputForSpeechmapping(tx.Session, sides, inputLevels).ToArray();
            gainAdjusterOutput = gainAdjuster.Value.SetGainToTarget(tx.Session, gainAdjusterInputs);
            pinchedTubeDetected = gainAdjusterOutput.PinchedTubeDetected.Left ||
                                  gainAdjusterOutput.PinchedTubeDetected.Right;
            highFrequencyHighAdjustmentDetected = gainAdjusterOutput.HighFrequencyHighAdjustmentDetected.Left ||
                                                  gainAdjusterOutput.HighFrequencyHighAdjustmentDetected.Right;

            // Returns false when either side raised a warning, and that result is passed back to
            // TryCommitTransaction.
            return pinchedTubeDetected == false && highFrequencyHighAdjustmentDetected == false;
        });

        if (pinchedTubeDetected || highFrequencyHighAdjustmentDetected)
        {
            if (pinchedTubeDetected)
            {
                // The pinched tube flag is stored in its own committed transaction before the UI
                // is notified.
                SessionHelpers.CommitTransaction(sessionStorage, actionQueue, fittingSessionId, tx => measurementDataAccessor.Value.SetPinchedTubeWarningOccurred(tx.Session, true));
            }

            var warnings = GainAdjustmentWarning.HighFrequencyHighAdjustment;
            if (highFrequencyHighAdjustmentDetected)
            {
                warnings = GainAdjustmentWarning.HighFrequencyHighAdjustment;
            }

            // A pinched tube takes precedence: when both flags are set, only PinchedTube is sent
            // to the UI.
            if (pinchedTubeDetected)
            {
                warnings = GainAdjustmentWarning.PinchedTube;
            }

            // Notify UI about pinched tube or high gain
            eventBroker.Value.AutoFitGainAdjustmentWarningOccurred(fittingSessionId, warnings.ToXmlString());

            // Hold until the user confirms the warning
            context.MeasurementAutoResetEvent.Hold();
            // If the run was canceled during the wait, the exception ends the step before any
            // rerun or saving.
            if (context.ShouldMeasurementBeCanceled)
            {
                throw new MeasurementStepAbortedException();
            }

            // Re-run gain adjustment after the user has confirmed the warning.
            SessionHelpers.CommitTransaction(
                sessionStorage, actionQueue, fittingSessionId, tx =>
                {
                    // This overwrites the first result, so the corrections and trimmer events
                    // below come from the rerun.
                    gainAdjusterOutput =
                        gainAdjuster.Value.SetGainToTarget(tx.Session, gainAdjusterInputs);
                });
        }

        // Save the speechmapping correction for each side
        SessionHelpers.CommitTransaction(
            sessionStorage, actionQueue, fittingSessionId, tx =>
            {
                // Only sides present in the delta gain get a saved correction.
                foreach (var side in gainAdjusterOutput.SpeechmappingDeltaGain.StrictSides())
                {
                    measurementDataAccessor.Value.SaveSpeechmappingCorrection(
                        tx.Session, side, gainAdjusterOutput.SpeechmappingDeltaGain.Value(side));
                }
            });

        // Trimmer and response events are raised only when the adjuster reported a trimmer action.
        if (gainAdjusterOutput.TrimmerActionResult != null)
        {
            RaiseTrimmerEvents(fittingSessionId, gainAdjusterOutput.TrimmerActionResult);
        }
    }

    /// <summary>
    /// This is a deferred iterator that yields one input per side and input level, and it fetches
    /// the target once per side. For example, sides Left and Right with the single Adjustment level
    /// give two inputs.
    /// </summary>
    private IEnumerable<IInstrumentGainAdjusterInput> PrepareAdjusterInputForSpeechmapping(
        SessionData sessionData,
        IEnumerable<StrictSide> sides,
        IEnumerable<AutoFitInputLevel> inputLevels)
    {
        foreach (var side in sides)
        {
            var target = targetSource.Value.GetTargetForGainAdjustment(sessionData, side);

            foreach (var inputLevel in inputLevels)
            {
                var ltassBeforeAdjustment =
                    measurementDataAccessor.Value
                        .GetBeforeAdjustment(sessionData, side, inputLevel, AutoFitProcedure.Speechmapping)
                        ?.Output?.Spectrum;
                // The spectrum measured after adjustment is preferred, and the one measured before
                // is the fallback; the before value is read in either case.
                var ltass =
                    measurementDataAccessor.Value
                        .GetAfterAdjustment(sessionData, side, inputLevel, AutoFitProcedure.Speechmapping)
                        ?.Output?.Spectrum ??
                    ltassBeforeAdjustment;
                // Each input needs an LTASS, so a side with neither measurement stops preparation
                // with an exception.
                if (ltass == null)
                {
                    throw new InvalidOperationException(
                        "Tried to prepare gain adjuster input for speechmapping, but LTASS was null");
                }

                yield return new InstrumentGainAdjusterInput
                {
                    Side = side,
                    Target = target,
                    Ltass = ltass
                };
            }
        }
    }

    /// <summary>
    /// Sends up to two events: TrimmerChanged with each modified trimmer locator as a string when
    /// there are any, and ResponseChanged when the modified curves cover at least one side.
    /// </summary>
    private void RaiseTrimmerEvents(string fittingId, TrimmerActionResult trimmerResult)
    {
        if (trimmerResult.ModifiedTrimmers is { Length: > 0 })
        {
            var locators = trimmerResult.ModifiedTrimmers.Select(locator => locator.ToString());
            eventBroker.Value.TrimmerChanged(fittingId, locators.ToArray());
        }

        if (trimmerResult.ModifiedCurves != null &&
            trimmerResult.ModifiedCurves.StrictSides().Any())
        {
            var trimmerCurves = trimmerResult.ModifiedCurves;
            // Both sides are always filled; a side whose curve scopes are null is sent as null by
            // GetChangedResponseCurves.
            var responseChangedArgs = new Sideable<ChangedResponseCurve[]>
            {
                Left = GetChangedResponseCurves(trimmerCurves.Value(StrictSide.Left)),
                Right = GetChangedResponseCurves(trimmerCurves.Value(StrictSide.Right))
            };
            eventBroker.Value.ResponseChanged(fittingId, responseChangedArgs);
        }
    }

    private ChangedResponseCurve[] GetChangedResponseCurves(ResponseCurveScope[] responseCurveScopes)
    {
        if (responseCurveScopes == null)
        {
            return null;
        }

        // Groups scopes by curve type and lists each type's distinct programs. For example, scopes
        // (A,p1), (A,p2), (A,p1) and (B,p1) give A with {p1,p2} and B with {p1}.
        return responseCurveScopes
            .GroupBy(c => c.CurveType)
            .Select(
                g => new ChangedResponseCurve
                {
                    CurveType = g.Key, Programs = g.Select(r => r.Program).Distinct().ToArray()
                })
            .ToArray();
    }
}
