/*
 * Holds a trimmer's name together with its current value, target value, possible values and
 * read-only flag, each kept per side, for describing a simple fine-tuning action.
 */
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;

internal class SimpleActionInformation
{
    internal string? TrimmerName { get; set; }
    internal Sideable<string>? CurrentValue { get; set; }
    internal Sideable<string>? ToValue { get; set; }
    internal Sideable<string[]>? PossibleValues { get; set; }
    internal Sideable<bool>? IsReadOnly { get; set; }


    /// <summary>
    /// Creates each Sideable on first use and then assigns only the given side, so one call for
    /// Left and one for Right fill both. TrimmerName is overwritten on each call, so the last
    /// call's name is kept.
    /// </summary>
    internal void Assign(StrictSide side, 
        string? trimmerName, 
        string? currentValue, 
        string? toValue, 
        string[] possibleValues,
        bool isReadOnly)
    {
        TrimmerName = trimmerName;
        
        CurrentValue = CurrentValue ?? new Sideable<string>();
        CurrentValue.Assign(side, currentValue);
        
        ToValue = ToValue ?? new Sideable<string>();
        ToValue.Assign(side, toValue);
        
        PossibleValues = PossibleValues ?? new Sideable<string[]>();
        PossibleValues.Assign(side, possibleValues);
        
        IsReadOnly = IsReadOnly ?? new Sideable<bool>();
        IsReadOnly.Assign(side, isReadOnly);
    }
}
