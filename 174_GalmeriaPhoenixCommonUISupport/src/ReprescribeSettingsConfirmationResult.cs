namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// Cancel keeps the choice from going through.
/// </summary>
public enum ReprescribeSettingsConfirmationResult
{
    Represcribe,

    KeepSettings,

    Cancel
}
