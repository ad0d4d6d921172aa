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
    // h12ad: 179 SaveSettingsModule/SaveSettingsViewModel's names: the client step and switch; Office: the office's disconnect request (the
    // view model answers it with ReplyShouldDisconnect, as 181 does for Disconnect); PowerOff: the power-off quit (own value; not iterated)
    BeforeClientStepOperation = BeforeClientStep,
    BeforeClientSwitch = BeforeSwitchClient,
    Office = Disconnect,
    PowerOff = 5
}
