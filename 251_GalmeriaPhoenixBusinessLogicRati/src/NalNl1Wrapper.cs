/*
 * Static wrappers over NalNl1NativeMethods that size each output buffer, call the native function
 * and turn a non-zero status into a Win32Exception.
 */
using System.ComponentModel;

namespace Galmeria.Phoenix.BusinessLogic.RationaleEngine.Native
{
    public static class NalNl1Wrapper
    {
        /// <summary>
        /// Length of the per-band output buffers passed to the native side.
        /// </summary>
        private const int Bands = 19;

        public static void SetBwc(int channels, double[] crossover)
        {
            CheckResult(NalNl1NativeMethods.setBWC(channels, crossover));
        }

        public static double[] CompressionThreshold(int direction, int mic)
        {
            var ct = new double[Bands];
            // One entry per band, each set to 1.
            var noVentAir = Enumerable.Repeat((byte)1, Bands).ToArray();
            CheckResult(NalNl1NativeMethods.CompressionThreshold(ct, 0, 0, 45, 2, direction, mic,
                noVentAir));
            return ct;
        }

        public static double[] CenterFrequencies(double[] crossoverFrequencies, int channels)
        {
            // Holds channels + 1 slots; checked makes int.MaxValue throw OverflowException instead
            // of wrapping.
            var center = new double[checked(channels + 1)];
            CheckResult(NalNl1NativeMethods.CenterFrequencies(center, crossoverFrequencies, channels));
            return center;
        }

        public static double[] CompressionRatio(int channels, double[] crossover, int[]? cfNal, int[] acNal,
            int[] bcNal, int direction, int mic, int limiting, int[]? acNalOther, int noOfAids)
        {
            var ratios = new double[Bands];
            CheckResult(NalNl1NativeMethods.CompressionRatio(ratios, channels, crossover, cfNal, acNal, bcNal,
                direction, mic, limiting, acNalOther, noOfAids));

            return ratios;
        }

        /// <summary>
        /// Any non-zero native status counts as failure. The parameterless Win32Exception takes its
        /// message from the last Win32 error.
        /// </summary>
        static void CheckResult(int result)
        {
            if (result != 0)
            {
                throw new Win32Exception();
            }
        }
    }
}
