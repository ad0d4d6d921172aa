/*
 * Checks and requests the camera permission through the injected permission handler, reducing each
 * permission status to a bool that is true only for Granted.
 */
using Syrora.OneApp.Lib.MobileDevice.Contracts.AudioVideo;
using Microsoft.Maui.ApplicationModel;
using System;
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.MobileDevice.Shared.AudioVideo
{
    public sealed class CameraInfo : ICameraInfo
    {
        private readonly Permissions.IPermissionHandler _permissionHandler;
        public CameraInfo(Permissions.IPermissionHandler permissionHandler)
        {
            _permissionHandler = permissionHandler;
        }

        public async Task<bool> IsPermissionGranted()
        {
            var status = await _permissionHandler.CheckForPermissionAsync<Microsoft.Maui.ApplicationModel.Permissions.Camera>();
            return status == PermissionStatus.Granted;
        }

        public async Task<bool> RequestPermission()
        {
            var status = await _permissionHandler.RequestPermissionAsync<Microsoft.Maui.ApplicationModel.Permissions.Camera>();
            return status == PermissionStatus.Granted;
        }
    }
}
