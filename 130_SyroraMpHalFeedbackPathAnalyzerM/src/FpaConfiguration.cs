/*
 * Supplies feedback path analyzer settings for a hearing instrument configuration. Timing, level
 * and step-size settings are fixed values that are returned whatever dictionary is passed.
 * Frequency lists, the white noise table, the knee-point levels and the OEG curve are read from
 * the transformation model provider under fixed keys. Only the maximum white-noise level falls
 * back to a default value when the provider cannot supply its key.
 */
namespace Syrora.MpHal.FeedbackPathAnalyzerManager
{
    using System.Collections.Generic;
    using System.Linq;
    using Syrora.MpHal.HardwareAbstractionInterfaces;
    using Syrora.MpHal.HearingInstrumentCore.Extensions.Spectrum;

    /// <summary>
    /// Implement the configuration of FPA. First it ask the given transformation model, if it can't, it return predefined default value.
    /// </summary>
    /// <seealso cref="Syrora.MpHal.FeedbackPathAnalyzerManager.IFpaConfiguration" />
    internal class FpaConfiguration : IFpaConfiguration
    {
        /// <summary>
        /// Keys looked up in the transformation model provider; the values stored under them are
        /// not held in this class.
        /// </summary>
        private const string MaxWhiteNoiseLevelAtEarDrum = "CCP.FPAMaxWhiteNoiseOutputLevelAtEarDrum";
        private const string CenterFrequencies = "ASTHI.GainMPOInterfaceCenterFrequencies";
        private const string CrossoverFrequencies = "ASTHI.GainMPOInterfaceCrossoverFrequencies";
        private const string WhiteNoise = "ASTHI.WhiteNoise";
        private const string StandardOeg = "ASTHI.OEG0Deg";
        private const string AgeInMonth = "ASTHI.AgeInMonths";
        /// <summary>
        /// Fixed settings returned directly by the matching Get methods, which ignore their
        /// dictionary argument.
        /// </summary>
        private const double MinimumGainValue = 10;
        private const double InputLevelValue = 73;
        private const double MeasuringTimeValue = 10;
        private const double StableTime1Value = 5;
        private const double StableTime2Value = 3;
        private const double NoiseLevelThresholdValue = 65;
        private const double DisregardNoiseLevelTimeValue = 2;
        /// <summary>
        /// Not null-checked in the constructor, so a null provider only fails once a method that
        /// queries it is called.
        /// </summary>
        private readonly ITransformationModelProvider configuration;

        // These constants are defined by the audiologist and can vary from hearing instrument to hearing instrument.
        private readonly string[] kneePointLevels;
        /// <summary>
        /// Both step arrays have four entries. Callers receive these same instances, so a caller
        /// that writes into a returned array changes it for every later call.
        /// </summary>
        private readonly double[] stepSizeValue;
        private readonly double[] stepSizeChangeTimeValue;

        // FFT frequency bins.
        private readonly double[] fastFourierTransformFrequencies;

        public FpaConfiguration(ITransformationModelProvider configuration)
        {
            this.configuration = configuration;
            // Candidate knee-point keys, handed to GetFirstExistingConstant in this order.
            this.kneePointLevels = new string[] { "CCP.PR_KPLevels", "FSPlatform.PR_KPLevels" };

            this.stepSizeValue = new double[] { -9, -10, -11, -13 };
            this.stepSizeChangeTimeValue = new double[] { 0, 1, 2, 4 };
            /* Represent FFT frequency bins (1024) equally spaced in the range of 0-10 kHz. */
            this.fastFourierTransformFrequencies = new double[]
            {
                0, 39.06, 78.13, 117.19, 156.25, 195.31, 234.38, 273.44, 312.5, 351.56, 390.63, 429.69, 468.75,
                507.81, 546.88, 585.94, 625, 664.06, 703.13, 742.19, 781.25, 820.31, 859.38, 898.44, 937.5, 976.56,
                1015.63, 1054.69, 1093.75, 1132.81, 1171.88, 1210.94, 1250, 1289.06, 1328.13, 1367.19, 1406.25, 1445.31,
                1484.38, 1523.44, 1562.5, 1601.56, 1640.63, 1679.69, 1718.75, 1757.81, 1796.88, 1835.94, 1875, 1914.06,
                1953.13, 1992.19, 2031.25, 2070.31, 2109.38, 2148.44, 2187.5, 2226.56, 2265.63, 2304.69, 2343.75,
                2382.81,
                2421.88, 2460.94, 2500, 2539.06, 2578.13, 2617.19, 2656.25, 2695.31, 2734.38, 2773.44, 2812.5, 2851.56,
                2890.63, 2929.69, 2968.75, 3007.81, 3046.88, 3085.94, 3125, 3164.06, 3203.13, 3242.19, 3281.25, 3320.31,
                3359.38, 3398.44, 3437.5, 3476.56, 3515.63, 3554.69, 3593.75, 3632.81, 3671.88, 3710.94, 3750, 3789.06,
                3828.13, 3867.19, 3906.25, 3945.31, 3984.38, 4023.44, 4062.5, 4101.56, 4140.63, 4179.69, 4218.75,
                4257.81,
                4296.88, 4335.94, 4375, 4414.06, 4453.13, 4492.19, 4531.25, 4570.31, 4609.38, 4648.44, 4687.5, 4726.56,
                4765.63, 4804.69, 4843.75, 4882.81, 4921.88, 4960.94, 5000, 5039.06, 5078.13, 5117.19, 5156.25, 5195.31,
                5234.38, 5273.44, 5312.5, 5351.56, 5390.63, 5429.69, 5468.75, 5507.81, 5546.88, 5585.94, 5625, 5664.06,
                5703.13, 5742.19, 5781.25, 5820.31, 5859.38, 5898.44, 5937.5, 5976.56, 6015.63, 6054.69, 6093.75,
                6132.81,
                6171.88, 6210.94, 6250, 6289.06, 6328.13, 6367.19, 6406.25, 6445.31, 6484.38, 6523.44, 6562.5, 6601.56,
                6640.63, 6679.69, 6718.75, 6757.81, 6796.88, 6835.94, 6875, 6914.06, 6953.13, 6992.19, 7031.25, 7070.31,
                7109.38, 7148.44, 7187.5, 7226.56, 7265.63, 7304.69, 7343.75, 7382.81, 7421.88, 7460.94, 7500, 7539.06,
                7578.13, 7617.19, 7656.25, 7695.31, 7734.38, 7773.44, 7812.5, 7851.56, 7890.63, 7929.69, 7968.75,
                8007.81,
                8046.88, 8085.94, 8125, 8164.06, 8203.13, 8242.19, 8281.25, 8320.31, 8359.38, 8398.44, 8437.50, 8476.56,
                8515.63, 8554.69, 8593.75, 8632.81, 8671.88, 8710.94, 8750, 8789.06, 8828.13, 8867.19, 8906.25, 8945.31,
                8984.38, 9023.44, 9062.50, 9101.56, 9140.63, 9179.69, 9218.75, 9257.81, 9296.88, 9335.94, 9375,
                9414.06,
                9453.13, 9492.19, 9531.25, 9570.31, 9609.38, 9648.44, 9687.5, 9726.56, 9765.63, 9804.69, 9843.75,
                9882.81,
                9921.88, 9960.94,
            };
        }

        public double GetMinimumGain(IReadOnlyDictionary<string, object> hipcConfiguration) => MinimumGainValue;

        public double GetInputLevel(IReadOnlyDictionary<string, object> hipcConfiguration) => InputLevelValue;

        /// <summary>
        /// The only virtual getter, so a subclass can replace the measuring time while the other
        /// fixed values stay as they are.
        /// </summary>
        public virtual double GetMeasuringTime(IReadOnlyDictionary<string, object> hipcConfiguration) => MeasuringTimeValue;

        public double[] GetStepSizeChangeTime(IReadOnlyDictionary<string, object> hipcConfiguration) => this.stepSizeChangeTimeValue;

        public double[] GetStepSize(IReadOnlyDictionary<string, object> hipcConfiguration) => this.stepSizeValue;

        /// <summary>
        /// The frequencies run from 0 to 9960.94 Hz in steps of 39.0625 Hz, rounded to two
        /// decimals; for example, index 3 is 117.19. The same array instance is returned on each
        /// call.
        /// </summary>
        public double[] GetFftFrequencies(IReadOnlyDictionary<string, object> hipcConfiguration) => this.fastFourierTransformFrequencies;

        public double GetStableTime1(IReadOnlyDictionary<string, object> hipcConfiguration) => StableTime1Value;

        public double GetStableTime2(IReadOnlyDictionary<string, object> hipcConfiguration) => StableTime2Value;

        public double GetNoiseLevelThreshold(IReadOnlyDictionary<string, object> hipcConfiguration) => NoiseLevelThresholdValue;

        public double GetDisregardNoiseLevelTime(IReadOnlyDictionary<string, object> hipcConfiguration) => DisregardNoiseLevelTimeValue;

        public double GetMaxWhiteNoiseOutputLevelAtEarDrum(IReadOnlyDictionary<string, object> hipcConfiguration)
        {
            // Typed as int and widened to double on return, so the default comes back as 100.0.
            var defaultOutput = 100;

            // A value the provider finds under the key wins over the default.
            if (this.configuration.TryGetConstant<double>(MaxWhiteNoiseLevelAtEarDrum, hipcConfiguration, out double output))
            {
                return output;
            }

            return defaultOutput;
        }

        public double[][] KneePointLevels(IReadOnlyDictionary<string, object> hipcConfigurationId)
        {
            // Both configured keys go to the provider at once, so knee points can come from either
            // key set.
            return this.configuration.GetFirstExistingConstant<double[][]>(hipcConfigurationId, this.kneePointLevels);
        }

        public double[] Oeg(IReadOnlyDictionary<string, object> hipcConfigurationId)
        {
            // An extra parameter dictionary that gives the OEG lookup the value 840 under the
            // age-in-months key.
            var a = new Dictionary<string, object> { { AgeInMonth, 840 } };
            // The OEG table and the center frequencies are read separately. GetValues then
            // evaluates the table at those center frequencies, and the result is copied into an
            // array.
            var parts = this.configuration.GetConstant<double[][]>(StandardOeg, hipcConfigurationId, a);
            var centerFrequencies = this.configuration.GetConstant<double[]>(CenterFrequencies, hipcConfigurationId);
            return parts.GetValues(centerFrequencies).ToArray();
        }

        /// <summary>
        /// Center frequencies come from the same key that Oeg uses, so both work against one
        /// frequency list.
        /// </summary>
        public double[] GetGainAndMpoCenterFrequencies(IReadOnlyDictionary<string, object> hipcConfiguration)
        {
            return this.configuration.GetConstant<double[]>(CenterFrequencies, hipcConfiguration);
        }

        public double[] GetCrossoverFrequencies(IReadOnlyDictionary<string, object> hipcConfiguration)
        {
            return this.configuration.GetConstant<double[]>(CrossoverFrequencies, hipcConfiguration);
        }

        /// <summary>
        /// Returned exactly as the provider supplies it, as a jagged array.
        /// </summary>
        public double[][] GetWhiteNoise(IReadOnlyDictionary<string, object> hipcConfiguration)
        {
            return this.configuration.GetConstant<double[][]>(WhiteNoise, hipcConfiguration);
        }
    }
}
