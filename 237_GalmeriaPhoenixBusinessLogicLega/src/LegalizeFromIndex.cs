// using Galmeria.Phoenix.BusinessLogic.CommonGain;

namespace Galmeria.Phoenix.BusinessLogic.Legalizer
{
    /// <summary>
    /// Legalizer that anchors every per-level correction at BandIndex: that band stays fixed while
    /// neighbouring bands are pulled toward it.
    /// </summary>
    internal sealed class LegalizeFromIndex : LegalizeGain
    {
        /// <summary>
        /// Takes level and band first, but passes them to the base after gainLimits and kneepoints.
        /// </summary>
        public LegalizeFromIndex(int level, int band, LegalizerGainLimits gainLimits, double[][] kneepoints) :
            base(gainLimits, kneepoints, level, band)
        {
        }

        protected override void LegalizeLevel(double[][] gainMap, int level, LegalizeDirection direction)
        {
            base.LegalizeLevel(gainMap, level, direction);
            // Base legalization runs first. The level row is then step-limited outward from
            // BandIndex, and the result is stored back.
            gainMap[level] = LimitGain(gainMap[level]);
        }

        protected override void LegalizeLevels(double[][] gainMap, int levelReference)
        {
            if (gainMap == null)
            {
                throw new System.ArgumentNullException(nameof(gainMap));
            }

            // Accepts 0 through (int)ConfigLevel.VeryLoud; the message describes these as four
            // levels.
            if (levelReference < 0 || levelReference > (int)ConfigLevel.VeryLoud)
            {
                throw new System.ArgumentException("Algorithm supports 0-3 input levels (soft, moderate, loud & very loud)", nameof(levelReference));
            }

            // The reference level and all louder rows up to the kneepoint row count are processed
            // first. The softer levels follow in descending order, so each level is handled
            // exactly once.
            for (var inputLvl = levelReference; inputLvl < Kneepoints.RowCount(); inputLvl++)
            {
                LegalizeLevel(gainMap, inputLvl, LegalizeDirection.TowardsLoud);
            }

            for (var inputLvl = levelReference - 1; inputLvl >= 0; inputLvl--)
            {
                LegalizeLevel(gainMap, inputLvl, LegalizeDirection.TowardsSoft);
            }
        }

        protected override double[] LimitOverallGain(double[] gain, double maxGainDeviation)
        {
            // The spread is reduced around BandIndex, so that band's gain never moves.
            return gain.LimitToMaxDeviation(maxGainDeviation, BandIndex);
        }

        protected override double[] LimitGain(double[] gain)
        {
            // Per-pair limits come from GainLimits.DeltaGain and are applied outward from
            // BandIndex.
            return gain.LimitGainWithDeltaGain(GainLimits.DeltaGain, BandIndex);
        }

    }
}
