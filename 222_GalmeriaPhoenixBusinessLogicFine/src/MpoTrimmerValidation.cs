/*
 * One-dimensional counterpart of the gain check: decides per channel whether an MPO action can
 * move each channel the way it asks, using the current values and limits captured at construction.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
    internal class MpoTrimmerValidation : IActionValidation
    {
        private readonly bool isReadOnlyTrimmer;
        private readonly double[] currentValue;
        private readonly double[] mpoMax;
        private readonly double[] mpoMin;

        internal MpoTrimmerValidation(bool isReadOnlyTrimmer, double[] currentValue, double[] mpoMax, double[] mpoMin)
        {
            this.isReadOnlyTrimmer = isReadOnlyTrimmer;
            this.currentValue = currentValue;
            this.mpoMax = mpoMax;
            this.mpoMin = mpoMin;
        }

        public bool Validate(FineTuningAssistantAction fineTuningAssistantAction)
        {
            FineTuningAssistantMpoTrimmerAction fineTuningAssistantMpoTrimmerAction = fineTuningAssistantAction as FineTuningAssistantMpoTrimmerAction;

            if (fineTuningAssistantMpoTrimmerAction == null)
            {
                throw new ArgumentException("Type of FineTuningAssistantAction is not FineTuningAssistantMpoTrimmerAction");
            }

            if (this.isReadOnlyTrimmer)
            {
                return false;
            }

            // The loop length follows DeltaMpo, so the three arrays must be at least as long.
            // Unlike the gain check, no tolerance is applied: any nonzero delta is tested, and
            // only an exact zero skips the channel.
            for (int channel = 0; channel < fineTuningAssistantMpoTrimmerAction.DeltaMpo.Length; channel++)
            {
                int delta = Math.Sign(fineTuningAssistantMpoTrimmerAction.DeltaMpo[channel]);
                // Example: with current 5 and min 5, a delta of -1 gives sign -1 and 5 <= 5 holds,
                // so the result is false.
                if (delta == 1 && this.currentValue[channel] >= this.mpoMax[channel]
                    || delta == -1 && this.currentValue[channel] <= this.mpoMin[channel])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
