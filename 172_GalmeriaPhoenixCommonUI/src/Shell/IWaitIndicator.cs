namespace Galmeria.Phoenix.CommonUI.Shell;

/// <summary>
/// Provides methods for displaying business logic delays to the user.
/// </summary>
public interface IWaitIndicator
{
    /// <summary>
    /// Starts to dispay the indicator
    /// </summary>
    void Start();

    /// <summary>
    /// Shows the indicator for as long as the returned object lives
    /// </summary>
    IDisposable ShowIndicator();

    /// <summary>
    /// Shows the indicator until interrupted by ClearBusy() call
    /// </summary>
    void SetBusy();

    /// <summary>
    /// Clears the indicator busy state activated by SetBusy call
    /// </summary>
    void ClearBusy();
}
