/*
 * Rule that ignores the input value and checks an externally set ResultsCount, clearing it on
 * every call.
 */
using Syrora.OneApp.Lib.UI.Core.Validation;

namespace Syrora.OneApp.Module.Authentication.Core.Flows.Shared.Validation;

public class ResultsCountRule : IValidationRule<string>
{
    public ResultsCountRule(string validationError) => ValidationError = validationError;

    public string ValidationError { get; }

    public int? ResultsCount { get; set; }

    public bool Validate(string? value)
    {
        var numberOfResults = ResultsCount;
        ResultsCount = null;
        // A null count compares false and so passes. A count of 0 or -1 fails, and 3 passes.
        return !(numberOfResults <= 0);
    }
}
