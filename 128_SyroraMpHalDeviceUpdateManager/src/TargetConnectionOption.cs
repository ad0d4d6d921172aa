namespace Syrora.MpHal.DeviceUpdateManager;

/// <summary>
///     Specifies the target connection once the update process is completed
/// </summary>
public enum TargetConnectionOption
{
    /// <summary>
    ///     Terminates the Update Session and Updater Connection
    /// </summary>
    Disconnect = 0,

    /// <summary>
    ///     Updater will return to the SOPI transport once completing the update process
    /// </summary>
    KeepSopiSession = 1,

    /// <summary>
    ///     Updater will proceed to the DISCONNECTED-state once completing the update process
    /// </summary>
    KeepUtlConnection = 2,
    None,
    WithSopi,
    ReconnectToHi = 5
}
