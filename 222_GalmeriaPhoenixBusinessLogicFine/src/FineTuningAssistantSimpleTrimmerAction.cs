/*
 * Base for actions that move one trimmer a fixed number of steps along an ordered list of values.
 * Possible values are first sorted by priorities that the order service returns for ActionType.
 * The step is then counted only among values that are not disabled. An empty result means the step
 * leaves the allowed range, which IsValueAtLimit reports as a limit.
 */
namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;

using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix;

internal abstract class FineTuningAssistantSimpleTrimmerAction : FineTuningAssistantAction
{
    protected readonly ITrimmerValueOrderService trimmerValueOrderService;

    protected FineTuningAssistantSimpleTrimmerAction(string id, int delta, string actionType, ITrimmerValueOrderService trimmerValueOrderService)
        : base(id, actionType)
    {
        this.trimmerValueOrderService = trimmerValueOrderService;
        this.Delta = delta;
        this.ServiceName = "TrimmerService";
    }

    internal int Delta { get; }

    internal override SolutionInformation GetDelta()
    {
        // Single throws unless exactly one trimmer is attached; aggregate actions override this
        // report for the case of several trimmers.
        var trimmerInformation = this.TrimmerInformation.Single();

        return new TrimmerRangeSolution
        {
            PossibleValues = trimmerInformation.PossibleValues,
            EndTrimmerValue = trimmerInformation.AppliedDelta,
            CurrentTrimmerValue = trimmerInformation.CurrentSetting,
            TrimmerName = trimmerInformation.TrimmerName,
            SolutionId = this.Id,
            Delta = this.Delta,
            Description = this.Description,
            TrimmerPreventionCause = new()
            {
                Left = trimmerInformation.TrimmerPreventionCause?.Left?.ToString() ?? string.Empty,
                Right = trimmerInformation.TrimmerPreventionCause?.Right?.ToString() ?? string.Empty,
            },
        };
    }

    internal string[] GetSortedPossibleValues(string[] possibleValues)
    {
        var unsortedValues = new List<(int orderOfPriority, string value)>();
        // Every possible value must appear in the configured order, or an ArgumentException names
        // the missing value. Example: order {Low:0, Mid:1, High:2} and input [High, Low] give
        // [Low, High].
        var orderedValues = this.trimmerValueOrderService.GetTrimmerValuesOrder(this.ActionType);

        foreach (var possibleValue in possibleValues)
        {
            if (orderedValues.TryGetValue(possibleValue, out var orderOfPriority))
            {
                unsortedValues.Add((item1: orderOfPriority, item2: possibleValue));
                continue;
            }

            throw new ArgumentException(
                "Component configuration document with ordered values does not contain "
                                        + possibleValue,
                nameof(possibleValues));
        }

        var sortedValues = unsortedValues
            .OrderBy(i => i.orderOfPriority)
            .Select(v => v.value)
            .ToArray();

        return sortedValues;
    }

    internal string CalculateTrimmerOffset(string value, string[] possibleValues, string[] disabledValues)
    {
        var delta = this.Delta;
        // Indices are assigned after disabled values are removed, so a step skips them. Example:
        // [A,B,C,D] with B disabled gives A=0, C=1, D=2. From A with Delta 1 the result is C, and
        // from D with Delta 1 it is empty.
        var allowedValuesWithIndex = possibleValues
            .Except(disabledValues ?? Enumerable.Empty<string>())
            .Select((val, idx) => new { Index = idx, Value = val })
            .ToDictionary(v => v.Value);

        if (!allowedValuesWithIndex.Any())
        {
            return string.Empty;
        }

        // A current value that is disabled or not in the list throws KeyNotFoundException.
        var currentIndex = allowedValuesWithIndex[value].Index;
        var destinationIndex = currentIndex + delta;

        // An out-of-range destination yields a default pair whose Key is null, which then leads to
        // the empty-string return.
        var offsetValue = allowedValuesWithIndex.SingleOrDefault(allowed => allowed.Value.Index == destinationIndex).Key;

        if (!string.IsNullOrEmpty(offsetValue))
        {
            return offsetValue;
        }

        return string.Empty;
    }

    internal virtual bool IsValueAtLimit(ActionLocators actionLocators, string trimmerValue, string[] possibleValues, string[] disabledValue)
    {
        var sortedValues = this.GetSortedPossibleValues(possibleValues);
        return string.IsNullOrEmpty(this.CalculateTrimmerOffset(trimmerValue, sortedValues, disabledValue));
    }
}
