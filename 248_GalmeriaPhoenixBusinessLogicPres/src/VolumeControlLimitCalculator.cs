/*
 * Converts reserve gain settings into volume-control step limits. The reserve gain string gives a
 * range of 0, 5 or 10 dB, and the reserve gain type gives a step size of 1 or 2.5 dB. The per-band
 * headroom is the maximum gain minus the vent-compensated soft gain, capped at that range. The
 * minimum step comes from the range minus 30 dB. The maximum step is the rounded-up average of the
 * per-band steps, capped at the range. When the variability model marks reserve gain as an
 * adjustable limit, the HCP limits then narrow the result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.Composition;
using Syrora.MpConfig;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(IVolumeControlLimitCalculator), IsSingleton = true)]
    class VolumeControlLimitCalculator : IVolumeControlLimitCalculator
    {
        private readonly IQueryVariabilityModel variabilityModelService;

        [ImportingConstructor]
        public VolumeControlLimitCalculator(IQueryVariabilityModel variabilityModelService)
        {
            this.variabilityModelService = variabilityModelService;
        }

        public IDictionary<string, double> GetReserveGainLimits(VolumeControlLimitsArguments volumeControlLimitsArguments,
            VolumeControlGlobal volumeControlGlobalArguments)
        {
            var vcRange = GetVcRange(volumeControlGlobalArguments.ReserveGain);
            var reserveGainVector = GetReserveGainVector(volumeControlLimitsArguments.MaxGainLimit, volumeControlLimitsArguments.SoftGain,
                                                         volumeControlLimitsArguments.LinearVentCompensation, volumeControlLimitsArguments.NonLinearVentCompensation, vcRange);

            var hipcConfiguration = volumeControlLimitsArguments.HipcConfiguration;

            var limitsDictionary = GetReserveGainLimits(vcRange, volumeControlGlobalArguments.ReserveGainType, reserveGainVector);
            if (IsLimitAdjustable(hipcConfiguration))
            {
                // Clamping happens after the steps are computed; with the default MinValue and
                // MaxValue HCP limits the result is unchanged.
                limitsDictionary["Min"] = Math.Max(limitsDictionary["Min"], volumeControlGlobalArguments.VolumeControlMinLimitHCP);
                limitsDictionary["Max"] = Math.Min(limitsDictionary["Max"], volumeControlGlobalArguments.VolumeControlMaxLimitHCP);
            }

            return limitsDictionary;
        }

        private IDictionary<string, double> GetReserveGainLimits(int vcRange, string reserveGainType, double[] reserveGainVector)
        {
            var limitsDictionary = new Dictionary<string, double>();
            var stepSize = GetStepSize(reserveGainType);
            var minMaxForVcRange = GetMinMaxStepForVcRange(vcRange, stepSize);
            limitsDictionary.Add("Min", minMaxForVcRange.Item1);

            // Item2 caps each band's step; Item1 is used directly as the minimum.
            var maxStepForVcRange = CalculateLocalStep(reserveGainVector, minMaxForVcRange.Item2, stepSize);

            limitsDictionary.Add("Max", maxStepForVcRange);
            return limitsDictionary;
        }

        private double CalculateLocalStep(double[] reserveGainVector, double maxStepForVcRange, double stepSize)
        {
            // Each band's step rounds (x − 0.5)/stepSize up, is capped at the range step and
            // floored at 0, and the average is rounded up. With bands [10, 3, −2], step 2.5 and
            // cap 4, the steps are 4, 1 and 0, the average is 1.67, and the result is 2. An empty
            // vector makes Average throw.
            return Math.Ceiling(reserveGainVector.Select(x => Math.Max(0, Math.Min(Math.Ceiling((x - 0.5) / stepSize), maxStepForVcRange))).Average());
        }

        private static Tuple<double, double> GetMinMaxStepForVcRange(int vcRange, double stepSize)
        {
            // With range 10 and step 1 this gives min −20 and max 10; with step 2.5 it gives min
            // −8 and max 4.
            var minStep = Math.Floor((vcRange - 30) / stepSize);
            var maxStep = Math.Ceiling(vcRange / stepSize);
            return new Tuple<double, double>(minStep, maxStep);
        }

        private static double GetStepSize(string reserveGainType)
        {
            switch (reserveGainType)
            {
                case "SmallLinear":
                    return 1d;
                // Any type other than SmallLinear, including null, uses the 2.5 dB step.
                default: // "MediumLinear" and others
                    return 2.5;
            }
        }

        private static double[] GetReserveGainVector(double[] maxLimit, double[] softGain, double[] linearVentCompensationSoft, double[] nonLinearVentCompensationSoft, int vcRange)
        {
            // Both vent compensations are added to the soft gain before the headroom is taken.
            var ventCompensatedSoftGain = softGain.Add(nonLinearVentCompensationSoft).Add(linearVentCompensationSoft);
            // The length of maxLimit sets the band count, so the compensated soft gain needs at
            // least as many entries. For example, max 40 with compensated gain 32 and range 10
            // gives min(8, 10) = 8.
            return maxLimit.Select((max, i) => Math.Min(max - ventCompensatedSoftGain[i], vcRange)).ToArray();
        }

        private static int GetVcRange(string reserveGain)
        {
            switch (reserveGain)
            {
                case "0dB":
                    return 0;
                case "5dB":
                    return 5;
                case "10dB":
                    return 10;
                case "Undefined":
                    // No reserve gain defined: use the maximum of 10 and continue.
                    return 10;
                // Any other string, including null, throws, so the reserve gain must be one of the
                // four listed values.
                default:
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Unknown reserve gain value {0}", reserveGain));
            }
        }

        private bool IsLimitAdjustable(HipcConfiguration hipcConfiguration)
        {
            var variant = variabilityModelService.GetVariant(hipcConfiguration.ToHearingDeviceConfiguration(),
                                                             "FVM.ReserveGain");
            // Only this exact variant enables the HCP clamps; any other variant, or null, leaves
            // the computed limits as they are.
            return variant == "FVM.ReserveGain.AdjustableLimit";
        }
    }
}
