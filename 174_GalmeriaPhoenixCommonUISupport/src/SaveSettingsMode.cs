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
    PatientChange = 4,
    // 179's SaveSettingsModule registers its before-client-step and before-client-switch dialogs by these names; 179's
    // SaveSettingsViewModel: a save asked for by the office (it replies ShouldDisconnect) and at power off (modes of their own)
    BeforeClientStepOperation = BeforeClientStep,
    BeforeClientSwitch = BeforeSwitchClient,
    Office = 5,
    PowerOff = 6
}
