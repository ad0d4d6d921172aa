/*
 * Argument bags passed to the gain legalizer for three purposes: computing gain limits, legalizing
 * a gain map and computing the feedback limit. Nullable members are optional inputs.
 */
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic.Legalizer;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers
{
    internal class GetGainLimitsArguments
    {
        public HipcConfiguration HiKey { get; set; }
        public ProgramSetup? Program { get; set; }
        public string? AntiFeedbackOn { get; set; }
        public string? AntiFeedbackMode { get; set; }
        public string? AntiFeedbackConfiguration { get; set; }
        public bool UseFeedbackLimitAsMaxLimit { get; set; }
        public double[]? FeedbackLimitFor0DbLoopGain { get; set; }
        public bool IsFeedbackLimitMeasured { get; set; }
        public double[]? Recdd { get; set; }
        public double[]? PrescribedFeedbackLimit { get; set; }
        public double[]? CenterFrequencies { get; set; }
        /// <summary>
        /// Knee-point rows used when the separate medium, loud and very-loud prod regs are absent.
        /// </summary>
        public double[][]? KneePointConstant { get; set; }
    }

    internal class GetLegalizedGainArguments
    {
        public HipcConfiguration HiKey { get; set; }
        public LegalizerGainLimits GainLimits { get; set; }
        /// <summary>
        /// The gain map to legalize. Rows are knee-point levels and columns are frequencies.
        /// </summary>
        public double[][] Map { get; set; }
        /// <summary>
        /// LegalizeGain replaces this prod reg and the three optional knee-point regs below with
        /// deep copies carrying the current knee-point rows. The optional ones stay null when no
        /// KpMedium reg exists.
        /// </summary>
        public VectorDoubleProdRegs KpProdReg { get; set; }
        public VectorDoubleProdRegs? KpMedium { get; set; }
        public VectorDoubleProdRegs? KpLoud { get; set; }
        public VectorDoubleProdRegs? KpVeryLoud { get; set; }
        /// <summary>
        /// Has the same shape as Map; GainOffsetTransformationHelper fills every cell with 1.0.
        /// </summary>
        public double[][] Priority { get; set; }
        public MatrixDoubleProdRegs LinearVentCompensation { get; set; }
        public MatrixDoubleProdRegs NonLinearVentCompensation { get; set; }
        public ProgramSetup? Program { get; set; }
        public double[]? CenterFrequencies { get; set; }
        /// <summary>
        /// Only set when KpMedium is null, and then it holds a copy of all four knee-point rows.
        /// </summary>
        public double[][]? KneePointConstant { get; set; }
    }

    internal class GetFeedbackLimitArguments
    {
        public HipcConfiguration HiKey { get; set; }
        public ProgramSetup? Program { get; set; }
        public double[]? Recdd { get; set; }
        public string? AntiFeedbackOn { get; set; }
        public string? AntiFeedbackMode { get; set; }
        public string? AntiFeedbackConfiguration { get; set; }
        public double[]? FeedbackLimitFor0DbLoopGain { get; set; }
        public bool IsFeedbackLimitMeasured { get; set; }
        public double[]? CenterFrequencies { get; set; }
        public double[][]? KneePointConstant { get; set; }
    }
}
