using System;
using System.Linq;

namespace Syrora.MpHal.DeviceSimulationEngine
{
    /// <summary>
    /// Steady-state outputs of the instrument's level estimators for stationary inputs. An
    /// estimator steps up by its attack coefficient while the input magnitude is above the
    /// estimate and down by its release coefficient while it is below, so it settles where
    /// atk · P(|x| &gt; L) = rel · P(|x| &lt; L), i.e. at the quantile with P(|x| &gt; L) = rel / (atk + rel).
    /// </summary>
    internal static class LevelEstimatorHelper
    {
        /// <summary>
        /// Broadband (complex Gaussian) input: the magnitude is Rayleigh distributed with
        /// P(|x| &gt; L) = exp(-L²/rms²). Returns the level per band ([0]) and the probability of
        /// the magnitude being above it ([1]).
        /// </summary>
        public static double[][] ComputeLeReyleigh(double[] atkCoef, double[] relCoef, double[] rms)
        {
            var level = new double[rms.Length];
            var above = new double[rms.Length];
            for (var i = 0; i < rms.Length; i++)
            {
                above[i] = ProbabilityAbove(atkCoef[Math.Min(i, atkCoef.Length - 1)], relCoef[Math.Min(i, relCoef.Length - 1)]);
                level[i] = rms[i] * Math.Sqrt(-Math.Log(above[i]));
            }
            return new[] { level, above };
        }

        /// <summary>
        /// Second (output gain) estimator stage: takes the first stage's level and probability,
        /// and turns the level back to the RMS level it stands for, weighted per band; the result
        /// is not below the stage's minimum value.
        /// </summary>
        public static double[] ComputeLeNormal(double[] weights, double[] minValues, double[] level, double[] probabilityAbove)
        {
            return level.Select((l, i) =>
            {
                var rms = l / Math.Sqrt(-Math.Log(probabilityAbove[i]));
                var weighted = rms * weights[Math.Min(i, weights.Length - 1)];
                return Math.Max(weighted, minValues == null || minValues.Length == 0 ? 0 : minValues[Math.Min(i, minValues.Length - 1)]);
            }).ToArray();
        }

        /// <summary>A sinusoid has a constant magnitude: the estimator settles at it.</summary>
        public static double[] ComputeLeTdSinusoid(double atkCoef, double relCoef, double[] magnitude) => magnitude.ToArray();

        /// <summary>
        /// Real Gaussian input in the time domain: the magnitude is half-normal,
        /// P(|x| &gt; L) = 2(1 - Φ(L/σ)), so L = σ · Φ⁻¹(1 - p/2).
        /// </summary>
        public static double ComputeLeTdHalfnormal(double atkCoef, double relCoef, double rms)
        {
            var p = ProbabilityAbove(atkCoef, relCoef);
            return rms * InverseStandardNormal(1 - p / 2);
        }

        private static double ProbabilityAbove(double atkCoef, double relCoef)
        {
            if (atkCoef <= 0 || relCoef <= 0)
            {
                throw new ArgumentException("Attack and release coefficients must be positive");
            }
            return relCoef / (atkCoef + relCoef);
        }

        /// <summary>Φ⁻¹ by Acklam's rational approximation (relative error below 1.2e-9).</summary>
        private static double InverseStandardNormal(double p)
        {
            double[] a = { -3.969683028665376e+01, 2.209460984245205e+02, -2.759285104469687e+02, 1.383577518672690e+02, -3.066479806614716e+01, 2.506628277459239e+00 };
            double[] b = { -5.447609879822406e+01, 1.615858368580409e+02, -1.556989798598866e+02, 6.680131188771972e+01, -1.328068155288572e+01 };
            double[] c = { -7.784894002430293e-03, -3.223964580411365e-01, -2.400758277161838e+00, -2.549732539343734e+00, 4.374664141464968e+00, 2.938163982698783e+00 };
            double[] d = { 7.784695709041462e-03, 3.224671290700398e-01, 2.445134137142996e+00, 3.754408661907416e+00 };
            const double low = 0.02425;
            if (p < low)
            {
                var q = Math.Sqrt(-2 * Math.Log(p));
                return (((((c[0] * q + c[1]) * q + c[2]) * q + c[3]) * q + c[4]) * q + c[5]) / ((((d[0] * q + d[1]) * q + d[2]) * q + d[3]) * q + 1);
            }
            if (p > 1 - low)
            {
                var q = Math.Sqrt(-2 * Math.Log(1 - p));
                return -(((((c[0] * q + c[1]) * q + c[2]) * q + c[3]) * q + c[4]) * q + c[5]) / ((((d[0] * q + d[1]) * q + d[2]) * q + d[3]) * q + 1);
            }
            var r = p - 0.5;
            var s = r * r;
            return (((((a[0] * s + a[1]) * s + a[2]) * s + a[3]) * s + a[4]) * s + a[5]) * r / (((((b[0] * s + b[1]) * s + b[2]) * s + b[3]) * s + b[4]) * s + 1);
        }
    }
}
