/*
 * Loose email check: the value must contain exactly one '@' with non-blank text on each side.
 */
using Syrora.OneApp.Lib.UI.Core.Validation;
using System.Linq;

namespace Syrora.OneApp.Module.Authentication.Core.Flows.Shared.Validation;

public class EmailRule : IValidationRule<string>
{
    public EmailRule(string validationError) => ValidationError = validationError;

    public string ValidationError { get; }

    public bool Validate(string? value)
    {
        if (value == null)
            return false;

        var splitMail = value.Split('@');
        // "a@b" passes. "a@b@c" splits into three parts and fails, and " @b" fails because one
        // part is blank.
        return splitMail.Length == 2 && splitMail.All(x => x.Trim().Length > 0);
    }
}
