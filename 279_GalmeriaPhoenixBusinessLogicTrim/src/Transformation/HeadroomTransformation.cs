/*
 * Computes a read-only headroom trimmer, which is the distance between a feedback-limit gain curve
 * and the current soft gain map at each frequency. GetTrimmer first obtains the feedback limit
 * from the gain legalizer. It then grades the headroom, reduced to display bands, into feedback
 * risk levels using two constants. Finally it converts both curves to PIG through the acoustical
 * transformation engine and subtracts them. Execute never edits prod regs and always reports no
 * change. The class keeps no state between calls beyond its injected services.
 */
using System;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AcousticalTransformation;
using Galmeria.Phoenix.BusinessLogic.Legalizer;
using Syrora.MpConfig;
using Galmeria.Phoenix;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    internal class HeadroomTransformation : MatrixTrimmerTransformationBase, ITrimmerTransformation, ILoggable
    {
        private readonly Lazy<ILogging<HeadroomTransformation>> logging;
        private readonly IQueryConstantsModel constantsModel;
        private readonly IGainLegalizer gainLegalizer;
        private readonly Lazy<IAcousticalTransformation> transformationEngine;

        /// <summary>
        /// Returns null when no logger was injected, because the constructor parameter is optional.
        /// </summary>
        public ILogging Logging => logging?.Value;

        [ImportingConstructor]
        public HeadroomTransformation(
            IQueryVariabilityModel fvmModel,
            IQueryConstantsModel constantsModel,
            IGainLegalizer gainLegalizer,
            Lazy<IAcousticalTransformation> transformationEngine,
            [Instance(IsOptional = true)] Lazy<ILegalizerEngine> legalizer = null,
            [Instance(IsOptional = true)] Lazy<ILogging<HeadroomTransformation>> logging = null)
            : base(fvmModel, legalizer)
        {
            this.constantsModel = constantsModel;
            this.gainLegalizer = gainLegalizer;
            this.transformationEngine = transformationEngine;
            this.logging = logging;
        }

        public string Name { get; } = nameof(HeadroomTransformation);

        public TrimmerTransformationType TransformationType => TrimmerTransformationType.ProdRegsBased;

        /// <summary>
        /// Replaces the prototype's value with a single row of headroom, and attaches a risk grade
        /// for each display band as the trimmer property.
        /// </summary>
        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            TrimmerState trimmerState = new TrimmerState
            {
                MatrixTrimmerValue = CreatePrototype(arguments.TrimmerDefinition)
            };

            // This runs first because both the risk grading and the headroom use the same feedback
            // limit.
            double[] feedbackLimit = CalculateFeedbackLimit(arguments);
            // Only row 0 of the Map prod reg is used; it serves as the soft gain in StIG.
            double[] gainMapFastStIG = arguments.GetProdReg<MatrixDoubleProdRegs>("Map").Value[0];

            trimmerState.TrimmerProperty = CalculateFeedbackRisk(arguments.TrimmerDefinition, feedbackLimit, gainMapFastStIG);

            trimmerState.MatrixTrimmerValue.Value = new double[1][];
            trimmerState.MatrixTrimmerValue.Value[0] = CalculateHeadroom(arguments, feedbackLimit, gainMapFastStIG);

            return trimmerState;
        }

        /// <summary>
        /// The trimmer is read-only, so the method only logs and returns false, which tells the
        /// caller that nothing changed. The format call has no arguments, so it yields the literal
        /// text.
        /// </summary>
        public bool Execute(TrimmerChangeArguments arguments)
        {
            string message = string.Format(
                CultureInfo.InvariantCulture,
                    "Headroom trimmer is READ ONLY - no changes performed.",
                    Array.Empty<object>());
            this.Log().Info(message);
            return false;
        }

        /// <summary>
        /// Both curves go through the same PIG conversion before the subtraction, so they share the
        /// same offsets and rounding. Zip stops at the shorter array. For example, a feedback limit
        /// of 30.0 and a soft gain of 22.5 in one band give a headroom of 7.5.
        /// </summary>
        private double[] CalculateHeadroom(
            TrimmerTransformationArguments arguments,
            double[] feedbackLimitStIg,
            double[] softGainStIg)
        {
            double[] feedbackLimitPig = CalculatePigTrimmerValue(arguments, feedbackLimitStIg);
            double[] softGainPig = CalculatePigTrimmerValue(arguments, softGainStIg);

            // Calculate headroom as difference between FeedbackLimit and SoftGain curves at every frequency point:
            return feedbackLimitPig.Zip(softGainPig, (a, b) => a - b).ToArray();
        }

        /// <summary>
        /// Headroom is taken here in StIG model bands and reduced to display bands before the
        /// thresholds are applied. It is not the PIG headroom that GetTrimmer returns as the value.
        /// </summary>
        private FeedbackRiskProperty CalculateFeedbackRisk(TrimmerDefinition trimmerDefinition, double[] feedbackLimitStIg, double[] softGainStIg)
        {
            var hiKey = trimmerDefinition.HiKey.ToHearingDeviceConfiguration();
            // Both thresholds are looked up for the device configuration derived from HiKey.
            double noRiskThreshold = constantsModel.GetConstant<double>("CCP.HeadroomNoRiskThreshold", hiKey);
            double moderateRiskThreshold = constantsModel.GetConstant<double>("CCP.HeadroomModerateRiskThreshold", hiKey);

            double[] headroomStIg = feedbackLimitStIg.Zip(softGainStIg, (a, b) => a - b).ToArray();
            double[] matrixTrimmerValuesArray = TransformGainToReducedNumberOfBands(new Spectrum { Frequencies = trimmerDefinition.MatrixConfig.ModelFrequencies, Values = headroomStIg }, trimmerDefinition).Values;
            FeedbackRisk[] risk = new FeedbackRisk[matrixTrimmerValuesArray.Length];

            for (int i = 0; i < matrixTrimmerValuesArray.Length; ++i)
            {
                // The thresholds are tested from highest to lowest, and the test is inclusive.
                // With assumed thresholds of 10 and 5, a headroom of 10 grades None, 7 grades
                // Moderate and 4.9 grades High.
                if (matrixTrimmerValuesArray[i] >= noRiskThreshold)
                {
                    risk[i] = FeedbackRisk.None;
                }
                else if (matrixTrimmerValuesArray[i] >= moderateRiskThreshold)
                {
                    risk[i] = FeedbackRisk.Moderate;
                }
                else
                {
                    risk[i] = FeedbackRisk.High;
                }
            }

            return new FeedbackRiskProperty(risk);
        }

        /// <summary>
        /// Turns a StIG curve into display-band PIG values. In each model band it adds the applied
        /// linear and non-linear offsets (row 0 of each), subtracts RECDD, adds the attenuation and
        /// rounds to a whole value. It then calls StIG2PIG with KP, real ear data, age, gender and
        /// rationale, reduces the result to display bands and rounds it through the base Round with
        /// step 1.
        /// </summary>
        private double[] CalculatePigTrimmerValue(TrimmerTransformationArguments arguments, double[] StIg)
        {
            MatrixDoubleProdRegs prAppliedLinear = arguments.GetProdReg<MatrixDoubleProdRegs>("AppliedLinear");
            MatrixDoubleProdRegs prAppliedNonLinear = arguments.GetProdReg<MatrixDoubleProdRegs>("AppliedNonLinear");
            VectorDoubleProdRegs prKP = arguments.GetProdReg<VectorDoubleProdRegs>("KP");
            double[] recdd = arguments.GetProdReg<VectorDoubleProdRegs>("RECDD").Value;
            double attenuation = AttenuationHelper.GetAttenuation(arguments);
            // The loop runs over StIg.Length, so row 0 of both Applied prod regs and the RECDD
            // vector must be at least that long.
            double[] appliedStIg = new double[StIg.Length];
            for (int i = 0; i < StIg.Length; ++i)
            {
                appliedStIg[i] = StIg[i] + prAppliedLinear.Value[0][i] + prAppliedNonLinear.Value[0][i] - recdd[i] + attenuation;
                // Midpoints round away from zero. For example, StIg 20, linear 2.5, non-linear -1,
                // RECDD 3 and attenuation 0 sum to 18.5, which becomes 19.
                appliedStIg[i] = Math.Round(appliedStIg[i], MidpointRounding.AwayFromZero);
            }

            Spectrum KP = new Spectrum() { Frequencies = arguments.TrimmerDefinition.MatrixConfig.ModelFrequencies, Values = prKP.Value };
            Spectrum transformationGain = new Spectrum() { Frequencies = arguments.TrimmerDefinition.MatrixConfig.ModelFrequencies, Values = appliedStIg };

            int age = arguments.TrimmerDefinition.AgeInMonths;
            GenderId gender = arguments.TrimmerDefinition.Gender;
            var realEarData = arguments.TrimmerDefinition.RealEarData;
            var rationale = arguments.TrimmerDefinition.ProgramSetup.RationaleName;

            double[] result = TransformGainToReducedNumberOfBands(
                    transformationEngine.Value.StIG2PIG(arguments.TrimmerDefinition.HiKey, transformationGain, KP, realEarData, age, gender, rationale),
                    arguments.TrimmerDefinition)
                .Values
                .Select(value => Round(value, 1d))
                .ToArray();

            return result;
        }

        /// <summary>
        /// Legalizes a copy of the Map in which every entry is 200, so the current map values do
        /// not affect the result. Row 0 of the legalized output is returned as the feedback limit
        /// in StIG.
        /// </summary>
        private double[] CalculateFeedbackLimit(TrimmerTransformationArguments arguments)
        {
            // this gain map does not have counterpart in model so we have to get gain limits in order to populate all sets
            MatrixDoubleProdRegs mapMatrix = arguments.GetProdReg<MatrixDoubleProdRegs>("Map");
            // The limits are fetched first because the legalization arguments are built from them.
            GetGainLimitsArguments getLimitsArgs = GainLegalizationArgumentsFactory.CreateLimitsArguments(arguments, true);
            LegalizerGainLimits gainLimits = gainLegalizer.GetGainLimits(getLimitsArgs);
            GetLegalizedGainArguments getLegalizedGainArgs = GainLegalizationArgumentsFactory.CreateLegalizationArguments(arguments, gainLimits);
            getLegalizedGainArgs.Map = mapMatrix.GetMatrixDoubleProdRegsWithThisValueForAllEntries(200).Value; // 200 just for feedback limit calculation
            double[] feedbackLimitStIg = gainLegalizer.GetLegalizedGain(getLegalizedGainArgs)[0];
            return feedbackLimitStIg;
        }
    }
}
