using System;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;
using Galmeria.Phoenix.Composition;
using static Galmeria.Phoenix.BusinessLogic.FeedbackLimitProgramData;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    /// <summary>
    /// Implements a variant of the trimmer which assumes that the gain is already reduce
    /// The Delta is calculate from the origional gain vs. modified gain.
    /// Trimmer is assumed to be able to trim the system back to the original gain
    /// </summary>
    [Export(typeof(IModifierStrategy), IsSingleton = true)]
#pragma warning disable CA1001 // Do not declare types that create disposable members
    internal class ModifierStrategyReduceGainCanTrimToOriginalGainImpl : IModifierStrategy, ILoggable
#pragma warning restore CA1001 // Do not declare types that create disposable members
    {
        private readonly FeedbackGainLegalizer feedbackGainlegalizer;
        private readonly IGainLegalizer gainLegalizer;

        public FeedbackLimitProgramData.ModifierStrategies ModifierStrategies => FeedbackLimitProgramData.ModifierStrategies.ReduceGainCanTrimToOriginalGain;

        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public ModifierStrategyReduceGainCanTrimToOriginalGainImpl(FeedbackGainLegalizer feedbackGainlegalizer, IGainLegalizer gainLegalizer, [Instance(IsOptional = true)] ILogging<ModifierStrategyReduceGainCanTrimToOriginalGainImpl> logging = null)
        {
            this.Logging = logging;
            this.feedbackGainlegalizer = feedbackGainlegalizer;
            this.gainLegalizer = gainLegalizer;
        }

        /// <summary>
        /// Calc the possible Delta steps based on the FeedbackLimitProgramData and the original Gain.
        /// </summary>
        public void CalcPossibleDeltaSteps(FeedbackLimitProgramData session, MatrixDoubleProdRegs reducedGain)
        {
            // Dimensions come from the original gain; reducedGain must be at least this large in
            // both directions or indexing throws.
            var rows = session.GainOriginal.Value.Length;
            var cols = session.GainOriginal.Value[0].Length;
           
            var deltaMatrix = new double[rows, cols];
            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < cols; col++)
                {
                    deltaMatrix[row, col] = session.GainOriginal.Value[row][col] - reducedGain.Value[row][col];
                }
            }
            // Max throws on an empty matrix, so GainOriginal needs at least one row and column.
            // Example: largest delta 5.2 dB rounds up to a maximum state of 6. Max is NaN only when
            // every delta is NaN; that gives a maximum state of -1, so the state list defaults to 0.
            var val = deltaMatrix.Cast<double>().Max();
            var maxRounded = Math.Ceiling(val);
            session.ModifierStateMax = double.IsNaN(maxRounded) ? -1 : Convert.ToInt32(maxRounded);
            // Every recalculation resets the current state to 0, the fully reduced end of the
            // range.
            session.ModifierStateMin = 0;
            session.ModifierState = 0;
            this.Log().Info("FeedBackTrim-CalcSteps: session.ModifierStateMax {0}, ModifierStateMin {1}, ModifierState {2}", session.ModifierStateMax, session.ModifierStateMin, session.ModifierState);
        }

        public string[] CreatePossibleStateValues(FeedbackLimitProgramData sessionData)
        {
            // One entry per integer step 0..ModifierStateMax; a max of 6 gives "0".."6".
            string[] possibleStateValues = new string[sessionData.ModifierStateMax + 1];
            for (int i = 0; i < possibleStateValues.Length; i++)
            {
                possibleStateValues[i] = i.ToString(CultureInfo.InvariantCulture);
            }

            // in case of all NaN state list is empty; defaulting at least provide 0
            if (!possibleStateValues.Any())
            {
                possibleStateValues = new[] { "0" };
            }

            return possibleStateValues;
        }

        /// <summary>
        /// Orchestrate the transformation
        /// Calc the FeedbackLimit based on the new ModifierState.
        /// Modify the Feedbacklimit.
        /// Legalize the Feedback Gain.
        /// Legalize volume control because of VolumeControl is dependent on FeedbackLimit. 
        /// </summary>
        public bool DoStateChange(TrimmerChangeArguments arg)
        {
            var programId = ProdRegsUtil.ProgramSlotToProgramId(arg.TrimmerDefinition.ProgramSlot.GetValueOrDefault());
            var feedbackTrimmer = FeedbackHelper.GetGenericDataObject<FeedbackLimitProgramData>(arg.TrimmerDefinition.TemporaryData, arg.TrimmerDefinition.Side.Value, programId);

            int wishedState = int.Parse(arg.TrimmerChangeAction.Value, CultureInfo.InvariantCulture);

            var sideInfo = arg?.TrimmerChangeAction?.Locator?.Side.ToString();
            if (string.IsNullOrEmpty(sideInfo))
            {
                sideInfo = "?";
            }

            this.Log().Debug($"[{sideInfo}] FeedBackTrim: wishedState " + wishedState);
            // Compared before clamping, so an out-of-range request whose clamped value equals the
            // current state still goes through the full recalculation.
            if (feedbackTrimmer.ModifierState == wishedState)
            {
                this.Log().Debug("[{0}] ModifierSate trimming state already set, No Action", sideInfo);
                return false;
            }

            // The map is reset to the original gain only once the state really changes, so the
            // unchanged-state early return leaves the map as it is.
            var modifiedGain = feedbackTrimmer.GainOriginal.Copy();
            // update the matrix here
            arg.GetProdReg<MatrixDoubleProdRegs>("Map").Value = modifiedGain.Value;

            if (wishedState > feedbackTrimmer.ModifierStateMax)
            {
                this.Log().Warn($"[{sideInfo}] Forbidden ModifierSate (max) " + wishedState.ToString(CultureInfo.InvariantCulture));
                wishedState = feedbackTrimmer.ModifierStateMax;
            }
            if (wishedState < feedbackTrimmer.ModifierStateMin)
            {
                this.Log().Warn($"[{sideInfo}] Forbidden ModifierSate (min) " + wishedState.ToString(CultureInfo.InvariantCulture));
                wishedState = feedbackTrimmer.ModifierStateMin;
            }
            
            // The 0 dB loop-gain limit is raised by wishedState dB in every band only temporarily;
            // it is restored from undoValue further down.
            var limit = arg.GetProdReg<VectorDoubleProdRegs>("GainLimitFor0dBLoopgain");
            var undoValue = limit.Copy();
            for (var i = 0; i < limit.Value.Length; i++)
            {
                limit.Value[i] += wishedState;
            }

            arg.TryGetProdReg(out VectorDoubleProdRegs feedbackLimit, "FeedbackLimit");
            var feedbackLimitUndoValue = feedbackLimit?.Copy();
            bool hasChanged = true;
            // At the maximum state no feedback limit is recalculated and no gain is legalized, so
            // the original gain copied into the map stays as it is.
            if (wishedState < feedbackTrimmer.ModifierStateMax)
            {
                if (feedbackLimit != null)
                {
                    var allArguments = GainLegalizationArgumentsFactory.CreateFeedbackLimitArguments(arg);
                    feedbackLimit.Value = gainLegalizer.CalculateFeedbackLimit(allArguments);
                }

                hasChanged = feedbackGainlegalizer.LegalizeGain(arg);
            }

            if (!hasChanged)
            {
                this.Log().Warn($"[{sideInfo}] Feedback trimming with state " + wishedState.ToString(CultureInfo.InvariantCulture) + " does not modify gain");
            }

            feedbackTrimmer.ModifierState = wishedState;

            var feedbackLimitHiData = FeedbackHelper.GetGenericDataObject<FeedbackLimitHIData>(arg.TrimmerDefinition.TemporaryData, arg.TrimmerDefinition.Side.Value);
            if (feedbackLimitHiData.MeasuredLimitModified == null)
            {
                feedbackLimitHiData.MeasuredLimitModified = new Spectrum
                {
                    Frequencies = Array.Empty<double>(),
                    Values = Array.Empty<double>()
                };
            }
            // The raised limit is kept in MeasuredLimitModified before the register values are
            // restored; assigning limit.Value afterwards replaces the array reference, so the
            // saved array keeps the raised values.
            feedbackLimitHiData.MeasuredLimitModified.Values = limit.Value;
            limit.Value = undoValue.Value;
            if (feedbackLimit != null)
            {
                // The feedback limit is put back to its value from before this call, so only the
                // legalized gain and MeasuredLimitModified keep the effect.
                feedbackLimit.Value = feedbackLimitUndoValue?.Value;
            }

            // Runs on every successful state change, including the maximum state, because the
            // volume control depends on the feedback limit.
            feedbackGainlegalizer.LegalizeVolumeControl(arg);
            return true;
        }
    }
}
