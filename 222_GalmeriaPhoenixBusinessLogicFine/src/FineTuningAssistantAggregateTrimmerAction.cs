/*
 * Trimmer action that combines several simple trimmer actions. Its delta report holds one range
 * solution per entry in TrimmerInformation, and every entry shares this action's Delta. Limit
 * checks are forwarded to the contained simple action whose runtime type matches the requested
 * action type. Subclasses supply the contained actions through the constructor.
 */
namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;

using System;
using System.Collections.Generic;
using System.Linq;

internal abstract class FineTuningAssistantAggregateTrimmerAction : FineTuningAssistantSimpleTrimmerAction
{
    protected FineTuningAssistantAggregateTrimmerAction(string id, int delta, string actionType, IEnumerable<FineTuningAssistantSimpleTrimmerAction> simpleActions, ITrimmerValueOrderService trimmerValueOrderService)
        : base(id, delta, actionType, trimmerValueOrderService)
    {
        this.SimpleActions = simpleActions;
    }

    /// <summary>
    /// In every subclass shown this is a yield iterator, so each enumeration creates fresh action
    /// objects and no state set on one lookup survives to the next.
    /// </summary>
    protected IEnumerable<FineTuningAssistantSimpleTrimmerAction> SimpleActions { get; }

    internal override SolutionInformation GetDelta()
    {
        // TrimmerInformation must be set before this call, because Count on a null sequence
        // throws.
        var trimmerRangeSolutions = new List<TrimmerRangeSolution>(this.TrimmerInformation.Count());

        var trimmerRangeAggregateInformation
            = new TrimmerRangeAggregateInformation { SolutionId = this.Id, Description = this.Description };

        foreach (var trimmerInformation in this.TrimmerInformation)
        {
            // Prevention causes are turned into strings per side, and a missing cause or side
            // becomes an empty string instead of null.
            trimmerRangeSolutions.Add(new TrimmerRangeSolution
            {
                TrimmerName = trimmerInformation.TrimmerName,
                PossibleValues = trimmerInformation.PossibleValues,
                EndTrimmerValue = trimmerInformation.AppliedDelta,
                CurrentTrimmerValue = trimmerInformation.CurrentSetting,
                Delta = this.Delta,
                TrimmerPreventionCause = new Galmeria.Phoenix.Sideable<string>
                {
                    Left = trimmerInformation.TrimmerPreventionCause?.Left?.ToString() ?? string.Empty,
                    Right = trimmerInformation.TrimmerPreventionCause?.Right?.ToString() ?? string.Empty,
                },
            });
        }

        trimmerRangeAggregateInformation.TrimmerRangeSolutions = trimmerRangeSolutions.ToArray();

        return trimmerRangeAggregateInformation;
    }

    internal FineTuningAssistantSimpleTrimmerAction GetAggregatedAction(Type actionType)
    {
        // First throws InvalidOperationException when no contained action is an instance of
        // actionType. IsInstanceOfType also accepts subclasses, so a base type returns the
        // earliest match in yield order.
        return this.SimpleActions.First(actionType.IsInstanceOfType);
    }

    internal override bool IsValueAtLimit(ActionLocators actionLocators, string trimmerValue, string[] possibleValues, string[] disabledValue)
    {
        var simpleTrimmerAction = this.GetAggregatedAction(actionLocators.ActionType);

        // Only a non-aggregate contained action may answer the limit check; an aggregate match is
        // rejected as an argument error.
        if (simpleTrimmerAction is FineTuningAssistantAggregateTrimmerAction)
        {
            throw new ArgumentException("Wrong type of action", nameof(actionLocators));
        }

        return simpleTrimmerAction.IsValueAtLimit(actionLocators, trimmerValue, possibleValues, disabledValue);
    }
}
