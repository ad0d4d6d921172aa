/*
 * Computes volume-control minimum and maximum local limits, in steps, from a reserve-gain setting
 * and per-frequency gain headroom. The reserve-gain string picks a range of 0, 5 or 10 dB, and the
 * type string picks a step size of 1.0 or 2.5 dB. The range and step size give the lowest and
 * highest allowed step. The minimum limit comes from the range alone, while the maximum is derived
 * from the average per-frequency headroom. When the device variant allows adjustable limits, the
 * caller's limits can tighten the results.
 */
using System;
using System.Globalization;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers
{
    [Export(typeof(IVolumeControlLimitCalculator), IsSingleton = true)]
    internal class VolumeControlLimitCalculator : IVolumeControlLimitCalculator
    {
        private readonly IQueryVariabilityModel variabilityModelService;

        [ImportingConstructor]
        public VolumeControlLimitCalculator(IQueryVariabilityModel variabilityModelService)
        {
            this.variabilityModelService = variabilityModelService;
        }

        public double GetVolumeControlMinLimitLocal(VolumeControlLimitReserveGainArguments reserveGainArguments,
            HipcConfiguration hipcConfiguration,
            double MinLimitHCPInSteps)
        {
            var vcRange = GetVcRange(reserveGainArguments.ReserveGain!);
            var stepSize = GetStepSize(reserveGainArguments.ReserveGainType!);
            var minStepForVcRange = GetMinMaxStepForVcRange(vcRange, stepSize).Item1;

            // The caller's minimum can only raise the computed minimum, never lower it.
            if (IsLimitAdjustable(hipcConfiguration))
            {
                minStepForVcRange = Math.Max(minStepForVcRange, MinLimitHCPInSteps);
            }

            return minStepForVcRange;
        }

        /// <summary>
        /// The headroom vector is turned into a step count. For example, with a 10 dB range and 2.5
        /// dB steps the maximum step is 4.
        /// </summary>
        public double GetVolumeControlMaxLimitLocalRaw(VolumeControlLimitsArguments volumeControlLimitsArguments, VolumeControlLimitReserveGainArguments reserveGainArguments)
        {
            var vcRange = GetVcRange(reserveGainArguments.ReserveGain!);
            var reserveGainVector = GetReserveGainVector(volumeControlLimitsArguments.MaxGainLimit,
                volumeControlLimitsArguments.SoftGain,
                volumeControlLimitsArguments.LinearVentCompensation,
                volumeControlLimitsArguments.NonLinearVentCompensation,
                vcRange);
            var stepSize = GetStepSize(reserveGainArguments.ReserveGainType!);
            var maxStepForVcRange = GetMinMaxStepForVcRange(vcRange, stepSize).Item2;

            return CalculateLocalStep(reserveGainVector, maxStepForVcRange, stepSize);
        }

        public double GetVolumeControlMaxLimitLocal(VolumeControlLimitsArguments volumeControlLimitsArguments,
            VolumeControlLimitReserveGainArguments reserveGainArguments,
            HipcConfiguration hipcConfiguration,
            double MaxLimitHCPInSteps)
        {
            double vcMaxLocalLimitInSteps = GetVolumeControlMaxLimitLocalRaw(volumeControlLimitsArguments, reserveGainArguments);

            // The caller's maximum can only lower the computed maximum, never raise it.
            if (IsLimitAdjustable(hipcConfiguration))
            {
                vcMaxLocalLimitInSteps = Math.Min(vcMaxLocalLimitInSteps, MaxLimitHCPInSteps);
            }

            return vcMaxLocalLimitInSteps;
        }

        /// <summary>
        /// Step 3 gives 3 dB for "SmallLinear" and 7.5 dB for any other type.
        /// </summary>
        public double GetVolumeControlDbForStep(int stepNumber, string reserveGainType)
        {
            return stepNumber * GetStepSize(reserveGainType);
        }

        /// <summary>
        /// Each frequency takes ceil((x - 0.5) / step), clamped to the range 0 to maxStep, and the
        /// average is rounded up. For example, headroom [6, 0.4, 10] with step 2.5 and max 4 gives
        /// steps 3, 0 and 4, an average of 2.33, and a result of 3.
        /// </summary>
        private double CalculateLocalStep(double[] reserveGainVector, double maxStepForVcRange, double stepSize)
        {
            return Math.Ceiling(reserveGainVector.Select(x => Math.Max(0, Math.Min(Math.Ceiling((x - 0.5) / stepSize), maxStepForVcRange))).Average());
        }

        private static double[] GetReserveGainVector(double[] maxLimit, double[] softGain, double[] linearVentCompensationSoft, double[] nonLinearVentCompensationSoft, int vcRange)
        {
            // Soft gain plus both vent compensations is the gain already in use. For example, 42 +
            // 2 + 1 = 45.
            var ventCompensatedSoftGain = softGain
                .Zip(nonLinearVentCompensationSoft, (a, b) => a + b)
                .Zip(linearVentCompensationSoft, (c, d) => c + d)
                .ToArray();

            // Headroom is the maximum limit minus the used gain, capped at the range. For example,
            // 50 - 45 = 5, and min(5, 10) = 5.
            return maxLimit
                .Select((max, i) => Math.Min(max - ventCompensatedSoftGain[i], vcRange))
                .ToArray();
        }

        private static System.Tuple<double, double> GetMinMaxStepForVcRange(int vcRange, double stepSize)
        {
            // The minimum sits 30 dB below the range. For example, a range of 10 with step 2.5
            // gives floor(-20 / 2.5) = -8, and the maximum is ceil(10 / 2.5) = 4.
            double minStepForVcRange = Math.Floor((vcRange - 30) / stepSize);
            double maxStepForVcRange = Math.Ceiling(vcRange / stepSize);
            return new System.Tuple<double, double>(minStepForVcRange, maxStepForVcRange);
        }

        public static double GetStepSize(string reserveGainType)
        {
            // Any type other than "SmallLinear", including null, gets 2.5 dB steps.
            return reserveGainType == "SmallLinear" ? 1.0 : 2.5;
        }

        public bool IsLimitAdjustable(HipcConfiguration hipcConfiguration)
        {
            // Limits are adjustable only when the device's "FVM.ReserveGain" variant equals this
            // exact string.
            return variabilityModelService.GetVariant(hipcConfiguration.ToHearingDeviceConfiguration(), "FVM.ReserveGain") ==
                   "FVM.ReserveGain.AdjustableLimit";
        }

        private static int GetVcRange(string reserveGain)
        {
            // "Undefined" is treated like "10dB", and any other value throws.
            return reserveGain switch
            {
                "0dB" => 0,
                "5dB" => 5,
                "10dB" => 10,
                "Undefined" => 10,
                _ => throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Unknown reserve gain value {0}", reserveGain))
            };
        }
    }
}
