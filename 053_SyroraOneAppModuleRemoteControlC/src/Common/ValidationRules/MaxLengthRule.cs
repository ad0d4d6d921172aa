/*
 * Validation rule that passes strings no longer than a set length, so a limit of 5 accepts "abcde"
 * but rejects "abcdef". Null fails, because the lifted comparison with a null length is false.
 */
using Syrora.OneApp.Lib.UI.Core.Validation;

namespace Syrora.OneApp.Module.RemoteControl.Core.Common.ValidationRules;

public sealed class MaxLengthRule : IValidationRule<string>
{
    private readonly int _maxLength;

    public MaxLengthRule(int maxLength, string error)
    {
        _maxLength = maxLength;
        ValidationError = error;
    }

    public string ValidationError { get; }

    public bool Validate(string value)
    {
        return value?.Length <= _maxLength;
    }
}
