namespace Galmeria.Phoenix.BusinessLogic.SessionManager;

/// <summary>
/// The validation result of a client's active office session, compared by value with the validated
/// summary's load result (NoError is the value of <see cref="ValidationResult.NoErrors"/>).
/// </summary>
public enum ActiveSessionValidationResult
{
    NoError = ValidationResult.NoErrors,
}
