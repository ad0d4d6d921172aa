using System;
using System.Linq;

namespace Syrora.MpHal.DeviceSimulationEngine
{
    /// <summary>
    /// Gain-path steps shared by the gain, MPO, auxiliary and tinnitus blocks. Gains are in dB,
    /// one value per band.
    /// </summary>
    internal static class GainHelper
    {
        /// <summary>
        /// The intermediate gain between the band gain points: the band gains filtered with the
        /// one-pole smoothing filter C(z) forwards and with its conjugate C^H(z) backwards
        /// (filteredPath = C(z)·C^H(z)·dbL(z)), so the result has no phase shift across the bands.
        /// <paramref name="alpha"/> holds the filter pole per band (0 = no smoothing).
        /// </summary>
        public static double[] ComputeIntermediateGain(double[] alpha, double[] gainDb)
        {
            if (alpha == null || alpha.Length == 0)
            {
                return gainDb.ToArray();
            }

            var result = gainDb.ToArray();
            for (var i = 1; i < result.Length; i++)
            {
                var a = alpha[Math.Min(i, alpha.Length - 1)];
                result[i] = (1 - a) * result[i] + a * result[i - 1];
            }

            for (var i = result.Length - 2; i >= 0; i--)
            {
                var a = alpha[Math.Min(i, alpha.Length - 1)];
                result[i] = (1 - a) * result[i] + a * result[i + 1];
            }

            return result;
        }

        /// <summary>The gain limited to the maximum insertion gain per band.</summary>
        public static double[] IgMax(double[] gainDb, double[] igmax)
        {
            if (igmax == null)
            {
                return gainDb.ToArray();
            }

            return gainDb.Select((gain, i) => Math.Min(gain, igmax[Math.Min(i, igmax.Length - 1)])).ToArray();
        }

        /// <summary>
        /// The compressor gain limited to the microphone path's maximum gain (the full-on gain when
        /// no maximum is given); the directionality gain of a band uses up that much of its headroom.
        /// </summary>
        public static double[] FogHandling(double[] compressorGainDb, double[] directionalityMaxGainDb, FullOnGainSettings fog)
        {
            var maximum = fog?.MicPathMaxGain ?? fog?.FullOnGain;
            if (maximum == null)
            {
                return compressorGainDb.ToArray();
            }

            return compressorGainDb.Select((gain, i) =>
            {
                var limit = maximum[Math.Min(i, maximum.Length - 1)];
                if (directionalityMaxGainDb != null && directionalityMaxGainDb.Length > 0)
                {
                    limit -= directionalityMaxGainDb[Math.Min(i, directionalityMaxGainDb.Length - 1)];
                }
                return Math.Min(gain, limit);
            }).ToArray();
        }
    }
}
