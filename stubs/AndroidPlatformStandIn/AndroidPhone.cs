// Stand-in for the Android platform APIs: the phone the app runs on, set up as Android starts an app (its application
// context with the phone's system services, its activity in the foreground, MAUI's device info from the phone's build).
using System.Reflection;
using Android.App;
using Android.App.Usage;
using Android.Bluetooth;
using Android.Content;
using Android.Locations;
using Android.Net;
using Microsoft.Maui.ApplicationModel;

namespace AndroidPlatformStandIn
{
    public static class AndroidPhone
    {
        /// <summary>Starts the app <paramref name="packageName"/> on a new stand-in phone; gives its application.</summary>
        public static Application Install(string packageName)
        {
            var application = new Application(packageName);
            application.SystemServices[Context.BluetoothService] = new BluetoothManager(new BluetoothAdapter());
            application.SystemServices[Context.NotificationService] = new NotificationManager();
            application.SystemServices[Context.LocationService] = new LocationManager();
            application.SystemServices[Context.ConnectivityService] = new ConnectivityManager();
            application.SystemServices["usagestats"] = new UsageStatsManager();
            Application.Context = application;
            Platform.CurrentActivity = new Activity(application);
            typeof(Microsoft.Maui.Devices.DeviceInfo).GetMethod("SetCurrent", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)!
                .Invoke(null, new object[] { new AndroidDeviceInfo() });
            return application;
        }

        /// <summary>The app's application context on the phone.</summary>
        public static Application Application => (Application)Android.App.Application.Context;

        /// <summary>A system service of the phone.</summary>
        public static T Service<T>(string name) where T : Java.Lang.Object => (T)Application.GetSystemService(name);
    }
}
