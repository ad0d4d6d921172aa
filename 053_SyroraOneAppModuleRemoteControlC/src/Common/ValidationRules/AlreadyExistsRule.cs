/*
 * Validation rule that passes a string only when the held collection does not contain it. The
 * collection is searched again on every call, so items added to it later also count.
 */
using Syrora.OneApp.Lib.UI.Core.Validation;

namespace Syrora.OneApp.Module.RemoteControl.Core.Common.ValidationRules;

public sealed class AlreadyExistsRule : IValidationRule<string>
{
    private readonly IEnumerable<string> _currentSet;

    public AlreadyExistsRule(IEnumerable<string> currentSet, string error)
    {
        _currentSet = currentSet;
        ValidationError = error;
    }

    public string ValidationError { get; }

    public bool Validate(string value)
    {
        return !_currentSet.Contains(value);
    }
}
