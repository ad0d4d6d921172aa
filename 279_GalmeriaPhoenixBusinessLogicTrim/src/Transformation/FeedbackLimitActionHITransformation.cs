/*
 * Handles trimmer actions that switch the trimmer's side between a measured and a predicted
 * feedback limit. GetTrimmer reports SetMeasurement or ResetMeasurement, depending on whether the
 * temporary FeedbackLimitHIData holds a measured original limit. Execute parses the requested
 * action into a State and runs one handler. Each handler edits the stored limit data and writes
 * the gain-limit and source registers through FeedbackHelper. It then recomputes the feedback
 * limit with the injected gain legalizer. All handlers read the side through Side.Value, so the
 * trimmer definition must have a side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.Legalizer;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;
using Galmeria.Phoenix.Composition;
using static Galmeria.Phoenix.ApplicationService.LoggingService.LoggingExtension;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation;

/// <summary>
/// Exported as one shared instance; besides the injected services it holds no state between calls.
/// </summary>
[Export(typeof(ITrimmerTransformation), IsSingleton = true)]
internal class FeedbackLimitActionHITransformation : MatrixTrimmerTransformationBase, ITrimmerTransformation, ILoggable
{
    private readonly IGainLegalizer gainLegalizer;

    [ImportingConstructor]
    public FeedbackLimitActionHITransformation(
        IGainLegalizer gainLegalizer,
        IQueryVariabilityModel fvmModel,
        Lazy<ILegalizerEngine> legalizer,
        [Instance(IsOptional = true)] ILogging<FeedbackLimitActionHITransformation> logging = null)
        : base(fvmModel, legalizer)
    {
        Logging = logging;
        this.gainLegalizer = gainLegalizer;
    }

    /// <summary>
    /// Set from the optional constructor argument, so it may be null.
    /// </summary>
    public ILogging Logging { get; private set; }

    public string Name => "FeedbackLimitActionHITransformation";

    public TrimmerTransformationType TransformationType => TrimmerTransformationType.ProdRegsBased;

    /// <summary>
    /// Returns SetMeasurement only when FeedbackLimitHIData exists for the side and holds a
    /// non-empty MeasuredLimitOriginal; otherwise ResetMeasurement.
    /// </summary>
    private static State EvaluateCurrentValue(TrimmerTransformationArguments arguments)
    {
        if (!FeedbackHelper.HasGenericDataObject<FeedbackLimitHIData>(
            arguments.TrimmerDefinition.TemporaryData,
            arguments.TrimmerDefinition.Side.Value))
        {
            return State.ResetMeasurement;
        }

        var feedbackData = FeedbackHelper.GetGenericDataObject<FeedbackLimitHIData>(
            arguments.TrimmerDefinition.TemporaryData,
            arguments.TrimmerDefinition.Side.Value);

        if (feedbackData.MeasuredLimitOriginal != null && feedbackData.MeasuredLimitOriginal.Values.Any())
        {
            return State.SetMeasurement;
        }

        return State.ResetMeasurement;
    }

    public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
    {
        var retval = arguments.CreateDefaultStringTrimmer(EvaluateCurrentValue(arguments).ToString());
        // Without temporary data there is no limit data to act on, so the trimmer is read-only.
        retval.TrimmerValue.IsReadOnly = arguments.TrimmerDefinition.TemporaryData == null;
        return retval;
    }

    public bool Execute(TrimmerChangeArguments arguments)
    {
        bool retVal;
        var action = arguments.TrimmerChangeAction;
        // Enum.Parse matches the action string against State names case-sensitively and throws
        // ArgumentException on an unknown name; SetFeedbackLimitSource has no case here and
        // reaches the default branch.
        State state = (State)Enum.Parse(typeof(State), action.Value);
        switch (state)
        {
            case State.ResetMeasurement:
                retVal = ResetMeasurement(arguments);
                break;
            case State.SetMeasurement:
                retVal = SetMeasurement(arguments);
                break;
            case State.ResetMeasurementModified:
                retVal = ResetMeasurementModified(arguments);
                break;
            case State.SetFeedbackLimitToPredicted:
            case State.SetFeedbackLimitToMeasured:
                retVal = SetFeedbackLimitSource(arguments);
                break;
            default:
                throw new ArgumentException("Value is not in possible values collection {1} ", state.ToString());
        }

        return retVal;
    }

    /// <summary>
    /// Writes the predicted limit into the gain-limit register; from Measured it also clears both
    /// measured limits and switches the source to Predicted. It always recomputes the feedback
    /// limit and returns true.
    /// </summary>
    private bool ResetMeasurement(TrimmerTransformationArguments arg)
    {
        var hiData = FeedbackHelper.GetGenericDataObject<FeedbackLimitHIData>(
            arg.TrimmerDefinition.TemporaryData,
            arg.TrimmerDefinition.Side.Value);

        switch (FeedbackHelper.GetFeedbackSource(arg))
        {
            case FeedbackConstants.Source.Predicted:
                {
                    FeedbackHelper.SetGainLimitFor0dBLoopgain(hiData.PredictedLimit, arg);
                    break;
                }

            case FeedbackConstants.Source.Measured:
                {
                    if (hiData.MeasuredLimitOriginal == null || hiData.MeasuredLimitOriginal.Values.Any() == false)
                    {
                        this.Log().Warn("MeasuredLimitOriginal is null while the source of FB is measured???");
                    }

                    // clear measurements
                    hiData.MeasuredLimitOriginal = null;
                    hiData.MeasuredLimitModified = null;

                    // Fall back to a predicted feedback limit
                    FeedbackHelper.SetGainLimitFor0dBLoopgain(hiData.PredictedLimit, arg);
                    FeedbackHelper.ChangeFeedbackSource(FeedbackConstants.Source.Predicted, arg);
                    break;
                }
        }

        // update feedback limit
        FeedbackHelper.SetFeedbackLimit(FeedbackHelper.CalculateFeedbackLimit(gainLegalizer, arg), arg);
        return true;
    }

    /// <summary>
    /// Acts only when the source is Measured and a non-empty modified limit exists: it drops the
    /// modification, writes the measured original back and recomputes the feedback limit; otherwise
    /// it writes nothing and returns false.
    /// </summary>
    private bool ResetMeasurementModified(TrimmerTransformationArguments arg)
    {
        var hiData = FeedbackHelper.GetGenericDataObject<FeedbackLimitHIData>(
            arg.TrimmerDefinition.TemporaryData,
            arg.TrimmerDefinition.Side.Value);

        if (FeedbackHelper.GetFeedbackSource(arg) == FeedbackConstants.Source.Measured
            && hiData.MeasuredLimitModified != null
            && hiData.MeasuredLimitModified.Values.Any())
        {
            hiData.MeasuredLimitModified = null;
            FeedbackHelper.SetGainLimitFor0dBLoopgain(hiData.MeasuredLimitOriginal, arg);
            FeedbackHelper.SetFeedbackLimit(FeedbackHelper.CalculateFeedbackLimit(gainLegalizer, arg), arg);
            return true;
        }

        return false;
    }

    private bool SetFeedbackLimitSource(TrimmerChangeArguments arg)
    {
        var sourceActionMapping = new Dictionary<State, FeedbackConstants.Source>
        {
            {
                State.SetFeedbackLimitToPredicted, FeedbackConstants.Source.Predicted
            },
            {
                State.SetFeedbackLimitToMeasured, FeedbackConstants.Source.Measured
            },
        };

        // sanity check: if someone added a limit source, make sure to add it to the state mapping
        if (Enum.GetNames(typeof(FeedbackConstants.Source)).Length != sourceActionMapping.Count)
        {
            throw new ArgumentException(
                FormattableString.Invariant($"Missing handler for {typeof(FeedbackConstants.Source)}"));
        }

        var change = false;
        // The action is parsed again and mapped to a source; only the two SetFeedbackLimitTo
        // states route here, so the dictionary lookup finds them.
        State desiredState = (State)Enum.Parse(typeof(State), arg.TrimmerChangeAction.Value);
        var hiData = FeedbackHelper.GetGenericDataObject<FeedbackLimitHIData>(
            arg.TrimmerDefinition.TemporaryData,
            arg.TrimmerDefinition.Side.Value);

        var desiredSource = sourceActionMapping[desiredState];
        switch (desiredSource)
        {
            case FeedbackConstants.Source.Predicted:
                {
                    // Switching to Predicted happens only from Measured. A missing stored original
                    // is first filled from the gain-limit register, so a later switch to Measured
                    // can restore it. The switch itself needs a non-empty predicted limit.
                    if (FeedbackHelper.GetFeedbackSource(arg) == FeedbackConstants.Source.Measured)
                    {
                        // keep the current limit as measured limit before switching to the predicted one
                        if (hiData?.MeasuredLimitOriginal == null || !hiData.MeasuredLimitOriginal.Values.Any())
                        {
                            hiData.MeasuredLimitOriginal = FeedbackHelper.ProdRegsToSpectrum(
                                arg.GetProdReg<VectorDoubleProdRegs>("GainLimitFor0dBLoopgain").Copy());
                        }

                        if (hiData.PredictedLimit != null && hiData.PredictedLimit.Values.Any())
                        {
                            FeedbackHelper.SetGainLimitFor0dBLoopgain(hiData.PredictedLimit, arg);
                            FeedbackHelper.ChangeFeedbackSource(desiredSource, arg);
                            change = true;
                        }
                    }

                    break;
                }

            case FeedbackConstants.Source.Measured:
                {
                    // Needs a stored non-empty measured original and is skipped when the source is
                    // already Measured.
                    if (FeedbackHelper.GetFeedbackSource(arg) != FeedbackConstants.Source.Measured
                        && hiData?.MeasuredLimitOriginal != null
                        && hiData.MeasuredLimitOriginal.Values.Any())
                    {
                        FeedbackHelper.SetGainLimitFor0dBLoopgain(hiData.MeasuredLimitOriginal, arg);
                        FeedbackHelper.ChangeFeedbackSource(desiredSource, arg);
                        change = true;
                    }

                    break;
                }

            default:
                {
                    this.Log().Error(
                        FormattableString.Invariant(
                            $"Unknown feedback limit source {FeedbackHelper.GetFeedbackSource(arg)}"));
                    break;
                }
        }

        // The feedback limit is recomputed in every case, so change is also true when only the
        // computed limit differs.
        if (FeedbackHelper.SetFeedbackLimit(FeedbackHelper.CalculateFeedbackLimit(gainLegalizer, arg), arg))
        {
            change = true;
        }

        if (!change)
        {
            this.Log()
                .Warn(
                    FormattableString.Invariant(
                        $"Unable to set feedback limit source {desiredSource.ToString()}, now in {FeedbackHelper.GetFeedbackSource(arg).ToString()}"));
        }

        return change;
    }

    /// <summary>
    /// Marks the source as Measured, writes the measurement into the gain-limit register and
    /// recomputes the feedback limit. It then stores a copy of the measured limit as
    /// MeasuredLimitOriginal, creating FeedbackLimitHIData if needed. The result is true whenever
    /// these steps complete, because SetGainLimitFor0dBLoopgain returns true.
    /// </summary>
    private bool SetMeasurement(TrimmerTransformationArguments arg)
    {
        var change = false;
        // The measurement is looked up under the explicit name FeedbackMeasurementHiData, whose
        // casing differs from the type name, so the lookup by type name would not find it.
        try
        {
            // The measurement is fetched before the source is switched, so a missing measurement
            // leaves the source unchanged.
            var measurementData =
                FeedbackHelper.GetGenericDataObjectFQN<FeedbackMeasurementHIData>(
                    arg.TrimmerDefinition.TemporaryData, "FeedbackMeasurementHiData", arg.TrimmerDefinition.Side.Value);

            change |= FeedbackHelper.ChangeFeedbackSource(FeedbackConstants.Source.Measured, arg);

            change |= FeedbackHelper.SetGainLimitFor0dBLoopgain(measurementData.MeasuredLimit, arg);

            var fbLimit = FeedbackHelper.CalculateFeedbackLimit(gainLegalizer, arg);

            change |= FeedbackHelper.SetFeedbackLimit(fbLimit, arg);

            FeedbackLimitHIData limitData;
            // On the first measurement the limit data may not exist yet, so it is created here.
            if (!FeedbackHelper.HasGenericDataObject<FeedbackLimitHIData>(
                arg.TrimmerDefinition.TemporaryData,
                arg.TrimmerDefinition.Side.Value))
            {
                limitData = FeedbackHelper.GenerateGenericDataObject<FeedbackLimitHIData>(
                    arg.TrimmerDefinition.TemporaryData,
                    arg.TrimmerDefinition.Side.Value);
                if (limitData == null)
                {
                    this.Log().Warn("Unable to set the feedback measurement data");
                }
            }
            else
            {
                limitData = FeedbackHelper.GetGenericDataObject<FeedbackLimitHIData>(
                    arg.TrimmerDefinition.TemporaryData,
                    arg.TrimmerDefinition.Side.Value);
            }

            limitData.MeasuredLimitOriginal = measurementData.MeasuredLimit.Copy();
        }
        catch (ArgumentException ex)
        {
            // Any ArgumentException from the helpers, such as a missing measurement or a length
            // mismatch, ends here with false; register writes made before it are kept.
            this.Log().Error("Missing feedback measurement", ex);
            return false;
        }

        return change;
    }

    /// <summary>
    /// The member names are the action strings Execute parses and the values GetTrimmer returns, so
    /// renaming one changes what callers must send.
    /// </summary>
    private enum State
    {
        SetMeasurement,
        ResetMeasurement,
        ResetMeasurementModified,
        SetFeedbackLimitSource,
        SetFeedbackLimitToPredicted,
        SetFeedbackLimitToMeasured,
    }
}
