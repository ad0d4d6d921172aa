/*
 * Decides whether a gain action can still move every band and channel in the direction it asks
 * for, using the current values and per-cell limits captured at construction. Validate rejects
 * read-only trimmers. It also rejects any cell pushed up from at or above its maximum, or down
 * from at or below its minimum.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
    internal class GainTrimmerValidation : IActionValidation
    {
        private readonly bool isReadOnlyTrimmer;
        private readonly double[][] currentValue;
        private readonly double[][] gainMax;
        private readonly double[][] gainMin;

        internal GainTrimmerValidation(bool isReadOnlyTrimmer, double[][] currentValue, double[][] gainMax, double[][] gainMin)
        {
            this.isReadOnlyTrimmer = isReadOnlyTrimmer;
            this.currentValue = currentValue;
            this.gainMax = gainMax;
            this.gainMin = gainMin;
        }

        public bool Validate(FineTuningAssistantAction fineTuningAssistantAction)
        {
            // Deltas that this comparer treats as equal to zero are skipped, so they never block
            // the action.
            DoubleComparer comparer = new DoubleComparer(3);
            FineTuningAssistantGainTrimmerAction fineTuningAssistantGainTrimmerAction = fineTuningAssistantAction as FineTuningAssistantGainTrimmerAction;

            if (fineTuningAssistantGainTrimmerAction == null)
            {
                throw new ArgumentException("Type of FineTuningAssistantAction is not FineTuningAssistantGainTrimmerAction");
            }

            if (this.isReadOnlyTrimmer)
            {
                return false;
            }

            // The loops follow the shape of the action's DeltaGain. The current, max and min
            // arrays must be at least as large in both dimensions, or indexing throws.
            for (int band = 0; band < fineTuningAssistantGainTrimmerAction.DeltaGain.Length; band++)
            {
                for (int channel = 0; channel < fineTuningAssistantGainTrimmerAction.DeltaGain[band].Length; channel++)
                {
                    double deltaGain = fineTuningAssistantGainTrimmerAction.DeltaGain[band][channel];
                    if (!comparer.Equals(deltaGain, 0))
                    {
                        int delta = Math.Sign(deltaGain);
                        // Example: with current 20 and max 20, a delta of +2 has sign 1 and 20 >=
                        // 20 holds, so the result is false. A delta of -2 on the same cell passes
                        // unless 20 <= min.
                        if (delta == 1 && this.currentValue[band][channel] >= this.gainMax[band][channel]
                            || delta == -1 && this.currentValue[band][channel] <= this.gainMin[band][channel])
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }
    }
}
