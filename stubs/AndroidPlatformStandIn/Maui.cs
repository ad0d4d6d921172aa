// Stand-in for the Android platform APIs: MAUI's Android platform entry points (the app context, the current activity)
// and MAUI's device info as Android gives it (from the phone's build), which MAUI's net10.0 build does not hold.
using System;
using Microsoft.Maui.Devices;

namespace Microsoft.Maui.ApplicationModel
{
    /// <summary>
    /// The app's Android context and its current (foreground) activity, as MAUI's Android platform gives them on its
    /// Platform class (MAUI's net10.0 build has the class without them).
    /// </summary>
    public static class AndroidPlatformExtensions
    {
        private static Android.App.Activity _currentActivity;

        extension(Platform)
        {
            public static Android.Content.Context AppContext => Android.App.Application.Context;

            public static Android.App.Activity CurrentActivity
            {
                get => _currentActivity;
                set => _currentActivity = value;
            }
        }
    }
}

namespace AndroidPlatformStandIn
{
    /// <summary>MAUI's device info on Android: the phone's build.</summary>
    internal sealed class AndroidDeviceInfo : IDeviceInfo
    {
        public string Model => Android.OS.Build.Model;

        public string Manufacturer => Android.OS.Build.Manufacturer;

        public string Name => Android.OS.Build.Model;

        public string VersionString => Android.OS.Build.VERSION.Release;

        public Version Version => Version.TryParse(VersionString, out var version) ? version
            : int.TryParse(VersionString, out var major) ? new Version(major, 0) : new Version(0, 0);

        public DevicePlatform Platform => DevicePlatform.Android;

        public DeviceIdiom Idiom => DeviceIdiom.Phone;

        public DeviceType DeviceType => DeviceType.Physical;
    }
}
