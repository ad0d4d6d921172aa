using System;
using System.Linq;
using System.Numerics;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Fourier transform of FIR coefficients for the frequency response of a feedback path estimate.
    /// </summary>
    internal static class FeedbackPathEstimateMathLib
    {
        /// <summary>
        /// Discrete Fourier transform of <paramref name="values"/> zero-padded (or cut) to <paramref name="length"/>
        /// points: the device layer's feedback-path analyzer computes the same transform.
        /// </summary>
        public static Complex[] PaddedFastFourierTransform(double[] values, int length)
        {
            return Syrora.MpHal.FeedbackPathAnalyzerManager.MathLib.PaddedFastFourierTransform(values, length);
        }

        /// <summary>Returns the magnitude of each element in <paramref name="vector"/>.</summary>
        public static double[] Abs(this Complex[] vector)
        {
            return vector.Select(c => c.Magnitude).ToArray();
        }
    }
}
