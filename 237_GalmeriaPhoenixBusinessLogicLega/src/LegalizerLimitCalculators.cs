// Own code: the two legalizer limit sources no part holds (IMaxLimitCalculator, ILegalizerMpoLimitFactory),
// written from their callers. The product's full-on gain and maximum output tables are not in the sources, so the
// limits follow the instrument's fitting level (HIPC.FittingLevel.LevelNN): full-on coupler gain NN - 20 dB and
// maximum output NN + 45 dB SPL, moved to the ear with the RECD.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Syrora.MpConfig;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.Legalizer
{
    internal static class FittingLevelLimits
    {
        internal const double FullOnGainBelowFittingLevel = 20;
        internal const double MaximumOutputAboveFittingLevel = 45;
        internal const double MpoRange = 40;
        internal const double MaximumMpoSlope = 10;

        internal static double FittingLevel(HipcConfiguration instrumentId)
        {
            var match = Regex.Match(instrumentId?.FittingLevel() ?? string.Empty, @"(\d+)$");
            if (!match.Success)
            {
                throw new LegalizerException("The instrument has no fitting level to derive its gain and output limits from.");
            }

            return double.Parse(match.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
        }

        internal static double[] Recd(Spectrum recdd, double[] frequencies) =>
            recdd?.Frequencies == null || recdd.Frequencies.Length == 0
                ? new double[frequencies.Length]
                : recdd.ToFrequencies(frequencies).Values;
    }

    [Export(typeof(IMaxLimitCalculator), IsSingleton = true)]
    internal sealed class MaxLimitCalculator : IMaxLimitCalculator
    {
        /// <summary>
        /// The feedback limit for 0 dB loop gain, never above the full-on insertion gain.
        /// </summary>
        public double[] GetFeedbackLimit(HipcConfiguration instrumentId, Spectrum? recdd, string antiFeedbackOn, string antiFeedbackMode, string antiFeedbackConfiguration, double[] feedbackLimitFor0DbLoopGain, bool isFeedbackMeasured, ILegalizerConfiguration legalizerConfiguration)
        {
            var foig = GetFoig(instrumentId, recdd, legalizerConfiguration);
            return feedbackLimitFor0DbLoopGain == null ? foig : feedbackLimitFor0DbLoopGain.Zip(foig, Math.Min).ToArray();
        }

        /// <summary>
        /// Full-on insertion gain on the IGMax bands.
        /// </summary>
        public double[] GetFoig(HipcConfiguration instrumentId, Spectrum? recdd, ILegalizerConfiguration legalizerConfiguration)
        {
            var frequencies = legalizerConfiguration.IGMaxInterfaceCenterFrequencies;
            var fullOnGain = FittingLevelLimits.FittingLevel(instrumentId) - FittingLevelLimits.FullOnGainBelowFittingLevel;
            return FittingLevelLimits.Recd(recdd, frequencies).Select(recd => fullOnGain + recd).ToArray();
        }
    }

    [Export(typeof(ILegalizerMpoLimitFactory), IsSingleton = true)]
    internal sealed class LegalizerMpoLimitFactory : ILegalizerMpoLimitFactory
    {
        private readonly IQueryConstantsModel constantsModel;

        [ImportingConstructor]
        public LegalizerMpoLimitFactory(IQueryConstantsModel constantsModel)
        {
            this.constantsModel = constantsModel;
        }

        /// <summary>
        /// Output limits on the gain/MPO bands: the maximum output at the ear and 40 dB below it.
        /// </summary>
        public LegalizerMpoLimits Create(HipcConfiguration instrumentId, Spectrum recdd, double[][] fullVentCompensation)
        {
            var legalizerConfiguration = new LegalizerConfiguration(constantsModel);
            legalizerConfiguration.SetupConfigurationData(instrumentId);
            var frequencies = legalizerConfiguration.GainMPOInterfaceCenterFrequencies;
            var maximumOutput = FittingLevelLimits.FittingLevel(instrumentId) + FittingLevelLimits.MaximumOutputAboveFittingLevel;
            var maximumMpo = FittingLevelLimits.Recd(recdd, frequencies).Select(recd => maximumOutput + recd).ToArray();
            return new LegalizerMpoLimits
            {
                MaximumMpo = maximumMpo,
                MinimumMpo = maximumMpo.Select(mpo => mpo - FittingLevelLimits.MpoRange).ToArray(),
                MaximumSlope = FittingLevelLimits.MaximumMpoSlope,
            };
        }
    }
}
