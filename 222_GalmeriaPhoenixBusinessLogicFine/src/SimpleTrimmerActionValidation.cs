/*
 * Checks a discrete, string-valued trimmer action. The action itself computes an offset from the
 * current value through its sorted value range, skipping disabled values. The action is valid when
 * that offset is non-empty, and read-only trimmers always fail.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
    internal class SimpleTrimmerActionValidation : IActionValidation
    {
        private readonly string currentValue;
        private readonly string[] valueRange;
        private readonly string[] disabledValues;
        private readonly bool isReadOnly;

        internal SimpleTrimmerActionValidation(string currentValue, string[] valueRange, string[] disabledValues, bool isReadOnly)
        {
            this.currentValue = currentValue;
            this.valueRange = valueRange;
            this.disabledValues = disabledValues;
            this.isReadOnly = isReadOnly;
        }

        public bool Validate(FineTuningAssistantAction fineTuningAssistantAction)
        {
            FineTuningAssistantSimpleTrimmerAction fineTuningAssistantSimpleTrimmerAction = fineTuningAssistantAction as FineTuningAssistantSimpleTrimmerAction;

            if (fineTuningAssistantSimpleTrimmerAction == null)
            {
                throw new ArgumentException("Type of FineTuningAssistantAction is not FineTuningAssistantSimpleTrimmerAction");
            }

            if (this.isReadOnly)
            {
                return false;
            }

            // Sorting is left to the action, so stepping follows the action's order rather than
            // the order in which the range was stored.
            string[] sortedValueRange = fineTuningAssistantSimpleTrimmerAction.GetSortedPossibleValues(this.valueRange);

            // A null or empty offset means no value can be reached from the current one, so the
            // action is rejected.
            return !string.IsNullOrEmpty(fineTuningAssistantSimpleTrimmerAction.CalculateTrimmerOffset(this.currentValue, sortedValueRange, this.disabledValues));
        }
    }
}
