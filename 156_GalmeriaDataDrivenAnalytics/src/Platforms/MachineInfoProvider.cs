/*
 * Gathers four Android identifiers: the secure Android ID, the IMEI or MEID (or the older device
 * id before Android O), the SIM serial number and the subscriber id. Each one is read through
 * SafeExecution, so an exception, such as a refused permission, leaves null in that slot.
 */
using Android.App;
using Android.Provider;
using Android.Telephony;
using Android.OS;
using System;
using Galmeria.DataDriven.Analytics.Telemetry;

namespace Galmeria.DataDriven.Analytics.Platforms
{
    class MachineInfoProvider : IMachineInfoProvider
    {
        public string[] GetInfos()
        {
            // The array always has four entries in this fixed order, and any of them may be null.
            return new string[] { GetAndroidDeviceId(), GetDeviceId(), GetSimSerialNumber(), GetSubscriberId() };
        }

        private static string? GetAndroidDeviceId()
        {
            return SafeExecution(() =>
            {
                return Settings.Secure.GetString(Application.Context.ContentResolver, Settings.Secure.AndroidId);
            });
        }

        private static string? GetDeviceId()
        {
            return SafeExecution(() =>
            {
                if (OperatingSystem.IsAndroidVersionAtLeast((int)BuildVersionCodes.O))
                {
                    // On Android O and later, MEID is used only when IMEI is null.
                    return TelephonyManager!.Imei ?? TelephonyManager.Meid;
                }
                else
                {
                    return TelephonyManager!.DeviceId;
                }
            });
        }

        private static string? GetSimSerialNumber()
        {
            return SafeExecution(() =>
            {
                return TelephonyManager!.SimSerialNumber;
            });
        }

        private static string? GetSubscriberId()
        {
            return SafeExecution(() =>
            {
                return TelephonyManager!.SubscriberId;
            });
        }

        /// <summary>
        /// Looked up on every access. If the service is missing this is null, and the !
        /// dereferences throw inside SafeExecution, which then returns null.
        /// </summary>
        private static TelephonyManager? TelephonyManager => Application.Context.GetSystemService(Application.TelephonyService) as TelephonyManager;

        private static T? SafeExecution<T>(Func<T?> action) where T : class
        {
            try
            {
                return action();
            }
            catch { }
            return null;
        }
    }
}
