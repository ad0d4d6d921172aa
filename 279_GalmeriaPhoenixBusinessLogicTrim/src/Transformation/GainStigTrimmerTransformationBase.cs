/*
 * Presents the "Map" gain matrix as a matrix trimmer and applies trimmer changes back to it.
 * Reading turns each Map row into a spectrum over the model frequencies and reduces it to the
 * trimmer's bands. Upper and lower limits come from legalizing matrices filled with +200 and -200.
 * Writing runs in a fixed order: ChangeGain edits Map in place and marks each edited cell in a
 * priority matrix, then LegalizeGainAndColumeControl legalizes Map around the adaptation-manager
 * step state and refreshes the volume control limits. All steps read and write the same prod regs
 * held by the arguments object.
 */
using System.Collections.Concurrent;
using System.Globalization;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.AcousticalTransformation;
// using Galmeria.Phoenix.BusinessLogic.Hearings;
// using Galmeria.Phoenix.BusinessLogic.HearingData;
// using Galmeria.Phoenix.BusinessLogic.Hearings.SequenceHelpers;
using Galmeria.Phoenix.BusinessLogic.Legalizer;
using Galmeria.Phoenix.BusinessLogic.ProgramEngine;
// using Galmeria.Phoenix.BusinessLogic.ProgramEngine.Program;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config;
// using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config.Builder;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config.PossibleValuesSelectors;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation;

/// <summary>
/// Class containing the functionality concerning a gain trimmer.
/// This trimmer class contains the logic in terms of getting and setting
/// the trimmer.
/// </summary>
internal abstract class GainStigTrimmerTransformationBase(
    IVolumeControlLimitCalculator volumeControlLimitCalculator,
    IGainLegalizer gainLegalizer,
    IQueryVariabilityModel fvmModel,
    Lazy<ILegalizerEngine> legalizer,
    [Instance(IsOptional = true)] ILogging? logging = null) : MatrixTrimmerTransformationBase(fvmModel, legalizer), ITrimmerTransformation, ILoggable
{
    private readonly IVolumeControlLimitCalculator volumeControlLimitCalculator = volumeControlLimitCalculator;
    private readonly IGainLegalizer gainLegalizer = gainLegalizer;

    /// <summary>
    ///  Property to indicate whether to use feedback limit also for max limit.
    /// Should be overridden if max limit must use feedback limit also (in the fitting).
    /// </summary>
    protected virtual bool UseFeedbackLimitAsMaxLimit { get { return false; } }

    /// <summary>
    /// Gets the logging instance.
    /// </summary>
    /// <value>The logging instance.</value>
    public ILogging Logging { get; private set; } = logging;

    /// <summary>
    /// Gets the name of the class.
    /// </summary>
    /// <value>
    /// The name of the class (e.g. "SimpleStigTrimmerTransformation").
    /// </value>
    public virtual string Name
    {
        // Derived classes override this so that each exported variant reports its own name.
        get { return "GainStigTrimmerTransformationBase"; }
    }

    /// <summary>
    /// Gets the type of the transformation.
    /// </summary>
    /// <value>
    /// The type of the transformation (i.e. "PureToneBased", "ProdRegsBased").
    /// </value>
    public TrimmerTransformationType TransformationType
    {
        // Every gain trimmer built on this base reports a prod-reg based transformation, whatever
        // the variant.
        get { return TrimmerTransformationType.ProdRegsBased; }
    }

    /// <summary>
    /// Gets the value that the trimmer transform to.
    /// </summary>
    /// <param name="arguments">The arguments for the get method.</param>
    /// <returns>The value of the given trimmer.</returns>
    public virtual TrimmerState GetTrimmer(TrimmerGetArguments arguments)
    {
        // The trimmer is rebuilt from the current Map prod reg on each call, so it reflects any
        // change written by Execute.
        TrimmerState trimmerValue = new() { MatrixTrimmerValue = ToMatrixTrimmer(arguments) };
        return trimmerValue;
    }

    /// <summary>
    /// This executes the change given.
    /// </summary>
    /// <param name="arguments">The change arguments.</param>
    /// <returns>True, if the value changed.
    /// False, if the value wasn't changed.
    /// </returns>
    public bool Execute(TrimmerChangeArguments arguments)
    {
        double[][] priority;
        // ChangeGain always assigns priority, even when it returns false, so the out variable is
        // safe to pass on.
        bool result = ChangeGain(arguments, arguments.MatrixTrimmerChangeAction, out priority);

        // Legalization runs only when a cell really changed. Passing true as gainChanged makes it
        // refresh the volume control limits. The returned flag reports only ChangeGain's edit, not
        // whether legalization moved Map further.
        if (result)
        {
            LegalizeGainAndColumeControl(arguments, priority, true);
        }

        return result;
    }

    private MatrixTrimmer ToMatrixTrimmer(TrimmerTransformationArguments arguments)
    {
        var gainProdReg = arguments.GetProdReg<MatrixDoubleProdRegs>("Map");
        MatrixTrimmer trimmer = Transform(arguments.TrimmerDefinition, gainProdReg);
        // The legalized result of an all-200 matrix serves as the upper limit, and that of an all
        // -200 matrix as the lower limit. Either can be null when the legalizer returns no gain
        // limits.
        trimmer.MaxLimit = GetLimitValues(trimmer, arguments, gainProdReg, 200d);
        trimmer.MinLimit = GetLimitValues(trimmer, arguments, gainProdReg, -200d);

        return trimmer;
    }

    private static bool ChangeGain(TrimmerTransformationArguments arguments, MatrixTrimmerAction action, out double[][] priority)
    {
        var gainProdReg = arguments.GetProdReg<MatrixDoubleProdRegs>("Map");
        // Priority has the same shape as Map: one row per level, with the width of the first row.
        // It is allocated before the null check so the out parameter is assigned on every path.
        priority = new double[gainProdReg.Value.Length][];
        for (int i = 0; i < gainProdReg.Value.Length; i++)
        {
            priority[i] = new double[gainProdReg.Value[0].Length];
        }

        // With no action, Map is left untouched and the priority matrix stays all zeros.
        if (action == null)
        {
            return false;
        }

        bool changed = false;

        // Retrieve Trimmer definition and its variability
        IMatrixTrimmerPossibleValues matrixConfig = arguments.TrimmerDefinition.MatrixConfig;

        double[] crossoverFrequencies = matrixConfig.CrossoverFrequencies;
        double minDelta = matrixConfig.MinDelta;
        var levels = GetModelLevels(arguments.TrimmerDefinition).ToList();
        // Maps each display (crossover) band to model bands; GetInfluencedModelBandIndices uses it
        // below to find which Map columns one trimmer band drives.
        int[] displayToModelBandIdx = GetDisplayToModelBandIndexMapping(arguments.TrimmerDefinition);
        for (int i = 0; i < action.Levels.Length; i++)
        {
            // Find level index by gain value
            int levelIndex = levels.IndexOf(action.Levels[i]);

            for (int j = 0; j < crossoverFrequencies.Length; j++)
            {
                double crossoverFrequency = crossoverFrequencies[j];

                double delta = action.GetDelta(crossoverFrequency, action.Levels[i]);

                // double.Epsilon is the smallest positive double, so only a delta of exactly zero
                // is skipped here.
                if (Math.Abs(delta) < double.Epsilon)
                {
                    continue;
                }

                // The limits are read by the action's level position i and crossover position j.
                // Both are rounded together with minDelta before clipping.
                double trimmerMinLimit = Round(matrixConfig.MinLimit[i][j], minDelta);
                double trimmerMaxLimit = Round(matrixConfig.MaxLimit[i][j], minDelta);

                // One crossover band can drive several model bands, and each of them receives the
                // same delta.
                int[] modelBands = GetInfluencedModelBandIndices(j, displayToModelBandIdx);

                foreach (int modelBand in modelBands)
                {
                    double currentGain = gainProdReg.Value[levelIndex][modelBand];
                    // Example: current 10, delta +3, limits [-5, 12] gives 12. The cell changes
                    // and gets priority 1. If the clipped value equals the current gain, for
                    // example when it is already at a limit, nothing is marked.
                    double changedGain = Clip(currentGain + delta, trimmerMinLimit, trimmerMaxLimit);

                    if (!DoubleComparer.Equals(currentGain, changedGain))
                    {
                        gainProdReg.Value[levelIndex][modelBand] = changedGain;
                        changed = true;
                        priority[levelIndex][modelBand] = 1;
                    }
                }
            }
        }

        return changed;
    }
    private bool LegalizeGainAndColumeControl(TrimmerTransformationArguments arguments, double[][] priority, bool gainChanged)
    {
        bool changed = false;
        var gainProdReg = arguments.GetProdReg<MatrixDoubleProdRegs>("Map");
        // The snapshot taken before legalization is compared with the final Map to detect
        // legalization changes.
        var oldGainProdReg = gainProdReg.Copy();

        // These limits use the fixed flag true and are used only later, for the volume control
        // maximum gain.
        GetGainLimitsArguments limitsArguments = GainLegalizationArgumentsFactory.CreateLimitsArguments(arguments, true);
        var gainLimits = gainLegalizer.GetGainLimits(limitsArguments);

        // These limits follow UseFeedbackLimitAsMaxLimit and bound the legalization itself, so the
        // feedback-limited variant gets a lower ceiling here.
        GetGainLimitsArguments limitsHighArguments = GainLegalizationArgumentsFactory.CreateLimitsArguments(arguments, UseFeedbackLimitAsMaxLimit);
        var gainHighLimits = gainLegalizer.GetGainLimits(limitsHighArguments);

        // The priority cells marked by ChangeGain go to the legalizer along with the high limits.
        GetLegalizedGainArguments legalizationArguments = GainLegalizationArgumentsFactory.CreateLegalizationArguments(arguments, gainHighLimits, priority);

        // Step legalization
        var step = arguments.GetProdReg<StringProdRegs>("Mode", "AdaptationManagerGlobal");
        var startStep = arguments.GetProdReg<DoubleProdRegs>("CurrentStep");
        var endStep = arguments.GetProdReg<DoubleProdRegs>("EndStep");

        // Example: CurrentStep 2 and EndStep 5 give deltaSteps 3, the number of adaptation steps
        // still ahead.
        double deltaSteps = endStep.Value - startStep.Value;

        // The adaptation manager counts as active only in the modes "Auto" and "Pause".
        bool isAdaptationManagerActive = step.Value.Equals("Auto") || step.Value.Equals("Pause");

        // Post-fitting advance needs both an active manager and at least one step remaining.
        bool advanceToPostFitting = deltaSteps > 0 && isAdaptationManagerActive;

        // The result is floor(CurrentStepChange × deltaSteps) per cell when the manager is active,
        // and all zeros otherwise.
        double[][] currentAdaptationGain = CalculateGainAdaptationFromProdRegs(arguments);
        double[][] currentGain = gainProdReg.Value.Copy();

        if (isAdaptationManagerActive)
        {
            // The pending adaptation is removed before legalizing, so the legalizer sees the gain
            // without it. Example: Map 20, step change 2, deltaSteps 3 give adaptation 6, leaving
            // 14.
            currentGain.ForEach((i, j) => { currentGain[i][j] -= currentAdaptationGain[i][j]; });
        }

        legalizationArguments.Map = currentGain;
        // This legalized current gain is the base for both branches below.
        double[][] validatedCurrentGain = gainLegalizer.GetLegalizedGain(legalizationArguments);

        if (advanceToPostFitting) // Advancing to Post-fitting step
        {
            // Pre fitting stage
            // Take the pre-fitting as being the App fitting
            double[][] prescribedAdaptationGain = CalculateGainAdaptationFromProdRegs(arguments, false);

            // Calculate gain with max increase of adaptation gain
            double[][] validatedCurrentGainCopy = validatedCurrentGain.Copy();
            // Adds the full prescribed adaptation, floor(PrescribedStepChange × deltaSteps), to
            // the legal current gain and legalizes the sum to get the reachable end gain.
            legalizationArguments.Map = validatedCurrentGainCopy.Add(prescribedAdaptationGain);
            double[][] validatedEndGain = gainLegalizer.GetLegalizedGain(legalizationArguments);

            // Calculate step change
            MatrixDoubleProdRegs currentStepChangeProdReg = arguments.GetProdReg<MatrixDoubleProdRegs>("CurrentStepChange");
            // The per-step change is recomputed from the legal start and end gains, so the
            // adaptation fits within what legalization allows.
            currentStepChangeProdReg.Value.ForEach((i, j) =>
            {
                // X based on current and pre need to match
                // Pre fitting: (To-From)/(DeltaSteps) = PrescribedStepChange
                // Post fitting: (To-From)/(X) = CurrentStepChange
                // --> X = (To-From)/CurrentStepChange = DeltaSteps/PrescribedStepChange
                double stepChange = Math.Floor((validatedEndGain[i][j] - validatedCurrentGain[i][j]) / deltaSteps);
                // Example: end 22, current 14, deltaSteps 3 give floor(8/3) = 2. That value is
                // clipped between 0 and the cell's prescribed adaptation gain, so the step change
                // is never negative.
                currentStepChangeProdReg.Value[i][j] = Clip(stepChange, 0, prescribedAdaptationGain[i][j]);
            });

            // Remove adaptation gain, such that XXX gets right gain to start from (Should be final values in Pre fitting)
            double[][] newCurrentAdaptationGain = CalculateGainAdaptationFromProdRegs(arguments);
            // The new adaptation subtracted below is read from CurrentStepChange, which the loop
            // above has just rewritten, so the order of these two steps matters.
            double[][] newCurrentGain = validatedEndGain.Copy();
            newCurrentGain.ForEach((i, j) => { newCurrentGain[i][j] -= newCurrentAdaptationGain[i][j]; });

            // Post fitting
            // Take the post-fitting as meaning the Tooling fitting

            // Calculate gain change: ToValue-XXXValue
            double[][] deltaCorrection = newCurrentGain.Copy();
            // The correction is the difference between the legal current gain and the end gain
            // minus the new adaptation.
            deltaCorrection.ForEach((i, j) => { deltaCorrection[i][j] = validatedCurrentGain[i][j] - newCurrentGain[i][j]; });

            // Apply gain change to calculated end gain and legalize gain
            legalizationArguments.Map = validatedEndGain.Add(deltaCorrection);
            // Continuing the example: new adaptation floor(2×3) = 6, so end minus adaptation is 16
            // and the correction is -2. End plus correction is 20, which is the current gain 14
            // plus the new adaptation 6, and that value is legalized again.
            double[][] validatedValue = gainLegalizer.GetLegalizedGain(legalizationArguments);
            // Map now holds the gain including the adaptation still to come.
            gainProdReg.Value = validatedValue;
        }
        else
        {
            // With the manager inactive, the current step change is reset to a copy of the
            // prescribed one, so the two matrices do not share rows.
            if (!isAdaptationManagerActive)
            {
                MatrixDoubleProdRegs currentStepChangeProdReg = arguments.GetProdReg<MatrixDoubleProdRegs>("CurrentStepChange");
                MatrixDoubleProdRegs prescribedStepChangeProdReg = arguments.GetProdReg<MatrixDoubleProdRegs>("PrescribedStepChange");

                currentStepChangeProdReg.Value = prescribedStepChangeProdReg.Value.Copy();
            }
            // When the manager is active but no step remains, Map receives the legalized gain with
            // the adaptation removed.
            gainProdReg.Value = validatedCurrentGain;
        }

        if (!AreEqual(gainProdReg.Value, oldGainProdReg.Value))
        {
            changed = true;
        }

        // The volume control limits are recomputed when legalization altered Map or when the
        // caller reports a gain change.
        if (changed || gainChanged)
        {
            // Char vol control
            var reserveGain = arguments.GetProdReg<StringProdRegs>("ReserveGain");
            var gainType = arguments.GetProdReg<StringProdRegs>("Type");
            var maxLimit = arguments.GetProdReg<DoubleProdRegs>("VolumeControlMaxLimitLocal");
            var minLimit = arguments.GetProdReg<DoubleProdRegs>("VolumeControlMinLimitLocal");

            // Without gain limits from the first GetGainLimits call, both volume control limits
            // keep their previous values.
            if (gainLimits != null)
            {
                var volumeControlLimitReserveGainArguments = new VolumeControlLimitReserveGainArguments
                {
                    ReserveGainType = gainType.Value,
                    ReserveGain = reserveGain.Value,
                };
                // Only the first row of Map and of the two vent compensation matrices feeds the
                // volume control maximum.
                VolumeControlLimitsArguments volumeControlArguments = new()
                {
                    HiKey = arguments.TrimmerDefinition.HiKey,
                    SoftGain = gainProdReg.Value[0],
                    MaxGainLimit = gainLimits.MaximumGain,
                    LinearVentCompensation = arguments.GetProdReg<MatrixDoubleProdRegs>("AppliedLinear").Value[0],
                    NonLinearVentCompensation = arguments.GetProdReg<MatrixDoubleProdRegs>("AppliedNonLinear").Value[0],
                };

                // NB! method contract check. Requires side to be null
                double[] hcpLimits = VolumeControlLimitHelper.GetHCPLimits(arguments);

                // Element 0 of the HCP limits bounds the minimum and element 1 bounds the maximum.
                minLimit.Value = volumeControlLimitCalculator.GetVolumeControlMinLimitLocal(volumeControlLimitReserveGainArguments, arguments.TrimmerDefinition.HiKey, hcpLimits[0]);
                maxLimit.Value = volumeControlLimitCalculator.GetVolumeControlMaxLimitLocal(volumeControlArguments, volumeControlLimitReserveGainArguments, arguments.TrimmerDefinition.HiKey, hcpLimits[1]);
            }
        }

        return changed;
    }

    private MatrixTrimmer Transform(TrimmerDefinition trimmerDefinition, MatrixDoubleProdRegs gainProdReg)
    {
        // The prototype supplies the trimmer's levels and frequencies, and its Value is replaced
        // below.
        MatrixTrimmer trimmerPrototype = CreatePrototype(trimmerDefinition);

        double[] internalFrequencies = trimmerDefinition.MatrixConfig.ModelFrequencies;
        var stigCurve = GetStigCurve(trimmerPrototype, gainProdReg.Value, internalFrequencies);
        // Converts the per-model-frequency spectra to the trimmer's reduced band set, one spectrum
        // per level.
        var reducedGain = TransformGainToReducedNumberOfBands(stigCurve, trimmerDefinition);

        // A band-count mismatch is only logged; copying proceeds with the prototype's frequency
        // count.
        if (trimmerPrototype.Frequencies.Length != reducedGain[0].Frequencies.Length)
        {
            string msg = string.Format(CultureInfo.InvariantCulture, "Given number of frequencies ({0}) doesn't match number of bands ({1})", trimmerPrototype.Frequencies.Length, reducedGain[0].Frequencies.Length);
            this.Log().Error(msg);
        }

        int nLevels = trimmerPrototype.Levels.Length;
        int nFrequencies = trimmerPrototype.Frequencies.Length;

        // Value is rebuilt as nLevels × nFrequencies from the reduced spectra, row by row.
        trimmerPrototype.Value = new double[nLevels][];

        for (int i = 0; i < nLevels; i++)
        {
            trimmerPrototype.Value[i] = new double[nFrequencies];

            for (int j = 0; j < nFrequencies; j++)
            {
                trimmerPrototype.Value[i][j] = reducedGain[i].Values[j];
            }
        }

        return trimmerPrototype;
    }

    private static double[][] CalculateGainAdaptationFromProdRegs(TrimmerTransformationArguments arguments, bool useCurrentStepChange = true)
    {
        var currentStepChange = arguments.GetProdReg<MatrixDoubleProdRegs>(useCurrentStepChange ? "CurrentStepChange" : "PrescribedStepChange");
        // The result is zero-filled with the same shape as the chosen step-change matrix, so an
        // inactive manager yields zero adaptation.
        double[][] gainAdaptation = DoubleMatrixExtensions.Create(currentStepChange.Value.Length, currentStepChange.Value[0].Length, 0);

        var step = arguments.GetProdReg<StringProdRegs>("Mode", "AdaptationManagerGlobal");

        if (step.Value.Equals("Auto") || step.Value.Equals("Pause"))
        {
            var startStep = arguments.GetProdReg<DoubleProdRegs>("CurrentStep");
            var endStep = arguments.GetProdReg<DoubleProdRegs>("EndStep");

            double currentStep = startStep.Value;
            double postStep = endStep.Value;
            double deltaSteps = postStep - currentStep;

            // Example: step change 1.5 and deltaSteps 3 give floor(4.5) = 4. Math.Floor rounds
            // toward negative infinity, so -4.5 becomes -5.
            gainAdaptation.ForEach((i, j) => { gainAdaptation[i][j] = Math.Floor(currentStepChange.Value[i][j] * deltaSteps); });
        }

        return gainAdaptation;
    }

    private double[][] GetLimitValues(MatrixTrimmer matrixTrimmer, TrimmerTransformationArguments arguments, MatrixDoubleProdRegs gainProdReg, double limit)
    {
        // Retrieve Trimmer definition and its variability
        double[] internalFrequencies = arguments.TrimmerDefinition.MatrixConfig.ModelFrequencies;

        // calculate the limits
        var trimmerDefinition = arguments.TrimmerDefinition.Copy();

        // Uses the same feedback flag as the legalization high limits, so the displayed limits
        // match what legalization enforces.
        GetGainLimitsArguments limitsArguments = GainLegalizationArgumentsFactory.CreateLimitsArguments(arguments, UseFeedbackLimitAsMaxLimit);
        var gainLimits = gainLegalizer.GetGainLimits(limitsArguments);

        if (gainLimits != null)
        {
            // No priority is passed, since no cell is being edited here.
            GetLegalizedGainArguments legalizationArguments = GainLegalizationArgumentsFactory.CreateLegalizationArguments(arguments, gainLimits, null);
            // Builds a matrix with Map's shape in which every entry is the requested limit.
            legalizationArguments.Map = gainProdReg.GetMatrixDoubleProdRegsWithThisValueForAllEntries(limit).Value;
            double[][] unreducedLimits = gainLegalizer.GetLegalizedGain(legalizationArguments);
            var limitStigCurve = GetStigCurve(matrixTrimmer, unreducedLimits, internalFrequencies);
            var stigCurve = TransformGainToReducedNumberOfBands(limitStigCurve, trimmerDefinition);
            // Each reduced spectrum's values form one row of limits, one row per trimmer level.
            return stigCurve.Select(spectrum => spectrum.Values).ToArray();
        }

        // Returning null leaves the trimmer's limit unset for this direction.
        return null;
    }

    private static Spectrum[] GetStigCurve(MatrixTrimmer matrixTrimmer, double[][] gain, double[] frequencies)
    {
        // Only the first nLevels rows of gain are used, one spectrum per trimmer level.
        int nLevels = matrixTrimmer.Levels.Length;

        // Initialize return value
        Spectrum[] stigCurve = InitializeSpectrumArray(nLevels, frequencies);

        // Populate stigCurve
        for (int i = 0; i < nLevels; i++)
        {
            // Each row array is assigned by reference, so a spectrum shares its storage with the
            // matrix passed in.
            stigCurve[i].Values = gain[i];
        }

        return stigCurve;
    }
}
