/*
 * Moves a spectrum onto another frequency grid in place, chosen by the BroadbandGrid value. For
 * third-octave scaling, the instrument's configured center and crossover frequencies define bands,
 * and FindMatchingBins picks the source bins of each band. Those bins are combined as amplitudes
 * (averaged, for gain) or as powers (summed, for levels), then read back at the configured default
 * frequencies. For corrected twenty-fourth-octave scaling, ToPSD subtracts a frequency-dependent
 * offset; any other grid leaves the spectrum untouched.
 */
namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine.Extensions
{
    using System;
    using System.Linq;
    using Galmeria.Phoenix;

    internal static class SpectrumExtensionsHelper
    {
        public static void SpreadGainOnOtherGrid(Spectrum spectrum, IResponseEngineConfiguration configuration, BroadbandGrid BroadbandGrid, HipcConfiguration instrumentKey)
        {
            switch (BroadbandGrid)
            {
                case BroadbandGrid.thirdOctaveFilterCenterFrequencyScaling:
                    double[] CenterFreq = null;
                    double[] CrossOverFreq = null;

                    SpectrumExtensionsHelper.GetCenterFreqForThirdOctave(instrumentKey, configuration, out CenterFreq, out CrossOverFreq);

                    // Levels are dB of amplitude, so 10^(x/20) gives linear amplitude; averaging a
                    // 0 dB and a 20 dB bin gives (1+10)/2 = 5.5, which the later 20*log10 turns
                    // back into about 14.8 dB.
                    var spectValues = spectrum.Values.Select(x => Math.Pow(10, x / 20)).ToArray();
                    var spectOnAnotherGrid = new double[CenterFreq.Count()];

                    for (int i = 0; i < CenterFreq.Length; i++)
                    {
                        int targetLower = 0;
                        int targetUpper = 0;
                        SpectrumExtensionsHelper.FindMatchingBins(spectrum.Frequencies, CrossOverFreq, i, out targetLower, out targetUpper);

                        double totalValue = spectValues.Skip(targetLower).Take(targetUpper + 1 - targetLower).Sum();

                        // The divisor is the band's bin count; a band with no source bins gives
                        // 0/0, so its value is NaN.
                        spectOnAnotherGrid[i] = totalValue / (targetUpper + 1 - targetLower);
                    }

                    spectrum.Frequencies = CenterFreq;
                    spectrum.Values = spectOnAnotherGrid.Select(n => 20 * Math.Log10(n)).ToArray();

                    // The band-center result is read back at the default frequencies through
                    // GetValues, so the spectrum leaves on the default grid rather than on the
                    // band centers.
                    PhaseSpectrum alignedSpectrum = new PhaseSpectrum()
                    {
                        Frequencies = configuration.DefaultFrequencies.ToArray(),
                        Values = spectrum.GetValues(configuration.DefaultFrequencies.ToArray()).ToArray()
                    };
                    spectrum.Frequencies = alignedSpectrum.Frequencies;
                    spectrum.Values = alignedSpectrum.Values;
                    break;

                // T24 scaling
                case BroadbandGrid.TwentyFourthCorrectedFilterCenterFrequencyScaling:

                    // Only the values change here; the frequencies stay on their incoming grid.
                    spectrum.Values = SpectrumExtensionsHelper.ToPSD(configuration, spectrum, instrumentKey);
                    break;

                default:
                    break;
            }
        }

        public static void SpreadPowerOnOtherGrid(Spectrum spectrum, IResponseEngineConfiguration configuration, BroadbandGrid BroadbandGrid, HipcConfiguration instrumentKey)
        {
            switch (BroadbandGrid)
            {
                case BroadbandGrid.thirdOctaveFilterCenterFrequencyScaling:

                    double[] CenterFreq = null;
                    double[] CrossOverFreq = null;

                    SpectrumExtensionsHelper.GetCenterFreqForThirdOctave(instrumentKey, configuration, out CenterFreq, out CrossOverFreq);

                    var spectOnAnotherGrid = new double[CenterFreq.Count()];
                    // Here levels are treated as power, 10^(y/10), and summed rather than
                    // averaged: two 60 dB bins give 2,000,000, which is about 63.0 dB.
                    var spectValues = spectrum.Values.Select(y => Math.Pow(10, y / 10)).ToArray();

                    for (int i = 0; i < CenterFreq.Length; i++)
                    {
                        int targetLower = 0;
                        int targetUpper = 0;
                        SpectrumExtensionsHelper.FindMatchingBins(spectrum.Frequencies, CrossOverFreq, i, out targetLower, out targetUpper);
                        spectOnAnotherGrid[i] = spectValues.Skip(targetLower).Take(targetUpper + 1 - targetLower).Sum();
                    }

                    // A band with no source bins sums to 0, and 10*log10(0) is negative infinity.
                    var spectOnAnotherGridInDB = spectOnAnotherGrid.Select(y => 10 * Math.Log10(y)).ToArray();
                    spectrum.Frequencies = CenterFreq;
                    spectrum.Values = spectOnAnotherGridInDB;
                    PhaseSpectrum alignedSpectrum = new PhaseSpectrum()
                    {
                        Frequencies = configuration.DefaultFrequencies.ToArray(),
                        Values = spectrum.GetValues(configuration.DefaultFrequencies.ToArray()).ToArray()
                    };
                    spectrum.Frequencies = alignedSpectrum.Frequencies;
                    spectrum.Values = alignedSpectrum.Values;
                    break;

                // T24 scaling
                case BroadbandGrid.TwentyFourthCorrectedFilterCenterFrequencyScaling:

                    spectrum.Values = SpectrumExtensionsHelper.ToPSD(configuration, spectrum, instrumentKey);
                    break;

                default:

                    break;
            }
        }

        private static void GetCenterFreqForThirdOctave(HipcConfiguration instrumentKey, IResponseEngineConfiguration configuration, out double[] centerFreq, out double[] crossOverFreq)
        {
            // With K configured centers, the first and last are dropped, leaving K-2 band centers.
            centerFreq = new double[configuration.Get3rdOctaveCenterFreq(instrumentKey).Count() - 2];
            Array.Copy(configuration.Get3rdOctaveCenterFreq(instrumentKey), 1, centerFreq, 0, centerFreq.Length);

            // Each crossover is a configured center times the upper-edge factor, and the last is
            // dropped, leaving K-1 edges. Band i runs from edge i to edge i+1, surrounding center
            // i+1 of the configured list; for K = 5 there are 3 bands and 4 edges.
            var tempFreq = configuration.Get3rdOctaveCenterFreq(instrumentKey).Select(y => y * configuration.Get3rdOctaveUpperFreqFactor(instrumentKey)).ToArray();

            crossOverFreq = new double[tempFreq.Count() - 1];
            Array.Copy(tempFreq, 0, crossOverFreq, 0, tempFreq.Count() - 1);
        }

        private static void FindMatchingBins(double[] source, double[] target, int iter, out int targetLower, out int targetUpper)
        {
            // Only bins strictly below the upper edge belong to the band, and the source must be
            // ascending for the range to be contiguous. With source 100, 125, 160, 200 and edges
            // 112 and 180, upper is 3 - 1 = 2 and lower is 1.
            targetUpper = Array.FindIndex(source, x => x >= target[iter + 1]) - 1;
            // FindIndex returns -1 when nothing matches, which the subtraction above turns into
            // -2.
            if (targetUpper == -2)
            {
                // If no source bin reaches the upper edge, the range runs to the last source bin.
                targetUpper = source.Length - 1;
            }

            targetLower = Array.FindIndex(source, x => x >= target[iter]);

            // A band lying wholly above the source bins takes none of them.
            if (targetLower == -1)
            {
                targetLower = source.Length;
            }
        }

        private static double[] ToPSD(IResponseEngineConfiguration configuration, Spectrum spectrum, HipcConfiguration instrumentKey)
        {
            double BW24Factor = configuration.Get24thOctaveCorrectionFactor(instrumentKey);
            // With a factor of 0.01, a 1000 Hz bin has 10*log10(10) = 10 dB subtracted; Zip stops
            // at the shorter of the two sequences.
            var freqDependentOffsetT24toT3 = spectrum.Frequencies.Select(y => 10 * Math.Log10(y * BW24Factor)).ToArray();

            return spectrum.Values.Zip(freqDependentOffsetT24toT3, (level, offset) => level - offset).ToArray();
        }
    }
}
