namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// Cancel keeps the choice from going through.
/// </summary>
public enum ReprescribeSettingsConfirmationResult
{
    Represcribe,

    KeepSettings,

    Cancel,
    // 179's in-situ audiometry view model stops closing on this answer (own value)
    GoToHomeView
}
