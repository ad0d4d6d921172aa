namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// Correct means the template passed validation.
/// </summary>
public enum PrintTemplateValidationResult
{
    Correct,

    TemplateNameNotFilled,

    TemplateNameAlreadyExists,

    // 179 PrintTemplateEditorViewModel saves and closes on it (the passed validation)
    Ok = Correct
}
