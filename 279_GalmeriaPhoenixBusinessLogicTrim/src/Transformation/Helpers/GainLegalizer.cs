/*
 * Turns the argument objects built by GainLegalizationArgumentsFactory into calls on the injected
 * limits factory and legalizer engine. Gain-limit and feedback-limit requests first pair the RECDD
 * values with center frequencies, falling back to a configured frequency set when none are given.
 * Legalization assembles four gain target rows before handing them to the engine. The only state
 * is the three services set in the constructor.
 */
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.BusinessLogic.Legalizer;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers
{
    /// <summary>
    /// Exported as IGainLegalizer with IsSingleton set; every field is readonly and assigned only
    /// in the constructor, so calls share no mutable state.
    /// </summary>
    [Export(new[] { typeof(IGainLegalizer) }, IsSingleton = true)]
    internal class GainLegalizer : IGainLegalizer
    {
        private readonly ILegalizerLimitsFactory limitsFactory;
        private readonly ILegalizerEngine legalizer;
        // Constants model used for the fallback center frequencies and knee-point levels when the
        // arguments carry none.
        private readonly IQueryConstantsModel constants;

        [ImportingConstructor]
        public GainLegalizer(ILegalizerLimitsFactory limitsFactory, ILegalizerEngine legalizer, 
                             IQueryConstantsModel configuration)
        {
            this.limitsFactory = limitsFactory;
            this.legalizer = legalizer;
            constants = configuration;
        }

        // Forwards every field unchanged except RECDD, which is replaced by a Spectrum built from
        // Recdd and CenterFrequencies.
        public LegalizerGainLimits GetGainLimits(GetGainLimitsArguments getGainLimitsArguments)
        {
            return limitsFactory.CreateGainLimits(getGainLimitsArguments.HiKey,
                                                  getGainLimitsArguments.Program,
                                                  getGainLimitsArguments.AntiFeedbackOn,
                                                  getGainLimitsArguments.AntiFeedbackMode,
                                                  getGainLimitsArguments.AntiFeedbackConfiguration,
                                                  getGainLimitsArguments.UseFeedbackLimitAsMaxLimit,
                                                  getGainLimitsArguments.FeedbackLimitFor0DbLoopGain,
                                                  getGainLimitsArguments.IsFeedbackLimitMeasured,
                                                  GetCorrectedRECDD(getGainLimitsArguments.HiKey, getGainLimitsArguments.Recdd, getGainLimitsArguments.CenterFrequencies), 
                                                  getGainLimitsArguments.PrescribedFeedbackLimit);
        }

        // Handles RECDD the same way as GetGainLimits, but the factory takes arguments in a
        // different order, with the corrected RECDD placed third.
        public double[] CalculateFeedbackLimit(GetFeedbackLimitArguments getGainLimitsArguments)
        {
            return limitsFactory.CalculateFeedbackLimit(
                                                        getGainLimitsArguments.HiKey,
                                                        getGainLimitsArguments.Program,
                                                        GetCorrectedRECDD(getGainLimitsArguments.HiKey, getGainLimitsArguments.Recdd, getGainLimitsArguments.CenterFrequencies),
                                                        getGainLimitsArguments.AntiFeedbackOn,
                                                        getGainLimitsArguments.AntiFeedbackMode, 
                                                        getGainLimitsArguments.AntiFeedbackConfiguration,
                                                        getGainLimitsArguments.FeedbackLimitFor0DbLoopGain,
                                                        getGainLimitsArguments.IsFeedbackLimitMeasured);
        }

        // Builds four target rows: row 0 comes from KP, and rows 1 to 3 come either from KpMedium,
        // KpLoud and KpVeryLoud or from rows 1 to 3 of a knee-point matrix. Only KpMedium is
        // null-checked, so when it exists KpLoud and KpVeryLoud are dereferenced as well. The
        // knee-point matrix needs at least four rows, and its row 0 is not used.
        public double[][] GetLegalizedGain(GetLegalizedGainArguments getLegalizedGainArguments)
        {
            var gainTargetVector = new double[4][];
            gainTargetVector[0] = getLegalizedGainArguments.KpProdReg.Value.Copy();

            if (getLegalizedGainArguments.KpMedium is not null)
            {
                gainTargetVector[1] = getLegalizedGainArguments.KpMedium.Value.Copy();
                gainTargetVector[2] = getLegalizedGainArguments.KpLoud.Value.Copy();
                gainTargetVector[3] = getLegalizedGainArguments.KpVeryLoud.Value.Copy();
            }
            else
            {
                // Knee points come from the arguments first; otherwise they come from the first of
                // the two named constants found for this instrument.
                var kneePoints = getLegalizedGainArguments.KneePointConstant
                                 ?? constants.GetFirstExistingConstant<double[][]>(getLegalizedGainArguments.HiKey,
                                                                                   "CCP.PR_KPLevels",
                                                                                   "FSPlatform.PR_KPLevels");

                gainTargetVector[1] = kneePoints[1].Copy();
                gainTargetVector[2] = kneePoints[2].Copy();
                gainTargetVector[3] = kneePoints[3].Copy();
            }

            return legalizer.LegalizeGain(getLegalizedGainArguments.HiKey,
                                          getLegalizedGainArguments.GainLimits,
                                          gainTargetVector,
                                          getLegalizedGainArguments.Map.Copy(),
                                          getLegalizedGainArguments.LinearVentCompensation.Value,
                                          getLegalizedGainArguments.NonLinearVentCompensation.Value,
                                          getLegalizedGainArguments.Priority);
        }

        // Keeps the center frequencies when they hold at least one value; null or empty ones are
        // replaced by the ASTHI.GainMPOInterfaceCenterFrequencies constant for this instrument's
        // device configuration. The RECDD values are used as given, and their length is not
        // compared with the frequencies here.
        private Spectrum GetCorrectedRECDD(HipcConfiguration hiKey, double[] recddValues, double[] fittingCenterFrequencies)
        {
            if (fittingCenterFrequencies == null || !fittingCenterFrequencies.Any())
            {
                fittingCenterFrequencies = constants.GetConstant<double[]>("ASTHI.GainMPOInterfaceCenterFrequencies", hiKey.ToHearingDeviceConfiguration());
            }

            return new Spectrum { Frequencies = fittingCenterFrequencies, Values = recddValues };
        }
    }
}
