/*
 * Validation rule that fails null, empty and whitespace-only strings such as "  ", passes any
 * other, and exposes its fixed error text.
 */
using Syrora.OneApp.Lib.UI.Core.Validation;

namespace Syrora.OneApp.Module.RemoteControl.Core.Common.ValidationRules;

public sealed class NotEmptyRule : IValidationRule<string>
{
    public NotEmptyRule(string error)
    {
        ValidationError = error;
    }

    public string ValidationError { get; }

    public bool Validate(string value)
    {
        return !string.IsNullOrWhiteSpace(value);
    }
}
