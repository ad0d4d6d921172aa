namespace Syrora.OneApp.Lib.MobileDevice.Contracts.KeepAppAlive;

/// <summary>
/// Flag controlling whether the app should keep itself reachable.
/// </summary>
public interface IKeepAppAliveManager
{
    /// <summary>
    ///     This property decides if we should keep app reachable.
    /// </summary>
    bool Enabled { get; }

    /// <summary>
    /// Modify the current flag value
    /// </summary>
    /// <param name="enabled"><see cref="Enabled"/>.</param>
    public void SetEnabled(bool enabled);
}
