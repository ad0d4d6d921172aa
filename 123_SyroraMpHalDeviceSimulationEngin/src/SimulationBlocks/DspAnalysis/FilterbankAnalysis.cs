/*
 * Computes each filterbank channel's complex output at the given frequencies. It multiplies the
 * filterbank's frequency responses by the DSP input level: channel 0 takes the full level, and
 * every other channel takes the level divided by the square root of two.
 */
using System;
using System.Linq;
using System.Numerics;

namespace Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks.DspAnalysis
{
	internal class FilterbankAnalysis
	{
		private readonly GenericFilterbank filterbank;

		public FilterbankAnalysis(GenericFilterbank filterbank)
		{
			this.filterbank = filterbank;
		}

		internal Complex[][] Simulate(Complex[] dspInputLevel, double[] outputFrequency)
		{
			var halfScaledDspLevel = dspInputLevel.Select(x => x * (1 / Math.Sqrt(2))).ToArray();
			var fbaOut = this.filterbank.Response(outputFrequency);
			// Response returns deep copies, so these in-place products do not change the responses
			// cached inside the filterbank.
			MathLibrary.MultiplyElementsInPlace(fbaOut[0], dspInputLevel);

			for (int i = 1; i < fbaOut.Length; i++)
			{
				MathLibrary.MultiplyElementsInPlace(fbaOut[i], halfScaledDspLevel);
			}

			return fbaOut;
		}
	}
}
