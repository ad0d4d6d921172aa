namespace Syrora.OneApp.Lib.MobileDevice.Contracts;

/// <summary>
/// Determines whether should check if keyboard is visible or not
/// </summary>
public interface IKeyboardTracker
{
    /// <summary>
    /// Determines if keyboard is visible
    /// </summary>
    bool IsKeyboardVisible { get; }

    /// <summary>
    /// Track keyboard visibility changes
    /// </summary>
    IObservable<bool> KeyboardVisibilityChanges { get; }
}
