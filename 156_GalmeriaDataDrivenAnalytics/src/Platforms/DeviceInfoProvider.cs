/*
 * Reports Android device facts for telemetry by reading MAUI DeviceInfo, DeviceDisplay and
 * Connectivity in property getters, so every access reads the values again. The display getters
 * build their result synchronously into an already completed task and then read it with Result. A
 * failure while reading the display therefore comes out of the property as an AggregateException.
 * Memory and processor are fixed at 0 and an empty string.
 */
using Android.App;
using Android.Provider;
using Android.Telephony;
using Android.OS;
using System;
using Galmeria.DataDriven.Analytics.Platforms;
using Galmeria.DataDriven.Analytics.Telemetry;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using System.Threading.Tasks;

namespace Galmeria.DataDriven.Analytics.Platforms
{
    class DeviceInfoProvider : IDeviceInfoProvider
    {
        public string OSFullName => $"{DeviceInfo.Platform} {DeviceInfo.VersionString} {Build.Id}";

        public ulong TotalPhysicalMemory => 0;

        public string Processor => string.Empty;

        public string DeviceModelName => DeviceInfo.Model;

        public string DeviceIdiom => DeviceInfo.Idiom.ToString();

        public string DeviceManufacturer => DeviceInfo.Manufacturer;

        public string DeviceType => DeviceInfo.DeviceType.ToString();

        public string UplinkType
        {
            get
            {
                try
                {
                    // Joins the connection profile names with ';'. For example, WiFi plus Cellular
                    // gives "WiFi;Cellular", and no profiles gives an empty string.
                    return string.Join(';', Connectivity.ConnectionProfiles);
                }
                catch (PermissionException) { }

                // Only a PermissionException is turned into an empty string; any other exception
                // reaches the caller.
                return string.Empty;
            }
        }

        public string DevicePlatform => "android";

        /// <summary>
        /// Result does not block here because GetScreenResolution completes its task before
        /// returning it.
        /// </summary>
        public ScreenInfo ScreenResolution => GetScreenResolution().Result;

        public MainDisplay MainDisplay => GetMainDisplay().Result;

        private static Task<MainDisplay> GetMainDisplay()
        {
            var tcs = new TaskCompletionSource<MainDisplay>();

            var mainDsiplay = new MainDisplay();

            try
            {
                mainDsiplay.Orientation = DeviceDisplay.MainDisplayInfo.Orientation.ToString();
                // Invariant culture keeps a density such as 2.75 as "2.75" rather than "2,75" on
                // comma-decimal locales, so the text is the same on every device.
                mainDsiplay.Density = DeviceDisplay.MainDisplayInfo.Density.ToString(System.Globalization.CultureInfo.InvariantCulture);
                mainDsiplay.Rotation = DeviceDisplay.MainDisplayInfo.Rotation.ToString();
                mainDsiplay.Width = DeviceDisplay.MainDisplayInfo.Width.ToString(System.Globalization.CultureInfo.InvariantCulture);
                mainDsiplay.Height = DeviceDisplay.MainDisplayInfo.Height.ToString(System.Globalization.CultureInfo.InvariantCulture);
                tcs.SetResult(mainDsiplay);
            }
            catch (Exception ex)
            {
                tcs.SetException(ex);
            }

            return tcs.Task;
        }

        private static Task<ScreenInfo> GetScreenResolution()
        {
            var tcs = new TaskCompletionSource<ScreenInfo>();

            var screenInfo = new ScreenInfo
            {
                X = 0,
                Y = 0
            };

            try
            {
                // The casts to int drop any fractional part of the pixel size, for example 1080.0
                // becomes 1080. X and Y stay 0.
                screenInfo.Width = (int)DeviceDisplay.MainDisplayInfo.Width;
                screenInfo.Height = (int)DeviceDisplay.MainDisplayInfo.Height;
                tcs.SetResult(screenInfo);
            }
            catch (Exception ex)
            {
                tcs.SetException(ex);
            }

            return tcs.Task;
        }
    }
}
