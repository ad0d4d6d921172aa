namespace Syrora.OneApp.Lib.MobileDevice.Contracts.RemoteMicrophone;

/// <summary>
/// Calls other than IsSupported only make sense where IsSupported returns true.
/// </summary>
public interface IRemoteMicrophoneManager
{
    /// <summary>
    ///     Determines if remote microphone manager is supported on current platform.
    /// </summary>
    bool IsSupported();

    /// <summary>
    ///     Returns whether the remote microphone is currently active.
    /// </summary>
    bool IsActive { get; }

    /// <summary>
    ///     Displays the system UI to pick a route to active output device.
    /// </summary>
    /// <returns>
    ///     Whether the UI was successfully displayed.
    /// </returns>
    Task<bool> PickRoute();

    /// <summary>
    ///     Starts the remote microphone, if not already started.
    /// </summary>
    /// <returns>
    ///     A <c>RemoteMicError</c> if the microphone could not be started or <c>null</c>
    ///     if the microphone was started successfully.
    /// </returns>
    Task<RemoteMicError?> Start();

    /// <summary>
    ///     Stops the remote microphone, if not already stopped.
    /// </summary>
    /// <returns>Whether or not the microphone was stopped, or <c>false</c> if the microphone was previously stopped.</returns>
    bool Stop();

    /// <summary>
    ///     Observes all state changes to remote microphone.
    /// </summary>
    IObservable<RemoteMicrophoneState> StateChangedObservable { get; }
}
