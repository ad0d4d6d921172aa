namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// Tells which action the settings are saved before.
/// </summary>
public enum SaveSettingsMode
{
    BeforeQuit,

    BeforeClientStep,

    BeforeSwitchClient,
    Disconnect = 3,
    PatientChange = 4
}
