/*
 * Shifts gains from a frequency cutoff point with a constant offset: ApplyThresholdOffset passes
 * -20, and RevertThresholdOffset passes +20. RevertAndApplyThresholdOffset chains the two,
 * reverting the current cutoff before applying the new one. Both paths go through ApplyOffset,
 * which fills an ApplyGainsOffsetData and hands it to the injected gain offset helper. Gains come
 * back unchanged when the definition has no gains-blocked data.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers
{
    [Export(new[] { typeof(ICutoffThresholdHelper) }, IsSingleton = true)]
    internal class CutoffThresholdHelper : ICutoffThresholdHelper
    {
        private readonly IGainOffsetTransformationHelper gainOffsetTransformationHelper;

        // Paired with the 20 that RevertThresholdOffset passes, so applying and reverting use
        // offsets of equal size and opposite sign.
        private const double CutoffOffset = -20;

        public const string FrequencyCutoffThresholdName = "FrequencyCutoffThreshold";
        public const string FrequencyCutoffActiveName = "FrequencyCutoffActive";

        /// <summary>
        /// Gain offset index by channel count and cutoff frequency
        /// </summary>
        public static IReadOnlyDictionary<int, IReadOnlyDictionary<double, int>> FrequencyToIndexMap { get; } =
            new Dictionary<int, IReadOnlyDictionary<double, int>>()
            {
                [16] = new Dictionary<double, int>
                {
                    [500] = 2,
                    [750] = 4,
                    [1000] = 5,
                    [1500] = 8,
                    [2000] = 10,
                    [3000] = 11,
                    [4000] = 12,
                    [6000] = 14
                },
                [24] = new Dictionary<double, int>
                {
                    [500] = 2,
                    [750] = 4,
                    [1000] = 5,
                    [1500] = 9,
                    [2000] = 12,
                    [3000] = 15,
                    [4000] = 17,
                    [6000] = 21
                }
            };

        [ImportingConstructor]
        public CutoffThresholdHelper(IGainOffsetTransformationHelper gainOffsetTransformationHelper)
        {
            this.gainOffsetTransformationHelper = gainOffsetTransformationHelper;
        }

        public double[][] RevertAndApplyThresholdOffset(
            double[][] inputGains,
            TrimmerTransformationArguments arguments,
            double currentValue,
            double newValue)
        {
            // Works on inputGains.Copy() and feeds each step's output into the next. The revert
            // must use the current cutoff and come before the apply with the new one.
            var result = inputGains.Copy();
            result = this.RevertThresholdOffset(result, arguments, currentValue);
            result = this.ApplyThresholdOffset(result, arguments, newValue);
            return result;
        }

        public double[][] ApplyThresholdOffset(
            double[][] inputGains,
            TrimmerTransformationArguments arguments,
            double value)
        {
            return this.ApplyOffset(inputGains, arguments, value, CutoffOffset);
        }

        public double[][] RevertThresholdOffset(
            double[][] inputGains,
            TrimmerTransformationArguments arguments,
            double value)
        {
            return this.ApplyOffset(inputGains, arguments, value, 20d);
        }

        private double[][] ApplyOffset(
            double[][] inputGains,
            TrimmerTransformationArguments arguments,
            double value,
            double newValue)
        {
            // The side check comes before the gains-blocked check, so a missing side throws even
            // when no offset would be applied.
            if (!arguments.TrimmerDefinition.Side.HasValue)
            {
                throw new System.ArgumentException("Side is not defined");
            }

            if (arguments.TrimmerDefinition.GainsBlockedData == null)
            {
                return inputGains;
            }

            // The start index is looked up by channel count (the length of the first row) and
            // cutoff in Hz. For example, 24 channels at 1500 gives 9, and 16 channels give 8. Any
            // other channel count or cutoff throws KeyNotFoundException. Every cell gets the same
            // offset, whatever its indices, and the blocked gains are updated too.
            var data = new ApplyGainsOffsetData()
            {
                Arguments = arguments,
                CanModifyGainsAtVeryLoudLevel = false,
                GainOffsetFunction = (_, __) => newValue,
                InputGains = inputGains,
                StartingFrequencyIndex = FrequencyToIndexMap[inputGains[0].Length][value],
                UpdateGainsBlocked = true
            };

            return this.gainOffsetTransformationHelper.ApplyGainsOffset(data);
        }
    }
}
