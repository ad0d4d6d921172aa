namespace Galmeria.Phoenix.CommonUI.Preferences;

/// <summary>
/// Interface which provides a regrettable behaviour (i.e. undo'ing a change made).
/// </summary>
public interface IRegrettable
{
    /// <summary>
    /// Cancels the changes.
    /// </summary>
    void Cancel();

    /// <summary>
    /// Triggered when Cancel operation is completed.
    /// </summary>
    event EventHandler CancelCompleted;
}
