namespace Galmeria.Phoenix.CommonUI.FirmwareUpgrade;

/// <summary>
/// Describes the various states of an instrument connection.
/// </summary>
public enum ConnectionState
{
    /// <summary>
    /// Instrument is not connected to firmware updater threads.
    /// </summary>
    NotConnected,
    /// <summary>
    /// Instrument is idle and can be used for FWU.
    /// </summary>
    Connected,
    /// <summary>
    /// Instrument communication is busy, can not be used for FWU.
    /// </summary>
    Busy,
    // The names the firmware-upgrade tab header is set and read with (174 HiFirmwareUpgradeViewModelBase, DemoFlexWizardViewModelBase, 179 HiFirmwareUpgradeWizardViewModel)
    Disconnected = NotConnected,
    InProgress = Busy,
    AllOff = NotConnected
}
