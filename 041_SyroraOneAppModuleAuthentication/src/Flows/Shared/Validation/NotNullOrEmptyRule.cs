/*
 * Rule that passes only for a non-null string containing at least one non-whitespace character;
 * null, empty and whitespace-only values fail.
 */
using Syrora.OneApp.Lib.UI.Core.Validation;

namespace Syrora.OneApp.Module.Authentication.Core.Flows.Shared.Validation;

public class NotNullOrEmptyRule : IValidationRule<string>
{
    public NotNullOrEmptyRule(string validationError) => ValidationError = validationError;

    public string ValidationError { get; }

    public bool Validate(string? value)
    {
        if (value is { } validatableString)
            return !string.IsNullOrWhiteSpace(validatableString);

        return false;
    }
}
