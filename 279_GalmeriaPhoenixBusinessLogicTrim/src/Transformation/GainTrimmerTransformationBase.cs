/*
 * Turns a trimmer's gain matrix registers into displayed gain curves, and writes user gain changes
 * back into those registers with legalization. GetTrimmer reads the attenuation. ToMatrixTrimmer
 * then adds vent compensation to the "Map" register and subtracts RECDD, attenuation aside, and
 * the current adaptation gain, passes the per-level curves and knee-point curves through the
 * acoustical engine's StIG2PIG, and reduces the result to display bands. It derives max and min
 * limits by legalizing a uniform map of 200 or -200. Execute applies the requested deltas through
 * ChangeGain, or passes the raw deltas as priorities, and in both cases ends in
 * LegalizeGainAndVolumeControl. The registers read through the arguments (Map, step changes,
 * steps, mode) are the state these methods share.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.AcousticalTransformation;
using Galmeria.Phoenix.BusinessLogic.Legalizer;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;
using Galmeria.Phoenix.Composition;
using static Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation.ProdRegsUnitExtensions;
using static Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers.VolumeControlLimitHelper;
using static Galmeria.Phoenix.DoubleMatrixExtensions;
using static Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers.AttenuationHelper;
using Syrora.MpConfig;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    /// <summary>
    /// Subclasses tune behaviour through the two virtual flags. The acoustical engine is held
    /// lazily, so it is resolved only on the first StIG2PIG call.
    /// </summary>
    internal class GainTrimmerTransformationBase : MatrixTrimmerTransformationBase, ITrimmerTransformation, ILoggable
    {
        /// <summary>
        /// Serves both as Name and as the logging sensor key, so debug text is built only when a
        /// sensor with this name is enabled.
        /// </summary>
        private const string SensorName = "GainTrimmerTransformation";

        private readonly IQueryHipcModel hipcModel;
        /// <summary>
        /// Used only at the end of legalization, to update the volume-control min/max local limits
        /// from the final map.
        /// </summary>
        private readonly IVolumeControlLimitCalculator volumeControlLimitCalculator;
        /// <summary>
        /// Supplies gain limits and legalized gain matrices. One legalization pass calls it several
        /// times, with both soft-constraint and hard-constraint limit arguments.
        /// </summary>
        private readonly IGainLegalizer gainLegalizer;
        private readonly Lazy<IAcousticalTransformation> transformationEngine;

        /// <summary>
        /// Controls whether the hard-constraint limits take the feedback limit as maximum, both for
        /// legalizing the map and for the displayed max/min limits; the soft-constraint limits
        /// always pass true instead.
        /// </summary>
        protected virtual bool UseFeedbackLimitAsMaxLimit => false;
        /// <summary>
        /// When true, Execute skips ChangeGain entirely and hands the action's Delta matrix to
        /// legalization as the priority matrix, so only the legalizer can alter the map.
        /// </summary>
        protected virtual bool LegalizeUnconditionally => false;


        /// <summary>
        /// May be null; ToMatrixTrimmer checks it before building any debug text.
        /// </summary>
        public ILogging Logging { get; private set; }

        /// <summary>
        /// The legalizer engine is optional and is handed to the base class; the logging default of
        /// null disables all debug output.
        /// </summary>
        public GainTrimmerTransformationBase(
            IQueryVariabilityModel fvmModel,
            IQueryHipcModel hipcModel,
            IVolumeControlLimitCalculator volumeControlLimitCalculator,
            IGainLegalizer gainLegalizer,
            Lazy<IAcousticalTransformation> transformationEngine,
            [Instance(IsOptional = true)] Lazy<ILegalizerEngine> legalizer,
            [Instance(IsOptional = true)] ILogging logging = null)
            : base(fvmModel, legalizer)
        {
            Logging = logging;
            this.hipcModel = hipcModel;
            this.volumeControlLimitCalculator = volumeControlLimitCalculator;
            this.gainLegalizer = gainLegalizer;
            this.transformationEngine = transformationEngine;
        }

        public virtual string Name { get { return SensorName; } }

        public TrimmerTransformationType TransformationType { get { return TrimmerTransformationType.ProdRegsBased; } }

        #region Interface

        /// <summary>
        /// Attenuation is read first because GetStigCurve adds it to every value of the displayed
        /// curve. The returned state carries only the matrix value, which is null when the
        /// definition has no HiKey.
        /// </summary>
        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            double attenuation = GetAttenuation(arguments);
            return new TrimmerState() { MatrixTrimmerValue = ToMatrixTrimmer(arguments, attenuation) };
        }

        /// <summary>
        /// Returns true when either the map or the volume-control limits changed.
        /// </summary>
        public bool Execute(TrimmerChangeArguments arguments)
        {
            double[][] priority;

            bool matrixValueChanged = false;

            if (LegalizeUnconditionally)
            {
                // The caller's raw deltas become legalizer priorities without any scaling by
                // MinDelta and without touching the map.
                priority = arguments.MatrixTrimmerChangeAction.Delta;
            }
            else
            {
                // ChangeGain returns a priority matrix the size of the map, holding 1 at each cell
                // it moved and 0 elsewhere.
                matrixValueChanged = ChangeGain(arguments, out priority);
            }

            // The compound OR always runs legalization, even when ChangeGain moved nothing, so an
            // out-of-limit map is still corrected.
            matrixValueChanged |= LegalizeGainAndVolumeControl(arguments, priority);

            return matrixValueChanged;
        }

        #endregion Interface

        #region ToMatrixTrimmer

        /// <summary>
        /// Returns null when HiKey is missing. Otherwise it yields per-level display gains plus max
        /// and min limits, computed through the same StIG2PIG and band reduction path.
        /// </summary>
        private MatrixTrimmer ToMatrixTrimmer(TrimmerTransformationArguments arguments, double attenuation)
        {
            if (arguments.TrimmerDefinition.HiKey == null)
            {
                this.Log().Error("No HipcConfiguration available in the trimmer definition. Can't perform the StIG to PIG transformation!");
                return null;
            }

            // Read
            MatrixDoubleProdRegs mapProdReg = arguments.GetProdReg<MatrixDoubleProdRegs>("Map");
            VectorDoubleProdRegs kpProdReg = arguments.GetProdReg<VectorDoubleProdRegs>("KP");
            MatrixDoubleProdRegs linearVentCompensationProdReg = arguments.GetProdReg<MatrixDoubleProdRegs>("AppliedLinear");
            MatrixDoubleProdRegs nonlinearVentCompensationProdReg = arguments.GetProdReg<MatrixDoubleProdRegs>("AppliedNonLinear");
            // Adaptation gain is floor(step change × remaining steps), or zeros outside Auto/Pause
            // mode. It is subtracted from the map inside GetStigCurve, so the displayed gain
            // excludes it.
            double[][] gainAdaptation = CalculateGainAdaptationFromProdRegs(arguments);
            StringBuilder stringBuilderDebug = new StringBuilder();

            MatrixTrimmer result = CreatePrototype(arguments.TrimmerDefinition);

            MatrixDoubleProdRegs currentMap = mapProdReg.Copy();

            var numberOfLevels = result.Levels.Length;
            var frequencies = arguments.TrimmerDefinition.MatrixConfig.ModelFrequencies;

            // Placeholder spectra, one per level over the model frequencies. GetKneePointCurve
            // uses only their frequency tables and lengths when it builds the real curves.
            var kneePointCurves = InitializeSpectrumArray(numberOfLevels, frequencies);

            // Logging
            var isEnabledLog = Logging != null && Logging.IsSensorEnabled(SensorName);
            if (isEnabledLog)
            {
                stringBuilderDebug.AppendFormat(CultureInfo.InvariantCulture, "INPUT: {0} {1} : {2}", arguments.TrimmerDefinition.Trimmer.TrimmerName, mapProdReg.Name, Environment.NewLine);
                stringBuilderDebug.AppendFormat(CultureInfo.InvariantCulture, FormatForLogging(mapProdReg.Value, "level[{0}]:"));
                stringBuilderDebug.AppendFormat(CultureInfo.InvariantCulture, "kp0     :{0}", Environment.NewLine);
                if (kpProdReg != null)
                {
                    stringBuilderDebug.AppendFormat(CultureInfo.InvariantCulture, FormatForLogging(kpProdReg.Value));
                }

                if (arguments.TrimmerDefinition.MatrixConfig != null)
                {
                    stringBuilderDebug.AppendFormat(CultureInfo.InvariantCulture, "{0}levels  :", Environment.NewLine);
                    stringBuilderDebug.AppendFormat(CultureInfo.InvariantCulture, FormatForLogging(result.Levels));
                    stringBuilderDebug.AppendLine();
                }

                stringBuilderDebug.AppendFormat(CultureInfo.InvariantCulture, FormatForLogging(linearVentCompensationProdReg?.Value, "lvcmp[{0}]:"));
                stringBuilderDebug.AppendLine();
                stringBuilderDebug.AppendFormat(CultureInfo.InvariantCulture, FormatForLogging(nonlinearVentCompensationProdReg?.Value, "nlvcmp[{0}]:"));
                stringBuilderDebug.AppendLine();

                // The same builder keeps growing after this call, so the final log at the end
                // repeats this input section before the output.
                this.Log().Info(stringBuilderDebug.ToString());

                stringBuilderDebug.AppendFormat(CultureInfo.InvariantCulture, "OUTPUT: {0}", Environment.NewLine);
            }

            // RECDD is subtracted per frequency from every level, so it needs at least as many
            // entries as each map row.
            var recdd = arguments.GetProdReg<VectorDoubleProdRegs>("RECDD").Value;

            Spectrum[] gainCurves;

            //Transform
            using (var performanceSensor = this.Log().CreatePerformanceSensor(SensorName, "StIG2PIG"))
            {
                // Level 0 takes a copy of the KP register values, and each other level gets a flat
                // curve at that level's value.
                kneePointCurves = GetKneePointCurve(result, kneePointCurves, kpProdReg);


                // When KpMedium exists, levels 1 and 2 are replaced with copies of KpMedium and
                // KpLoud, so this path needs at least three levels.
                if (arguments.TryGetProdReg(out VectorDoubleProdRegs kpmProdReg, "KpMedium"))
                {
                    kneePointCurves[1].Values = kpmProdReg.Value.Copy();
                    kneePointCurves[2].Values = arguments.GetProdReg<VectorDoubleProdRegs>("KpLoud").Value.Copy();
                }
                // This is the only place attenuation and adaptation gain enter. The limit curves
                // built later use zero attenuation and no adaptation.
                var stigCurve = GetStigCurve(result, currentMap.Value, linearVentCompensationProdReg, nonlinearVentCompensationProdReg, recdd, frequencies, gainAdaptation, attenuation);

                // The engine maps the per-level curves to gain curves using the definition's
                // HiKey, real-ear data, age, gender and rationale name.
                gainCurves = GetGainCurve(arguments.TrimmerDefinition, stigCurve, kneePointCurves);
            }


            // Log and transform result
            var gainCurveReduced = TransformGainToReducedNumberOfBands(gainCurves, arguments.TrimmerDefinition);

            result.Value = new double[numberOfLevels][];
            // The band count of the level-0 reduced curve decides the frequency table for all
            // levels.
            if (result.Frequencies.Length != gainCurveReduced[0].Frequencies.Length)
            {
                //adjust the frequency table to match the gain curve
                result.Frequencies = gainCurveReduced[0].Frequencies;
            }
            foreach (var levelIndex in Enumerable.Range(0, numberOfLevels))
            {
                if (isEnabledLog)
                {
                    stringBuilderDebug.AppendFormat(CultureInfo.InvariantCulture, "level[{0}]:", levelIndex);
                    // The log shows the unreduced engine curve, while the stored value is the
                    // reduced one.
                    stringBuilderDebug.AppendFormat(CultureInfo.InvariantCulture, FormatForLogging(gainCurves[levelIndex].Values));
                    stringBuilderDebug.AppendLine();
                }

                // Copies the first Frequencies.Length values of the level's reduced curve. For
                // example, with an 8-band table, values 0 to 7 are taken.
                result.Value[levelIndex] = Enumerable.Range(0, result.Frequencies.Length)
                    .Select(frequencyIdx => gainCurveReduced[levelIndex].Values[frequencyIdx])
                    .ToArray();
            }


            // Limits
            GetLegalizedGainArguments getLegalizedGainArguments = GetLegalizationParameters(arguments);
            // The legalizer receives a map filled with 200 everywhere for the maximum and -200 for
            // the minimum. Its clipping of those extremes, run through the same transform with the
            // same knee-point curves, becomes the displayed limit.
            result.MaxLimit = GetLimitValues(result, getLegalizedGainArguments, arguments, recdd, 200, kneePointCurves);
            result.MinLimit = GetLimitValues(result, getLegalizedGainArguments, arguments, recdd, -200, kneePointCurves);

            //Logging
            if (isEnabledLog)
            {
                stringBuilderDebug.AppendLine("Max Limit: ");
                stringBuilderDebug.AppendFormat(CultureInfo.InvariantCulture, FormatForLogging(result.MaxLimit, "level[{0}]:"));
                stringBuilderDebug.AppendLine("Min Limit: ");
                stringBuilderDebug.AppendFormat(CultureInfo.InvariantCulture, FormatForLogging(result.MinLimit, "level[{0}]:"));

                this.Log().Info(stringBuilderDebug.ToString());
            }

            return result;
        }

        /// <summary>
        /// Builds hard-constraint limits, which take the feedback limit as maximum only when
        /// UseFeedbackLimitAsMaxLimit is set. It wraps them in legalization arguments with no
        /// priority matrix, and the caller fills in Map afterwards.
        /// </summary>
        private GetLegalizedGainArguments GetLegalizationParameters(TrimmerArgumentsBase arguments)
        {
            var getGainLimitsArguments = GainLegalizationArgumentsFactory.CreateLimitsArguments(arguments, UseFeedbackLimitAsMaxLimit);
            var gainLimits = gainLegalizer.GetGainLimits(getGainLimitsArguments);

            var getLegalizedGainArguments = GainLegalizationArgumentsFactory.CreateLegalizationArguments(arguments, gainLimits, null);
            return getLegalizedGainArguments;
        }

        /// <summary>
        /// Thin wrapper so the display path and the limit path call StIG2PIG with the same
        /// definition fields.
        /// </summary>
        private Spectrum[] GetGainCurve(TrimmerDefinition trimmerDefinition, Spectrum[] stigCurve, Spectrum[] kpntCurve)
        {
            return transformationEngine.Value.StIG2PIG(trimmerDefinition.HiKey, stigCurve, kpntCurve, trimmerDefinition.RealEarData, trimmerDefinition.AgeInMonths, trimmerDefinition.Gender,
                trimmerDefinition.ProgramSetup.RationaleName);
        }

        /// <summary>
        /// Returns null when no legalization arguments exist. Otherwise it returns one row per
        /// level of reduced spectrum values for the given uniform limit.
        /// </summary>
        private double[][] GetLimitValues(MatrixTrimmer matrixTrimmer, GetLegalizedGainArguments getLegalizedGainArguments, TrimmerTransformationArguments arguments, double[] recdd, double limit, Spectrum[] kpntCurve)
        {
            var frequencies = arguments.TrimmerDefinition.MatrixConfig.ModelFrequencies;
            var linearVentCompensationProdReg = arguments.GetProdReg<MatrixDoubleProdRegs>("AppliedLinear");
            var nonlinearVentCompensationProdReg = arguments.GetProdReg<MatrixDoubleProdRegs>("AppliedNonLinear");
            var currentMap = arguments.GetProdReg<MatrixDoubleProdRegs>("Map");
            var copyTrimmerDefinition = arguments.TrimmerDefinition.Copy();

            if (getLegalizedGainArguments != null)
            {
                // Overwrites Map on the shared arguments object, so the 200 and -200 calls reuse
                // it, each with a fresh uniform map.
                getLegalizedGainArguments.Map = currentMap.GetMatrixDoubleProdRegsWithThisValueForAllEntries(limit).Value;

                var gainLimits = gainLegalizer.GetLegalizedGain(getLegalizedGainArguments);
                // No adaptation gain is passed and attenuation defaults to 0, unlike the displayed
                // curve.
                var stigCurve = GetStigCurve(matrixTrimmer, gainLimits, linearVentCompensationProdReg, nonlinearVentCompensationProdReg, recdd, frequencies, null);
                var transformedSpectrumList =
                    TransformGainToReducedNumberOfBands(
                        transformationEngine.Value.StIG2PIG(copyTrimmerDefinition.HiKey, stigCurve, kpntCurve, copyTrimmerDefinition.RealEarData, copyTrimmerDefinition.AgeInMonths, copyTrimmerDefinition.Gender,
                            copyTrimmerDefinition.ProgramSetup.RationaleName),
                        copyTrimmerDefinition);
                return transformedSpectrumList.Select(spectrum => spectrum.Values).ToArray();
            }

            return null;
        }

        #endregion

        #region Change

        /// <summary>
        /// Returns true when any map cell moved. Action steps are multiplied by MinDelta; for
        /// example, a step of 2 with MinDelta 0.5 shifts the cell by 1.0 before clipping.
        /// </summary>
        private bool ChangeGain(TrimmerChangeArguments arguments, out double[][] priority)
        {
            MatrixDoubleProdRegs mapState = arguments.GetProdReg<MatrixDoubleProdRegs>("Map");

            // Allocated before the null-action check, so the out value is always a zero matrix of
            // the map's shape that legalization can use. Row width is taken from row 0.
            priority = new double[mapState.Value.Length][];
            for (int m = 0; m < mapState.Value.Length; m++)
            {
                priority[m] = new double[mapState.Value[0].Length];
            }

            if (arguments.MatrixTrimmerChangeAction == null)
            {
                return false;
            }

            bool changed = false;
            var possibleValues = arguments.TrimmerDefinition.MatrixConfig;
            var increment = possibleValues.MinDelta;
            var modelLevels = GetModelLevels(arguments.TrimmerDefinition).ToList();
            var mapping = GetDisplayToModelBandIndexMapping(arguments.TrimmerDefinition);

            // The instrument generation for the current side is compared against version 5.0. At
            // or above it, both the action and the limit tables gain one extra level.
            bool needsArgumentsCorrection = arguments.TrimmerDefinition.InstrumentSelectionData.Value(arguments.TrimmerDefinition.Side.Value).IsGenerationOrLater(new Version("5.0"));

            // PrepareAction builds new level and delta arrays, so the caller's action arrays are
            // left as they were.
            var action = PrepareAction(arguments, needsArgumentsCorrection);

            var mapMinLimit = possibleValues.MinLimit;
            var mapMaxLimit = possibleValues.MaxLimit;

            if (needsArgumentsCorrection)
            {
                // Repeats the last limit row so the limit tables grow by the same extra level as
                // the action.
                mapMinLimit = mapMinLimit.Select(x => x).Append(mapMinLimit.Last()).ToArray();
                mapMaxLimit = mapMaxLimit.Select(x => x).Append(mapMaxLimit.Last()).ToArray();
            }

            foreach (int i in Enumerable.Range(0, action.Levels.Length))
            {
                // Finds the action level's row in the map; IndexOf gives -1 for a level that is
                // not among the model levels.
                int modelLevelIndex = modelLevels.IndexOf(action.Levels[i]);

                foreach (int j in Enumerable.Range(0, action.Frequencies.Length))
                {
                    double frequency = action.Frequencies[j];

                    // A zero step for this band and level skips the cell, so it neither changes
                    // nor gains priority.
                    double delta = action.GetDelta(frequency, action.Levels[i]) * increment;
                    if (Math.Abs(delta) < double.Epsilon)
                    {
                        continue;
                    }

                    // Limits are rounded to the MinDelta grid and looked up by action level index
                    // and display band index.
                    double minLimit = Round(mapMinLimit[i][j], increment);
                    double maxLimit = Round(mapMaxLimit[i][j], increment);

                    // Loop over display frequencies.
                    foreach (int index in GetInfluencedModelBandIndices(j, mapping))
                    {
                        // Adjust map, limited.
                        double oldValue = mapState.Value[modelLevelIndex][index];
                        // Example: old 30, delta 4 and limits 0 to 32 give 32. That differs from
                        // 30, so the cell is written and marked priority 1.
                        double newValue = Clip(oldValue + delta, minLimit, maxLimit);

                        if (!DoubleComparer.Equals(oldValue, newValue))
                        {
                            mapState.Value[modelLevelIndex][index] = newValue;
                            changed = true;
                            priority[modelLevelIndex][index] = 1;
                        }
                    }
                }
            }

            return changed;
        }

        /// <summary>
        /// Returns a new action with the same crossover frequencies, frequencies and locator.
        /// Levels and deltas are extended when requested.
        /// </summary>
        private static MatrixTrimmerAction PrepareAction(TrimmerChangeArguments arguments, bool extendArguments)
        {
            double[][] delta = arguments.MatrixTrimmerChangeAction.Delta;
            double[] levels = arguments.MatrixTrimmerChangeAction.Levels;

            /*
                This is done to avoid crash from the table received from the UI application.
                Normally table should follow the same structure as MatrixTrimmerPossibleValues.Classic. Currently
                it gets two levels only.            
            */
            if (extendArguments)
            {
                // Adds a level of 105 and repeats the last delta row for it, so each delta row
                // still lines up with a level.
                levels = levels.Select(x => x).Append(105).ToArray();
                delta = delta.Select(x => x).Append(delta.Last()).ToArray();
            }

            return new MatrixTrimmerAction
            {
                CrossoverFrequencies = arguments.MatrixTrimmerChangeAction.CrossoverFrequencies,
                Delta = delta,
                Frequencies = arguments.MatrixTrimmerChangeAction.Frequencies,
                Levels = levels,
                Locator = arguments.MatrixTrimmerChangeAction.Locator
            };
        }
        #endregion Change

        #region Legalize

        /// <summary>
        /// With a volume-control ramp pending, meaning Auto or Pause mode and EndStep above
        /// CurrentStep, it legalizes base gain plus the prescribed adaptation and recomputes
        /// CurrentStepChange. Otherwise it writes the legalized base gain. Returns true when the
        /// map changed or the volume-control limits were updated.
        /// </summary>
        private bool LegalizeGainAndVolumeControl(TrimmerTransformationArguments arguments, double[][] priority)
        {
            #region Gain

            MatrixDoubleProdRegs map = arguments.GetProdReg<MatrixDoubleProdRegs>("Map");
            // Snapshot for the final change comparison.
            var previousValue = map.Copy();

            // Soft-constraint limits always take the feedback limit as maximum and are used only
            // in the volume-control update at the end.
            var getLegalizationLimitsSoftConstraintArgument = GainLegalizationArgumentsFactory.CreateLimitsArguments(arguments, true);
            var softConstraintGainLimits = gainLegalizer.GetGainLimits(getLegalizationLimitsSoftConstraintArgument);

            var getLegalizationLimitsHardConstraintArgument = GainLegalizationArgumentsFactory.CreateLimitsArguments(arguments, UseFeedbackLimitAsMaxLimit);
            var hardConstraintGainLimits = gainLegalizer.GetGainLimits(getLegalizationLimitsHardConstraintArgument);

            // Hard-constraint limits with the priority from ChangeGain or the raw delta. This
            // arguments object is reused for the final legalization in the ramp branch.
            var getLegalizedGainArguments = GainLegalizationArgumentsFactory.CreateLegalizationArguments(arguments, hardConstraintGainLimits, priority);

            var mode = arguments.GetProdReg<StringProdRegs>("Mode", "AdaptationManagerGlobal");
            var currentStep = arguments.GetProdReg<DoubleProdRegs>("CurrentStep");
            var endStep = arguments.GetProdReg<DoubleProdRegs>("EndStep");
            // Remaining ramp steps; for example, CurrentStep 3 and EndStep 10 give 7.
            var stepDelta = endStep.Value - currentStep.Value;

            bool modeValid = mode.Value.Equals("Auto") || mode.Value.Equals("Pause");
            bool vc = (stepDelta > 0) && modeValid;

            var currentAdaptationGain = CalculateGainAdaptationFromProdRegs(arguments);
            var currentGain = map.Value.Copy();

            if (modeValid)
            {
                // Removes the current adaptation so the legalizer checks base gain alone. For
                // example, map 30 with step change 0.9 and 7 steps left gives adaptation
                // floor(6.3) = 6 and a base of 24.
                currentGain.ForEach((i, j) => currentGain[i][j] = currentGain[i][j] - currentAdaptationGain[i][j]);
            }

            getLegalizedGainArguments.Map = currentGain;

            var validatedCurrentGain = gainLegalizer.GetLegalizedGain(getLegalizedGainArguments);

            #endregion Gain limitation

            if (vc)
            {
                #region Legalize intermediate gain during transient
                // Legalizing to start of feedback (current gain + adaptation step change)
                // For each of the PROD_REG matrices adaptationGainStep and adaptationGainEnd get the prescribed adaptation gain settings based ramp state at the current VC start and end step (STEP and ENDSTEP).
                double[][] prescribedAdaptationGain = CalculateGainAdaptationFromProdRegs(arguments, false);

                // Setting the current gain to the validated current gain.
                double[][] validatedCurrentGainPlusAdaptationGain = validatedCurrentGain.Copy();

                // Specifying new arguments for the gain legalization.
                var getLegalizationLimitsAdaptionToEndSoftConstraintArgument = GainLegalizationArgumentsFactory.CreateLimitsArguments(arguments, true);
                // The adapted target is checked against soft-constraint limits, while the base
                // gain used hard ones.
                var methodProposedAdaptedGainLimits = gainLegalizer.GetGainLimits(getLegalizationLimitsAdaptionToEndSoftConstraintArgument);
                var getLegalizeAdaptedGainArguments = GainLegalizationArgumentsFactory.CreateLegalizationArguments(arguments, methodProposedAdaptedGainLimits, priority);
                // The target is the legalized base gain plus the full prescribed adaptation for
                // the remaining steps.
                getLegalizeAdaptedGainArguments.Map = validatedCurrentGainPlusAdaptationGain.Add(prescribedAdaptationGain);

                // Validate the proposed gain and apply validated prescribed gain adaption as the feedback limit.
                var uncorrectedValidateGain = gainLegalizer.GetLegalizedGain(getLegalizeAdaptedGainArguments);

                // Determining the gain pointwise maximum of the currentGain and validatedCurrentGainPlusAdaptationGainFeedbackLimn.
                uncorrectedValidateGain = MatrixExtensions.ClipBelow(uncorrectedValidateGain, validatedCurrentGain);

                // Setting the StepChange manually.
                var currentStepChangeProdReg = arguments.GetProdReg<MatrixDoubleProdRegs>("CurrentStepChange");
                currentStepChangeProdReg.Value.ForEach((i, j) =>
                {
                    // Example: base 24, legalized target 38 and 7 steps give floor(14/7) = 2. The
                    // result is then clipped between 0 and the prescribed adaptation value of that
                    // cell.
                    double stepChange = Math.Floor((uncorrectedValidateGain[i][j] - validatedCurrentGain[i][j]) / stepDelta);
                    currentStepChangeProdReg.Value[i][j] = Clip(stepChange, 0, prescribedAdaptationGain[i][j]);
                });

                // Correcting proposed gain on delta only.
                // Calculate new adaptation based on new current step change.
                double[][] newCurrentAdaptationGain = CalculateGainAdaptationFromProdRegs(arguments);

                // Apply new adaption without changing validated gain. Use this delta as the one to preserve.
                var newCurrentGain = uncorrectedValidateGain.Copy();
                // The adaptation here is recalculated after the step-change register was
                // rewritten, so it reflects the new per-step values.
                newCurrentGain.ForEach((i, j) => newCurrentGain[i][j] = newCurrentGain[i][j] - newCurrentAdaptationGain[i][j]);
                var deltaCorrection = newCurrentGain.Copy();
                // Adding this correction to the target leaves base gain plus the new adaptation.
                // For example, target 38 with new adaptation 7 gives 31, a correction of -7, and a
                // final map of 31, which is 24 + 7.
                deltaCorrection.ForEach((i, j) => deltaCorrection[i][j] = validatedCurrentGain[i][j] - newCurrentGain[i][j]);

                // Correct proposed gain with delta correction.
                getLegalizedGainArguments.Map = uncorrectedValidateGain.Add(deltaCorrection);
                // The final pass uses the hard-constraint limits and priorities set up at the
                // start.
                var legalizedGain = gainLegalizer.GetLegalizedGain(getLegalizedGainArguments);

                map.Value = legalizedGain;

                #endregion
            }
            else
            {
                #region Legalize gain used only for UI feedback loop
                // Outside Auto/Pause, CurrentStepChange is reset to a copy of
                // PrescribedStepChange, so a later ramp starts from the prescribed values.
                if (!modeValid)
                {
                    // Make sure the CurrentStepChange state variable does not hog the state of the adaptation manager,
                    // restore internal state value of the current step change to the prescribed step change proposed by the manager.
                    var currentStepChangeProdReg = arguments.GetProdReg<MatrixDoubleProdRegs>("CurrentStepChange");
                    var prescribedStepChangeProdReg = arguments.GetProdReg<MatrixDoubleProdRegs>("PrescribedStepChange");
                    currentStepChangeProdReg.Value = prescribedStepChangeProdReg.Value.Copy();
                }

                // Set map to possible clipped value.
                map.Value = validatedCurrentGain;

                #endregion
            }


            #region Volume control

            // Runs after the map is written, so the volume-control limits are derived from the
            // final legalized gain.
            var vcUpdated = UpdateVCMinMaxLocalLimit(volumeControlLimitCalculator, arguments, map, softConstraintGainLimits);

            #endregion

            // Compares against the snapshot taken before legalization.
            return !AreEqual(map.Value, previousValue.Value) || vcUpdated;
        }

        /// <summary>
        /// Each cell is floor(step change × (EndStep − CurrentStep)); for example, 1.5 with 3 steps
        /// left gives 4. Outside Auto/Pause the result is a zero matrix of the same size, so
        /// subtracting it changes nothing.
        /// </summary>
        private static double[][] CalculateGainAdaptationFromProdRegs(TrimmerTransformationArguments arguments, bool useCurrentStepChange = true)
        {
            // The false option reads the prescribed step changes, which the ramp branch uses as
            // the target adaptation.
            var currentStepChange = arguments.GetProdReg<MatrixDoubleProdRegs>(useCurrentStepChange ? "CurrentStepChange" : "PrescribedStepChange");
            var gainAdaptation = Galmeria.Phoenix.DoubleMatrixExtensions.Create(currentStepChange.Value.Length, currentStepChange.Value[0].Length, 0);

            var mode = arguments.GetProdReg<StringProdRegs>("Mode", "AdaptationManagerGlobal");
            if (mode.Value.Equals("Auto") || mode.Value.Equals("Pause"))
            {
                var currentStep = arguments.GetProdReg<DoubleProdRegs>("CurrentStep").Value;
                var endStep = arguments.GetProdReg<DoubleProdRegs>("EndStep").Value;
                var deltaSteps = endStep - currentStep;
                gainAdaptation.ForEach((i, j) => gainAdaptation[i][j] = Math.Floor(currentStepChange.Value[i][j] * deltaSteps));
            }

            return gainAdaptation;
        }
        #endregion Legalize

        #region StIG2PIG
        /// <summary>
        /// Per level and frequency the value is gain + linear + nonlinear vent compensation − RECDD
        /// + attenuation − adaptation. For example, 20 + 2 + 1 − 5 + 0 − 3 = 15. The inputs must
        /// have at least as many columns as each gain row.
        /// </summary>
        private static Spectrum[] GetStigCurve(MatrixTrimmer matrixTrimmer, double[][] gain, MatrixDoubleProdRegs linearVentCompensation, MatrixDoubleProdRegs nonlinearVentCompensation, double[] recdd, double[] frequencies, double[][] gainAdaptation, double attenuation = 0)
        {
            List<Spectrum> stigCurve = new List<Spectrum>();

            foreach (int i in Enumerable.Range(0, matrixTrimmer.Levels.Length))
            {
                double[] values = gain[i].Copy();

                foreach (int j in Enumerable.Range(0, values.Length))
                {
                    values[j] = values[j] + linearVentCompensation.Value[i][j] + nonlinearVentCompensation.Value[i][j] - recdd[j] + attenuation - (gainAdaptation != null ? gainAdaptation[i][j] : 0);
                    // AwayFromZero turns 14.5 into 15 and −14.5 into −15, where the default
                    // banker's rounding would give 14.
                    values[j] = Math.Round(values[j], MidpointRounding.AwayFromZero);
                }
                stigCurve.Add(new Spectrum
                {
                    Frequencies = frequencies,
                    Values = values
                });
            }

            return stigCurve.ToArray();
        }

        /// <summary>
        /// The incoming curves supply only frequency copies and lengths. A level value of 65 over 8
        /// bands, for example, yields eight values of 65.
        /// </summary>
        private static Spectrum[] GetKneePointCurve(MatrixTrimmer result, Spectrum[] kpntCurve, VectorDoubleProdRegs kpProdReg)
        {
            return
                Enumerable.Range(0, result.Levels.Length)
                    .Select(n => new Spectrum()
                    {
                        Frequencies = kpntCurve[n].Frequencies.Copy(),
                        Values = (n == 0) ? kpProdReg.Copy().Value : Enumerable.Range(0, kpntCurve[n].Values.Length).Select(index => result.Levels[n]).ToArray()
                    }).ToArray();
        }
        #endregion

        #region Debug

        /// <summary>
        /// Format a 2D array to a four digit characterwise space aligned String.
        /// </summary>
        /// <param name="value">The double array to represent in the String.</param>
        /// <param name="iterationMessage"></param>
        /// <returns>The formatted <see cref="string"/></returns>
        private static string FormatForLogging(double[][] value, string iterationMessage = null)
        {
            // A null input gives an empty string, so optional registers such as vent compensation
            // can be logged without checks.
            if (value == null)
            {
                return string.Empty;
            }
            StringBuilder builder = new StringBuilder();
            foreach (var i in Enumerable.Range(0, value.Length))
            {
                // Without a message, each row is still preceded by an empty line.
                builder.AppendLine(string.Format(CultureInfo.InvariantCulture, iterationMessage ?? string.Empty, i));
                foreach (var num in value[i])
                {
                    builder.AppendFormat(CultureInfo.InvariantCulture, " {0, 5}", num);
                }
                builder.AppendFormat(CultureInfo.InvariantCulture, "{0}", Environment.NewLine);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Format an array to a four digit characterwise space aligned String.
        /// </summary>
        /// <param name="value">The double array to represent in the String.</param>
        /// <returns>The formatted <see cref="string"/></returns>
        private static string FormatForLogging(double[] value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            // Each value is right-aligned to five characters and then joined with another space,
            // so items are separated by at least two spaces.
            return string.Join(" ", Enumerable.ToArray(value.Select(n => { return string.Format(CultureInfo.InvariantCulture, " {0, 5}", n); })));
        }
        #endregion
    }
}
