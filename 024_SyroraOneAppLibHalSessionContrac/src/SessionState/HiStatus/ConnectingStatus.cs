namespace Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;

/// <summary>
/// Connecting state.
/// </summary>
public sealed class ConnectingStatus : ConnectionStatus
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ConnectingStatus"/> class.
    /// </summary>
    /// <param name="progress">Current step progressed.</param>
    public ConnectingStatus(ConnectingProgress progress = ConnectingProgress.Detecting)
    {
        // Progress is get-only and set only here, so reporting a later step takes a new instance;
        // omitted arguments give Detecting.
        Progress = progress;
    }

    /// <summary>
    /// Gets current progress.
    /// </summary>
    public ConnectingProgress Progress { get; }
}
