/*
 * Builds MPO and gain limits and maximum-gain curves for a hearing instrument by forwarding to
 * injected calculators and factories. Each method that needs device constants creates a new
 * LegalizerConfiguration and runs SetupConfigurationData on it before passing it on. As a result,
 * constants are looked up afresh on each call rather than shared between calls. MPO limits go to
 * the MPO limit factory without any configuration.
 */
using Syrora.MpConfig;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.BusinessLogic.Legalizer;

namespace Galmeria.Phoenix.BusinessLogic.Legalizer
{
    /// <summary>
    /// Exported as a singleton; the instance holds only the injected collaborators and never
    /// reassigns them.
    /// </summary>
    [Export(typeof(ILegalizerLimitsFactory), IsSingleton = true)]
    public class LegalizerLimitsFactory : ILegalizerLimitsFactory
    {
        private readonly IMaxLimitCalculator maxLimitCalculator;
        private readonly ILegalizerMpoLimitFactory legalizerMpoLimitFactory;
        private readonly ILegalizerGainLimitFactory legalizerGainLimitFactory;
        private readonly IQueryVariabilityModel variabilityModel;
        private readonly IQueryConstantsModel constantsModel;

        [ImportingConstructor]
        internal LegalizerLimitsFactory(
            IMaxLimitCalculator maxLimitCalculator,
            ILegalizerMpoLimitFactory legalizerMpoLimitFactory,
            ILegalizerGainLimitFactory legalizerGainLimitFactory,
            IQueryVariabilityModel variabilityModel,
            IQueryConstantsModel constantsModel)
        {
            this.maxLimitCalculator = maxLimitCalculator;
            this.legalizerMpoLimitFactory = legalizerMpoLimitFactory;
            this.legalizerGainLimitFactory = legalizerGainLimitFactory;
            this.variabilityModel = variabilityModel;
            this.constantsModel = constantsModel;
        }

        /// <summary>
        /// Forwards instrumentId, recdd and fullVentCompensation to the MPO limit factory.
        /// </summary>
        public LegalizerMpoLimits CreateMpoLimits(
            HipcConfiguration instrumentId,
            ProgramSetup program,
            Spectrum recdd,
            double[][] fullVentCompensation)
        {
            return this.legalizerMpoLimitFactory.Create(instrumentId, recdd, fullVentCompensation);
        }

        public LegalizerGainLimits CreateGainLimits(
            HipcConfiguration instrumentId,
            ProgramSetup program,
            string antiFeedbackOn,
            string antiFeedbackMode,
            string antiFeedbackConfiguration,
            bool useFeedbackLimitAsMaxLimit,
            double[] feedbackLimitFor0DbLoopGain,
            bool isFeedbackLimitMeasured,
            Spectrum recdd,
            double[] prescribedFeedbackLimit)
        {
            // SetupConfigurationData must run before the configuration is handed over, because its
            // properties fail until the Lazy fields exist.
            LegalizerConfiguration legalizerConfiguration = new LegalizerConfiguration(this.constantsModel);
            legalizerConfiguration.SetupConfigurationData(instrumentId);
            return this.legalizerGainLimitFactory.Create(
                instrumentId,
                program,
                antiFeedbackOn,
                antiFeedbackMode,
                antiFeedbackConfiguration,
                useFeedbackLimitAsMaxLimit,
                feedbackLimitFor0DbLoopGain,
                isFeedbackLimitMeasured,
                recdd,
                prescribedFeedbackLimit,
                legalizerConfiguration);
        }

        /// <summary>
        /// Microphone programs, as decided by IsMicrophoneProgram with the variability model, get a
        /// feedback-based limit built from the anti-feedback settings and the 0 dB loop gain limit.
        /// Every other program gets the GetFoig curve instead.
        /// </summary>
        public double[] CalculateFeedbackLimit(HipcConfiguration instrumentId, ProgramSetup program, Spectrum recdd, string antiFeedbackOn, string antiFeedbackMode, string antiFeedbackConfiguration, double[] feedbackLimitFor0DbLoopGain, bool isFeedbackMeasured)
        {
            LegalizerConfiguration legalizerConfiguration = new LegalizerConfiguration(this.constantsModel);
            legalizerConfiguration.SetupConfigurationData(instrumentId);
            if (program.IsMicrophoneProgram(instrumentId, variabilityModel))
            {
                return this.maxLimitCalculator.GetFeedbackLimit(instrumentId, recdd, antiFeedbackOn, antiFeedbackMode, antiFeedbackConfiguration, feedbackLimitFor0DbLoopGain, isFeedbackMeasured, legalizerConfiguration);
            }
            return this.maxLimitCalculator.GetFoig(instrumentId, recdd, legalizerConfiguration);
        }

        public Spectrum CalculateFullOnInsertionGain(HipcConfiguration instrumentId, Spectrum recdd)
        {
            LegalizerConfiguration legalizerConfiguration = new LegalizerConfiguration(this.constantsModel);
            legalizerConfiguration.SetupConfigurationData(instrumentId);
            // Values come from GetFoig and Frequencies from IGMaxInterfaceCenterFrequencies of the
            // same configuration. Reading Frequencies triggers the lookup of that constant if
            // GetFoig has not already read it.
            return new Spectrum()
            {
                Values = this.maxLimitCalculator.GetFoig(instrumentId, recdd, legalizerConfiguration),
                Frequencies = legalizerConfiguration.IGMaxInterfaceCenterFrequencies,
            };
        }
    }
}
