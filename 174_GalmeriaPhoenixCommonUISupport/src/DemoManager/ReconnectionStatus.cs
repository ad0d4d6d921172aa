namespace Galmeria.Phoenix.CommonUI.Support.DemoManager
{
    /// <summary>
    /// NotStarted is 0, the default.
    /// </summary>
    public enum ReconnectionStatus
    {
        NotStarted,
        Reconnecting,
        Connected,
        NotConnected,
        // DemoFlexWizardViewModelBase: a reconnected side whose serial matches the one before the update, or not (own values)
        Match,
        KeepedFirmwareVersionSerialsDidntMatch
    }
}
