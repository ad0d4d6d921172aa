/*
 * Small predicates over a discovered device's advertisement data, used to filter scan results by
 * signal strength and by the presence of manufacturer data or a service UUID.
 */
using System.Linq;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.Android.Detection
{
    public static class DeviceDiscoveredEventArgsExtensions
    {
        private const string GalmeriaServiceGuid =
            "0A23AE62-C4C2-43D1-87B1-E8C83839A063";

        internal static bool IsSignalStrengthStrongerThan(
            this IDeviceDiscoveredEventArgs e,
            int signalStrengthThreshold)
        {
            // Strict comparison: Rssi -60 against threshold -70 gives true, while Rssi -70 against
            // -70 gives false.
            return e.Rssi > signalStrengthThreshold;
        }

        /// <summary>
        /// True if any manufacturer data was captured at all, or the service list contains the GALMERIA
        /// service UUID.
        /// </summary>
        internal static bool IsGalmeriaDevice(this IDeviceDiscoveredEventArgs e)
        {
            bool isGalmeriaDevice =
                e.GalmeriaManufacturerData.Match(
                    _ => true,
                    () => false) ||
                e.ListOfServicesUuids.Match(
                    services => services.Contains(GalmeriaServiceGuid),
                    () => false);

            return isGalmeriaDevice;
        }
        
        internal static bool HasNoScanInfo(
            this IDeviceDiscoveredEventArgs e)
        {
            // Looks only at the service list: true when it is absent, even if manufacturer data is
            // present.
            return e.ListOfServicesUuids.Match(
                _ => false,
                () => true);
        }        
    }
}
