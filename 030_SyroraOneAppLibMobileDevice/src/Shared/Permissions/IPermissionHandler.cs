/*
 * Checks or requests a MAUI platform permission chosen by type parameter and returns its status;
 * the type needs a parameterless constructor.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Shared.Permissions;

public interface IPermissionHandler
{
    Task<PermissionStatus> CheckForPermissionAsync<T>() where T : Microsoft.Maui.ApplicationModel.Permissions.BasePlatformPermission, new();

    Task<PermissionStatus> RequestPermissionAsync<T>() where T : Microsoft.Maui.ApplicationModel.Permissions.BasePlatformPermission, new();
}
