/*
 * Checks and corrects MPO curves and gain maps against device limits. LegalizeMpo clamps each band
 * into the MPO window, then limits the step between neighbouring bands, working outward from a
 * priority band that is kept fixed. LegalizeGain adds vent compensation to the gain map and tests
 * it with IsGainLegal and HasCompressionViolations. Only if that test fails does it pass the
 * rounded map to a full-map or a start-from-cell legalizer, chosen by the priority matrix, and it
 * subtracts the compensation again before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.Legalizer
{
    [Export(typeof(ILegalizerEngine), IsSingleton = true)]
    public class LegalizerEngine : ILegalizerEngine, ILoggable
    {
        /// <summary>
        /// Shared comparer for tolerant equality in HasCompressionViolations; GetPriorityIndex
        /// builds its own with the same argument.
        /// </summary>
        private static readonly DoubleComparer DoubleComparer = new DoubleComparer(3);

        [ImportingConstructor]
        public LegalizerEngine([Instance(IsOptional = true)] ILogging<LegalizerEngine> logging = null)
        {
            this.Logging = logging;
        }

        /// <summary>
        /// Gets the logging interface.
        /// </summary>
        public ILogging Logging { get; private set; }

        /// <summary>
        /// Legalize method for mpo, according to wemaco, m2 and priority
        /// </summary>
        /// <param name="mpoLimits">the object that owns the limits</param>
        /// <param name="mpo">values of the mpo curve</param>
        /// <param name="priority">weight of each band</param>
        /// <returns>Returns the legalized mpo</returns>
        public double[] LegalizeMpo(LegalizerMpoLimits mpoLimits, double[] mpo, double[] priority = null)
        {
            if (mpo == null)
            {
                throw new ArgumentNullException("mpo");
            }

            // Each band is raised to MinimumMpo and then lowered to MaximumMpo, so where a minimum
            // exceeds its maximum the maximum wins; for example, 100 with limits 90 and 95 gives
            // 95. Zip stops at the shortest sequence, so the result has as many bands as the
            // shortest of the three arrays.
            var limitedMpo = mpo.Zip(mpoLimits.MinimumMpo, Math.Max)
                .Zip(mpoLimits.MaximumMpo, Math.Min);

            // The priority band is chosen from the input mpo, not the clamped one, and it is the
            // one band LimitMpoVariation never moves.
            int index = GetPriorityIndex(mpo, priority);

            return LimitMpoVariation(limitedMpo.ToArray(), index, mpoLimits.MaximumSlope).ToArray();
        }

        /// <summary>
        /// Legalize method for gain, according to wemaco, m2 and priority
        /// </summary>
        /// <param name="gainLimits">the object that owns the limits</param>
        /// <param name="kneepoints">kneepoints used for Aided</param>
        /// <param name="gainMatrix">values of the gainMatrix</param>
        /// <param name="linearVentCompensation">values of the linear adjustement array</param>
        /// <param name="nonlinearVentCompensation">values of the nonlinear adjustement array</param>
        /// <param name="priority">weight of each band</param>
        /// <returns>Returns the legalized gain</returns>
        public double[][] LegalizeGain(
            HipcConfiguration hiKey,
            LegalizerGainLimits gainLimits,
            double[][] kneepoints,
            double[][] gainMatrix,
            double[][] linearVentCompensation,
            double[][] nonlinearVentCompensation,
            double[][] priority = null)
        {
            // The two vent compensation arrays are not checked here. They must be non-null and at
            // least as large as the gain map in both dimensions, because they are indexed cell by
            // cell.
            if (gainLimits == null)
            {
                throw new ArgumentNullException("gainLimits");
            }

            if (kneepoints == null)
            {
                throw new ArgumentNullException("kneepoints");
            }

            if (gainMatrix == null)
            {
                throw new ArgumentNullException("gainMatrix");
            }

            double[][] limitedGain = gainMatrix.Copy();

            // The legalizing must act corresponding to if the vent compensation were also applied at 65 dB,
            // to make sure that user switching between a vent with long and short bore and similar gain setting
            // will be presented with same VAC curves.
            this.ApplyVentCompensation(limitedGain, linearVentCompensation, nonlinearVentCompensation);
            // If the compensated map already passes, it is only decompensated and rounded away
            // from zero, for example 12.5 to 13 and -12.5 to -13, and no legalizer runs.
            if (this.IsGainLegal(limitedGain, kneepoints, gainLimits))
            {
                this.RemoveVentCompensation(limitedGain, linearVentCompensation, nonlinearVentCompensation);
                return limitedGain.Round(MidpointRounding.AwayFromZero);
            }

            LegalizeGain engine;
            // A missing priority matrix, or one with no positive cell, selects the full-map
            // legalizer. Otherwise the first positive cell in row-major order becomes the starting
            // point.
            if (priority == null || priority.All(row => row.All(value => value <= 0)))
            {
                engine = new LegalizeFullMap(gainLimits, kneepoints);
            }
            else
            {
                VerifyPriorityMatrix(gainMatrix, priority);
                int level;
                int band;
                GetPriorityIndex(priority, out level, out band);
                engine = new LegalizeFromIndex(level, band, gainLimits, kneepoints);
            }

            // legalize the gain apply the ventilation compensation backwards.
            limitedGain = engine.Legalize(limitedGain.Round(MidpointRounding.AwayFromZero));
            // The legalizer receives the compensated map rounded away from zero. After the
            // compensation is subtracted here the result is not rounded again, so any fractional
            // compensation stays in it, unlike in the early-return path.
            this.RemoveVentCompensation(limitedGain, linearVentCompensation, nonlinearVentCompensation);
            return limitedGain;
        }

        /// <summary>
        /// Adds both compensation maps to gain in place, for each cell (i, j) that ForEach visits.
        /// When the AutoFitManager sensor is enabled, it records the map before and after.
        /// </summary>
        private void ApplyVentCompensation(double[][] gain, double[][] linearCompensation, double[][] nonLinearCompensation)
        {
            if (((ISensorLogging)this.Log()).IsSensorEnabled("AutoFitManager"))
            {
                ((ISensorLogging)this.Log()).Sensor(gain, "AutoFitManager", FormattableString.Invariant($"{nameof(LegalizerEngine)} - {nameof(this.ApplyVentCompensation)}: Gain (Map) before adding vent compansation"));
            }

            gain.ForEach((i, j) => gain[i][j] = gain[i][j] + linearCompensation[i][j] + nonLinearCompensation[i][j]);
            if (((ISensorLogging)this.Log()).IsSensorEnabled("AutoFitManager"))
            {
                ((ISensorLogging)this.Log()).Sensor(gain, "AutoFitManager", FormattableString.Invariant($"{nameof(LegalizerEngine)} - {nameof(this.ApplyVentCompensation)}: Gain (Map) after adding vent compansation"));
            }
        }

        /// <summary>
        /// Counterpart of ApplyVentCompensation: it subtracts the same two maps in place, so
        /// applying and then removing restores any cell the legalizer did not change, apart from
        /// floating-point error.
        /// </summary>
        private void RemoveVentCompensation(double[][] gain, double[][] linearCompensation, double[][] nonLinearCompensation)
        {
            if (((ISensorLogging)this.Log()).IsSensorEnabled("AutoFitManager"))
            {
                ((ISensorLogging)this.Log()).Sensor(gain, "AutoFitManager", FormattableString.Invariant($"{nameof(LegalizerEngine)} - {nameof(this.RemoveVentCompensation)}: Gain (Map) before removing vent compansation"));
            }

            gain.ForEach((i, j) => gain[i][j] = gain[i][j] - linearCompensation[i][j] - nonLinearCompensation[i][j]);
            if (((ISensorLogging)this.Log()).IsSensorEnabled("AutoFitManager"))
            {
                ((ISensorLogging)this.Log()).Sensor(gain, "AutoFitManager", FormattableString.Invariant($"{nameof(LegalizerEngine)} - {nameof(this.RemoveVentCompensation)}: Gain (Map) after removing vent compansation"));
            }
        }

        private static void VerifyPriorityMatrix(double[][] gain, double[][] priority)
        {
            if (gain == null)
            {
                throw new ArgumentNullException("gain");
            }

            if (priority == null)
            {
                throw new ArgumentNullException("priority");
            }

            if (gain.Rank != 1 || priority.Rank != 1)
            {
                throw new LegalizerException("Dimensions of the priority matrix must follow the dimensions of the gain matrix");
            }

            // Requires equal row counts and equal lengths row by row; for example, a 3x16 gain map
            // with a 3x15 priority matrix throws LegalizerException.
            if (gain.Length != priority.Length || gain.Where((t, i) => t.Length != priority[i].Length).Any())
            {
                throw new LegalizerException("Dimensions of the priority matrix must follow the dimensions of the gain matrix");
            }
        }

        /// <summary>
        /// Scans row by row, band by band, and stops at the first cell with a positive weight; for
        /// example, [[0,0],[0,2]] gives level 1, band 1. Both outputs stay -1 if no cell is
        /// positive.
        /// </summary>
        private static void GetPriorityIndex(IList<double[]> priority, out int level, out int band)
        {
            level = -1;
            band = -1;
            for (int i = 0; i < priority.Count; i++)
            {
                for (int j = 0; j < priority[i].Length; j++)
                {
                    if (priority[i][j] > 0)
                    {
                        level = i;
                        band = j;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false at the first failed rule. The order is: compression ratios, then for each
        /// level the hard minimum and maximum per band, the step between neighbouring bands and the
        /// spread of the level. The soft minimum is checked last and only on the first level row.
        /// </summary>
        private bool IsGainLegal(double[][] gain, double[][] kneepoints, LegalizerGainLimits gainLimits)
        {
            if (HasCompressionViolations(kneepoints, gainLimits, gain))
            {
                return false;
            }

            foreach (var levelGain in gain)
            {
                if (levelGain.Select((v, i) => v < gainLimits.MinimumGain[i]).Any(v => v) ||
                    levelGain.Select((v, i) => v > gainLimits.MaximumGain[i]).Any(v => v))
                {
                    return false;
                }

                // Band i is compared with band i + 1 against DeltaGain[i]; for example, gains of
                // 10 and 18 with a DeltaGain[0] of 6 differ by 8 and fail.
                if (levelGain.Skip(1).Select((v, i) => Math.Abs(v - levelGain[i]) > gainLimits.DeltaGain[i]).Any(v => v))
                {
                    return false;
                }

                // The largest gain minus the smallest gain of a level must not exceed
                // MaximumGainRange; for example, a row spanning 5 to 40 fails a range of 30.
                if (levelGain.Max() - levelGain.Min() > gainLimits.MaximumGainRange)
                {
                    return false;
                }
            }

            if (((ISensorLogging)this.Log()).IsSensorEnabled("AutoFitEngine"))
            {
                ((ISensorLogging)this.Log()).Sensor(gainLimits.MinimumGain, "AutoFitEngine", FormattableString.Invariant($"{nameof(LegalizerEngine)} - {nameof(this.IsGainLegal)}: GainLimits MinimumGain"));
                ((ISensorLogging)this.Log()).Sensor(gainLimits.MinimumGainSoft, "AutoFitEngine", FormattableString.Invariant($"{nameof(LegalizerEngine)} - {nameof(this.IsGainLegal)}: GainLimits MinimumGainSoft"));
                ((ISensorLogging)this.Log()).Sensor(gainLimits.MaximumGain, "AutoFitEngine", FormattableString.Invariant($"{nameof(LegalizerEngine)} - {nameof(this.IsGainLegal)}: GainLimits MaximumGain"));
                ((ISensorLogging)this.Log()).Sensor(gainLimits.MaximumGainRange, "AutoFitEngine", FormattableString.Invariant($"{nameof(LegalizerEngine)} - {nameof(this.IsGainLegal)}: GainLimits MaximumGainRange"));
                ((ISensorLogging)this.Log()).Sensor(gainLimits.DeltaGain, "AutoFitEngine", FormattableString.Invariant($"{nameof(LegalizerEngine)} - {nameof(this.IsGainLegal)}: GainLimits DeltaGain"));
                ((ISensorLogging)this.Log()).Sensor(gainLimits.MaximumCompressionRatio, "AutoFitEngine", FormattableString.Invariant($"{nameof(LegalizerEngine)} - {nameof(this.IsGainLegal)}: GainLimits MaximumCompressionRatio"));
            }

            return !gain[0].Select((v, i) => v < gainLimits.MinimumGainSoft[i]).Any(v => v);
        }

        /// <summary>
        /// The band count comes from the first gain row and the level count from the number of
        /// rows. kneepoints needs at least as many rows and bands, and both ratio limit arrays need
        /// one entry per adjacent level pair, indexed by the lower level.
        /// </summary>
        internal static bool HasCompressionViolations(double[][] kneepoints, LegalizerGainLimits gainLimits, double[][] limitedGain)
        {
            int numberOfBands = limitedGain[0].Length;
            int numberOfLevels = limitedGain.Length;

            for (int index = 0; index < numberOfBands; index++)
            {
                for (int level = 0; level < numberOfLevels - 1; level++)
                {
                    var kp1 = kneepoints[level][index];
                    var kp2 = kneepoints[level + 1][index];
                    var dbInput = kp2 - kp1;
                    // Output levels are the gain rounded away from zero plus the kneepoint. For
                    // example, kneepoints 50 and 80 give dbInput 30, and gains 20 and 10 give
                    // outputs 70 and 90, so dbOutput is 20 and the ratio is 1.5, which fails a
                    // maximum of 1.4.
                    var gainSum1 = Math.Round(limitedGain[level][index], MidpointRounding.AwayFromZero) + kp1;
                    var gainSum2 = Math.Round(limitedGain[level + 1][index], MidpointRounding.AwayFromZero) + kp2;
                    var dbOutput = gainSum2 - gainSum1;

                    // A pair is skipped when it is linear (output step equal to input step) and
                    // the level's minimum ratio is 1. A flat output step is also skipped below,
                    // which avoids a division by zero.
                    if (!DoubleComparer.Equals(dbOutput, dbInput) || !DoubleComparer.Equals(gainLimits.MinimumCompressionRatio[level], 1.0))
                    {
                        if (!DoubleComparer.Equals(dbOutput, 0.0))
                        {
                            // The division result might return Infinity, so we need to test if the division is possible
                            var compressionRatio = dbInput / dbOutput;
                            if (compressionRatio > gainLimits.MaximumCompressionRatio[level] || compressionRatio < gainLimits.MinimumCompressionRatio[level])
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Defaults to the middle band, Count / 2, so 16 bands give index 8 and 15 give 7. A
        /// priority array whose maximum is not near zero moves the index to the first band holding
        /// that maximum, so ties go to the lowest band. An empty priority array makes Max throw.
        /// </summary>
        private static int GetPriorityIndex(ICollection<double> mpo, double[] priority)
        {
            if (mpo == null)
            {
                throw new ArgumentNullException("mpo");
            }

            DoubleComparer comparer = new DoubleComparer(3);

            // calculate default index as the middle one
            int index = mpo.Count / 2;

            // For the case with multiple priority values are set, is the index which already located in this will be taking into account
            double maxPrio = priority != null ? priority.Max() : 0;
            if (!comparer.Equals(maxPrio, 0) && priority != null)
            {
                index = priority.ToList().FindIndex(v => comparer.Equals(v, maxPrio));
            }
            return index;
        }

        /// <summary>
        /// Returns mpo unchanged when no neighbouring step exceeds the slope. Otherwise it walks
        /// right from index, pulling each next band to within the slope of the one before it, then
        /// walks left from index in the same way. It mutates the list and never changes mpo[index];
        /// for example, [100, 110, 100] with index 1 and slope 5 becomes [105, 110, 105].
        /// </summary>
        private static IEnumerable<double> LimitMpoVariation(IList<double> mpo, int index, double maximumBandSlopeMpo)
        {
            // check if any MPO difference is larger than maximumBandSlopeMpo and only do calculations in that case
            if (!mpo.Skip(1).Select((v, i) => Math.Abs(v - mpo[i])).Where(diff => diff > maximumBandSlopeMpo).Any())
            {
                return mpo;
            }

            for (int i = index; i < mpo.Count - 1; i++)
            {
                if (Math.Abs(mpo[i + 1] - mpo[i]) > maximumBandSlopeMpo)
                {
                    mpo[i + 1] = mpo[i] - (maximumBandSlopeMpo * Math.Sign(mpo[i] - mpo[i + 1]));
                }
            }

            for (int i = index; i > 0; i--)
            {
                if (Math.Abs(mpo[i] - mpo[i - 1]) > maximumBandSlopeMpo)
                {
                    mpo[i - 1] = mpo[i] - (maximumBandSlopeMpo * Math.Sign(mpo[i] - mpo[i - 1]));
                }
            }

            return mpo;
        }
    }
}
