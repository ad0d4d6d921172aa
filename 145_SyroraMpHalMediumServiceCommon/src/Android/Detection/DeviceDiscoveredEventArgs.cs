/*
 * An immutable record of one advertisement seen during a scan: the device, its signal strength,
 * and optional manufacturer data and service UUID list wrapped in Alternative, which the extension
 * methods inspect with Match to tell a present value from an absent one.
 */
using System;
using System.Collections.Generic;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.Utils;

namespace Syrora.MpHal.MediumService.Common.Android.Detection
{
    public class DeviceDiscoveredEventArgs : EventArgs, IDeviceDiscoveredEventArgs
    {
        public IBleDevice Device { get; }
        public int Rssi { get; }
        public Alternative<byte[]> GalmeriaManufacturerData { get; }
        public Alternative<IReadOnlyList<string>> ListOfServicesUuids { get; }

        public DeviceDiscoveredEventArgs(
            Alternative<byte[]> galmeriaManufacturerData,
            Alternative<IReadOnlyList<string>> serviceUuids,
            IBleDevice device,
            int rssi)
        {
            GalmeriaManufacturerData = galmeriaManufacturerData;
            ListOfServicesUuids = serviceUuids;
            Device = device;
            Rssi = rssi;
        }
    }
}
