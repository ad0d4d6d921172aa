namespace Syrora.OneApp.Lib.UI.VisualLayer
{
#if ANDROID
    using global::Android.Runtime;
    using global::Android.Views;
#endif
    using Microsoft.Maui;
    using Microsoft.Maui.ApplicationModel;

    public static class ScreenInfo
    {
        /// <summary>
        /// Computed once at type initialisation; if no activity exists yet it stays 0.
        /// </summary>
        private static int StatusBarHeight = GetStatusBarHeight();

        /// <summary>
        /// Returns the height in device-independent units, truncated, or 0 without an activity,
        /// resources or the resource.
        /// </summary>
        public static int GetStatusBarHeight()
        {
            var result = 0;
#if ANDROID
            if (Platform.CurrentActivity?.Resources != null)
            {
                var resourceId = Platform.CurrentActivity.Resources.GetIdentifier("status_bar_height", "dimen", "android");
                if (resourceId > 0 && Platform.CurrentActivity.Resources.DisplayMetrics != null)
                {
                    var physicalPixels = Platform.CurrentActivity.Resources.GetDimensionPixelSize(resourceId);
                    // Example: 72 physical pixels at density 3.0 gives 24.
                    var dpHeight = physicalPixels / Platform.CurrentActivity.Resources.DisplayMetrics.Density;
                    result = (int) dpHeight;
                }
            }
#endif
            return result;
        }

        /// <summary>
        /// Result is cached by BottomNavType, so later changes to the navigation mode are not
        /// picked up.
        /// </summary>
        private static SystemNavigationType CheckNativeNavigationType()
        {
#if !ANDROID
            // No Android activity or resources: the documented fallback.
            return SystemNavigationType.NavigationBar;
#else
            var hasBackKey = KeyCharacterMap.DeviceHasKey(Keycode.Back);
            var hasHomeKey = KeyCharacterMap.DeviceHasKey(Keycode.Home);
#pragma warning disable CA1416
            var hasMenuKey = ViewConfiguration.Get(global::Android.App.Application.Context)?.HasPermanentMenuKey ?? false;
#pragma warning restore CA1416

            // some emulators, e.g. Android 10 QEMU, return false when calling DeviceHasKey, but then on pressing 
            // back / home / menu keys add new buttons on the screen, so use these checks as a first test
            if (hasBackKey && hasHomeKey && hasMenuKey)
                return SystemNavigationType.PhysicalButtons;

            var resources = Platform.CurrentActivity?.Resources;
            if (resources == null)
            {
                return SystemNavigationType.NavigationBar;
            }

            // Android system resource; value 2 means gesture navigation, 0 and 1 button bars.
            // Missing or unknown values fall back to NavigationBar.
            var resourceId = resources.GetIdentifier("config_navBarInteractionMode", "integer", "android");
            if (resourceId <= 0)
            {
                return SystemNavigationType.NavigationBar;
            }

            var result = resources.GetInteger(resourceId);
            return result switch
            {
                2 => SystemNavigationType.GestureNavigation,
                1 => SystemNavigationType.NavigationBar,
                0 => SystemNavigationType.NavigationBar,
                _ => SystemNavigationType.NavigationBar
            };
#endif
        }

        private static readonly Lazy<SystemNavigationType> BottomNavType = new Lazy<SystemNavigationType>(CheckNativeNavigationType);

        public static SystemNavigationType GetNavigationType()
        {
            return BottomNavType.Value;
        }

        public static Thickness GetSafeArea()
        {
            return new Thickness(0, 0, 0, 0);
        }

        /// <summary>
        /// Unlike GetStatusBarHeight's cached field, this reads the current value each call.
        /// </summary>
        public static Thickness GetSafeAreaForFullScreen()
        {
            return new Thickness(0, GetStatusBarHeight(), 0, 0);
        }

        public static bool HasNotch()
        {
#if ANDROID
#pragma warning disable CA1416 // Validate platform compatibility

            // Display cutout insets exist from API 28; earlier versions always report no notch.
            if (OperatingSystem.IsAndroidVersionAtLeast(28))
            {
                var displayCutout = Platform.CurrentActivity?.Window?.DecorView?.RootWindowInsets?.DisplayCutout;
                return displayCutout != null && displayCutout.SafeInsetTop > 0;
            }
#pragma warning restore CA1416 // Validate platform compatibility
#endif
            return false;
        }
    }
}
