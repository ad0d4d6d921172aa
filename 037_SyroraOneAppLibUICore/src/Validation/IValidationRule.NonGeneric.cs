namespace Syrora.OneApp.Lib.UI.Core.Validation;

/// <summary>
/// Any validation rule, whatever it validates; rules of one type count as the same rule.
/// </summary>
public interface IValidationRule
{
}
