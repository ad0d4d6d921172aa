using Microsoft.Maui.ApplicationModel;
using System.Collections.Generic;

namespace Syrora.OneApp.Lib.MobileDevice.Android.Notifications
{
    /// <summary>
    /// MAUI permission wrapper for POST_NOTIFICATIONS, requested at runtime.
    /// </summary>
    public sealed class PostNotificationsPermission : Permissions.BasePlatformPermission
    {
        public static string NotificationPermissionName = "android.permission.POST_NOTIFICATIONS";

#if ANDROID
        public override (string androidPermission, bool isRuntime)[] RequiredPermissions => new List<(string androidPermission, bool isRuntime)>
        {
          (NotificationPermissionName, true)
        }.ToArray();
#endif
    }
}
