/*
 * Microphone permission contract that combines an observable permission stream with asynchronous
 * check and request methods.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Contracts.AudioVideo;

public interface IMicrophoneInfo
{
    IObservable<bool> PermissionGranted { get; }
    Task<bool> IsPermissionGranted();
    Task<bool> RequestPermission();
    Task<bool> RequestPermissionIfNeeded();
}
