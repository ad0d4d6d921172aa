/*
 * Legalize hands the whole gain map to a subclass's LegalizeLevels, which calls LegalizeLevel for
 * each level row. LegalizeLevel builds that row's per-band limits, tightens them so neighbouring
 * bands can stay within DeltaGain, clamps the row and lets the subclass narrow its overall spread.
 * MaximumGainLimit and MinimumGainLimit are instance state rebuilt for each row, so rows are
 * processed one at a time and subclasses read the current row's limits.
 */
using System;
using System.Linq;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.Legalizer
{
    /// <summary>
    /// Abstract class used by all potential legalization algorithms,
    /// holding the logic for forming a legal gain curve.
    /// </summary>
    internal abstract class LegalizeGain
    {
        protected enum LegalizeDirection
        {
            TowardsSoft,
            TowardsLoud
        }

        protected LegalizerGainLimits GainLimits { get; set; }

        protected double[][] Kneepoints { get; set; }

        protected int ReferenceLevel { get; set; }

        protected int BandIndex { get; set; }

        protected double[] MaximumGainLimit;

        protected double[] MinimumGainLimit;

        protected LegalizeGain(LegalizerGainLimits gainLimits, double[][] kneepoints, int referenceLevel, int band)
        {
            GainLimits = gainLimits;
            Kneepoints = kneepoints;
            ReferenceLevel = referenceLevel;
            BandIndex = band;
        }

        protected LegalizeGain()
        {
        }

        /// <summary>
        /// Rows of gainMap are replaced in place, and the same array is returned.
        /// </summary>
        internal double[][] Legalize(double[][] gainMap)
        {
            if (gainMap == null)
            {
                throw new ArgumentNullException("gainMap");
            }
            LegalizeLevels(gainMap, ReferenceLevel);
            return gainMap;
        }

        /// <summary>
        /// Returns the gain at this level implied by the neighbour's gain along a segment with the
        /// given compression ratio: rise / ratio - rise + neighbour gain. Example: kneepoint 65
        /// here and 50 at the neighbour, ratio 3 and neighbour gain 20 give a rise of 15, so 5 - 15
        /// + 20 = 10.
        /// </summary>
        private double[] GainAtNextKneepoint(double[][] gainMap, double[] compressionRatios, int level, int nextLevel)
        {
            double compressionRatio = compressionRatios[Math.Min(level, nextLevel)];
            double[] gainAtLevel = new double[Kneepoints[level].Length];
            for (int i = 0; i < gainAtLevel.Length; i++)
            {
                double kneepointRise = Kneepoints[level][i] - Kneepoints[nextLevel][i];
                gainAtLevel[i] = kneepointRise / compressionRatio - kneepointRise + gainMap[nextLevel][i];
            }
            return gainAtLevel;
        }

        /// <summary>
        /// A forward pass and then a backward pass, so each limit respects both neighbours within
        /// DeltaGain. Example with DeltaGain 5: maximum [30, 10] becomes [15, 10], and minimum [0,
        /// 20] becomes [15, 20].
        /// </summary>
        private void LimitGainLimits()
        {
            for (int i = 0; i < MinimumGainLimit.Length - 1; i++)
            {
                MinimumGainLimit[i + 1] = Math.Max(MinimumGainLimit[i + 1], MinimumGainLimit[i] - GainLimits.DeltaGain[i]);
                MaximumGainLimit[i + 1] = Math.Min(MaximumGainLimit[i + 1], MaximumGainLimit[i] + GainLimits.DeltaGain[i]);
            }
            for (int i = MinimumGainLimit.Length - 1; i > 0; i--)
            {
                MinimumGainLimit[i - 1] = Math.Max(MinimumGainLimit[i - 1], MinimumGainLimit[i] - GainLimits.DeltaGain[i - 1]);
                MaximumGainLimit[i - 1] = Math.Min(MaximumGainLimit[i - 1], MaximumGainLimit[i] + GainLimits.DeltaGain[i - 1]);
            }
        }

        protected abstract void LegalizeLevels(double[][] gainMap, int levelReference);

        protected virtual void LegalizeLevel(double[][] gainMap, int level, LegalizeDirection direction)
        {
            CalculateGainLimits(gainMap, level, direction);
            LimitGainLimits();
            // The minimum is applied after the maximum, so it wins where LimitGainLimits has made
            // the two cross.
            gainMap[level] = gainMap[level].Zip(MaximumGainLimit, Math.Min).ToArray();
            gainMap[level] = gainMap[level].Zip(MinimumGainLimit, Math.Max).ToArray();
            gainMap[level] = LimitOverallGain(gainMap[level], GainLimits.MaximumGainRange);
        }

        /// <summary>
        /// Calculates the gain limits according to the "TECHNICAL REQUIREMENTS LEGALISER (Gain ad libitium and MPO)".
        /// The calculation is bidirectional, based on the direction specified.
        /// </summary>
        /// <param name="gainMap">Legalized gain,
        /// it is assumed that any level less than to level have been calculated already.
        /// </param>
        /// <param name="level">
        /// The current level of the gain map.
        /// </param>
        /// <param name="direction">
        /// TowardsLoud uses the level below as neighbour;
        /// TowardsSoft uses the level above.
        /// </param>
        protected void CalculateGainLimits(double[][] gainMap, int level, LegalizeDirection direction)
        {
            // Copied because LimitGainLimits edits the limit arrays in place and must not alter
            // the shared GainLimits.
            MaximumGainLimit = Galmeria.Phoenix.CopyableExtensions.Copy(GainLimits.MaximumGain);
            switch (level)
            {
                case 0:
                    MinimumGainLimit = Galmeria.Phoenix.CopyableExtensions.Copy(GainLimits.MinimumGainSoft);
                    break;
                // Same carried minimum as the general case below, for a single kneepoint gap.
                case 1:
                    {
                        double[] distanceSoftModerate = Kneepoints[1].Zip(Kneepoints[0], (double moderate, double soft) => moderate - soft).ToArray();
                        double[] carriedMinimum = distanceSoftModerate.Select((double dist, int i) => dist / GainLimits.MaximumCompressionRatio[0] - distanceSoftModerate[i] + GainLimits.MinimumGainSoft[i]).ToArray();
                        MinimumGainLimit = carriedMinimum.Zip(GainLimits.MinimumGain, Math.Max).ToArray();
                        break;
                    }
                // Carries the soft minimum up through each kneepoint gap at ratio CR_MAX[0]; each
                // gap d adds d / ratio - d. Example: two gaps of 15 at ratio 2 add -7.5 each, so
                // level 2 starts at the soft minimum minus 15 and is then raised to MinimumGain.
                default:
                    {
                        double[] carriedMinimum = new double[Kneepoints[0].Count()];
                        for (int k = 0; k < level; k++)
                        {
                            double[] levelDistance = Kneepoints[k + 1].Zip(Kneepoints[k], (double lvl1, double lvl0) => lvl1 - lvl0).ToArray();
                            carriedMinimum = levelDistance.Select((double dist, int i) => carriedMinimum[i] + (dist / GainLimits.MaximumCompressionRatio[0] - levelDistance[i])).ToArray();
                        }
                        carriedMinimum = carriedMinimum.Zip(GainLimits.MinimumGainSoft, (double d, double d1) => d + d1).ToArray();
                        MinimumGainLimit = carriedMinimum.Zip(GainLimits.MinimumGain, Math.Max).ToArray();
                        break;
                    }
            }
            // Away from the reference level, the row must lie between the gains implied from the
            // neighbour row by the maximum and minimum compression ratios, intersected with the
            // existing limits.
            if (level != ReferenceLevel)
            {
                int nextLevel = ((direction == LegalizeDirection.TowardsLoud) ? (level - 1) : (level + 1));
                double[] maxGainDiff = GainAtNextKneepoint(gainMap, GainLimits.MaximumCompressionRatio, level, nextLevel)
                    .Zip(GainAtNextKneepoint(gainMap, GainLimits.MinimumCompressionRatio, level, nextLevel), Math.Max)
                    .Zip(MaximumGainLimit, Math.Min)
                    .ToArray();
                MaximumGainLimit = maxGainDiff;
                double[] minGainDiff = GainAtNextKneepoint(gainMap, GainLimits.MaximumCompressionRatio, level, nextLevel)
                    .Zip(GainAtNextKneepoint(gainMap, GainLimits.MinimumCompressionRatio, level, nextLevel), Math.Min)
                    .Zip(MinimumGainLimit, Math.Max)
                    .ToArray();
                MinimumGainLimit = minGainDiff;
            }
            // Rounds the limits inward to whole numbers and caps the minimum at the maximum, so
            // the range is never empty. Example: maximum 10.4 and minimum 10.2 become 10 and 11,
            // and the minimum is then capped to 10.
            MaximumGainLimit = MaximumGainLimit.Select(Math.Floor).ToArray();
            MinimumGainLimit = MinimumGainLimit.Select(Math.Ceiling).ToArray();
            MinimumGainLimit = MinimumGainLimit.Zip(MaximumGainLimit, Math.Min).ToArray();
        }

        protected abstract double[] LimitOverallGain(double[] gain, double maxGainDeviation);

        protected abstract double[] LimitGain(double[] gain);
    }
}
