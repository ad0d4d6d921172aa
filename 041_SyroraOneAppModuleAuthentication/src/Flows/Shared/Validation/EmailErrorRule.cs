/*
 * Validation rule that fails once when an externally set CreateAccountFlowResult has a message in
 * its dictionary.
 */
using Syrora.OneApp.Lib.UI.Core.Validation;
using Syrora.OneApp.Module.Authentication.Core.Flows.SignUp.Models;
using System.Collections.Generic;

namespace Syrora.OneApp.Module.Authentication.Core.Flows.Shared.Validation;

public class EmailErrorRule : IValidationRule<string>
{
    private readonly Dictionary<CreateAccountFlowResult, string> _errorDictionary;

    public EmailErrorRule(Dictionary<CreateAccountFlowResult, string> errorDictionary)
    {
        _errorDictionary = errorDictionary;
        ValidationError = string.Empty;
    }

    public string ValidationError { get; private set; }

    public CreateAccountFlowResult? Result { get; set; }

    public bool Validate(string? value)
    {
        // No pending result means pass.
        if (Result == null)
            return true;

        if (_errorDictionary.TryGetValue(Result.Value, out var error))
        {
            ValidationError = error;
            // Result is cleared on both paths, so a mapped result fails only the next Validate
            // call. For example, InvalidEmail fails once and the following call passes.
            Result = null;
            return false;
        }

        Result = null;
        return true;
    }
}
