namespace Syrora.OneApp.Lib.MobileDevice.Contracts.Watch;

/// <summary>
/// Check IsSendingDataAllowed before sending; ActivateSession has to run first.
/// </summary>
public interface IAppleWatchSessionManager
{
    /// <summary>
    /// Gets a value indicating whether the counter part i.e. Apple Watch App is completely installed on the user's iOS device
    /// (is available for the user).
    /// </summary>
    bool IsSendingDataAllowed { get; }

    /// <summary>
    /// Try to activate WCSession singleton
    /// </summary>
    void ActivateSession();

    /// <summary>
    /// Check's that Apple Watch is connected to the current phone.
    /// </summary>
    Task<bool> HasAppleWatchConnectedAsync();
}
