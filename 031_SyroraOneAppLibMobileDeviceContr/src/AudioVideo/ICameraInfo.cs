/*
 * Asynchronous contract for checking camera permission and for requesting it from the user.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Contracts.AudioVideo;

public interface ICameraInfo
{
    Task<bool> IsPermissionGranted();
    Task<bool> RequestPermission();
}
