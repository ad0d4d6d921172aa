/*
 * Typed validation rule that checks a value and exposes its error message.
 */
namespace Syrora.OneApp.Lib.UI.Core.Validation;

public interface IValidationRule<in T> : IValidationRule
{
    string ValidationError { get; }

    bool Validate(T value);
}
