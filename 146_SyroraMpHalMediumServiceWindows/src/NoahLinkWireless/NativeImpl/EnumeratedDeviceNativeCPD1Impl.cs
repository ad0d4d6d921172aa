/*
 * Adapts a device object from the first-generation Nibelung CPD library to
 * IEnumeratedDeviceWrapper. Shared upgrade code can then read the firmware version, serial number
 * and electronic label, and run a firmware update, without touching that library. Each member
 * reads through DeviceInfo at the moment it is called, so the values follow the library object
 * rather than a snapshot.
 */
using Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;
using Nibelung.CPD;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService.Windows.NoahLinkWireless.NativeImpl
{
    internal class EnumeratedDeviceNativeCPD1Impl : IEnumeratedDeviceWrapper
    {
        private readonly IEnumeratedDevice enumeratedDevice;

        public EnumeratedDeviceNativeCPD1Impl(IEnumeratedDevice enumeratedDevice)
        {
            // A null device is rejected here, so later reads can come back null only because
            // DeviceInfo or one of its members is missing.
            this.enumeratedDevice = enumeratedDevice ?? throw new ArgumentNullException(nameof(enumeratedDevice));
        }

        public Version FirmwareVersionNumber => enumeratedDevice?.DeviceInfo?.FirmwareVersionNumber;

        public string SerialNumber => enumeratedDevice?.DeviceInfo?.SerialNumber;

        /// <summary>
        /// Returns a copied array only when the library reports the label as available; a false
        /// flag or a missing DeviceInfo both give null.
        /// </summary>
        public string[] ElectronicLabel => enumeratedDevice?.DeviceInfo?.IsElectronicLabelAvailable == true
                                                    ? enumeratedDevice?.DeviceInfo?.ElectronicLabel?.ToArray()
                                                    : null;

        /// <summary>
        /// The library update is a plain call with a progress callback, so the task handed back is
        /// already complete once DoUpdate returns. When Firmware is null, nothing runs and the task
        /// is still complete.
        /// </summary>
        public Task DoUpdateFirmwareAsync(string updateFile, UpdateUpgradeStatusCallbackWrapper updateUpgradeStatus)
        {
            enumeratedDevice?.DeviceInfo?.Firmware?.DoUpdate(updateFile, new UpdateProgressCallback((percentage, code) =>
                                                                                                               {
                                                                                                                   updateUpgradeStatus.Invoke(percentage, code);
                                                                                                               }));
            return Task.CompletedTask;
        }

        public bool ShouldUpdateFirmwareTo(string updateFile)
        {
            // A missing Firmware gives false, so the upgrade flow treats the file as not needed
            // for this device.
            return enumeratedDevice?.DeviceInfo?.Firmware != null && enumeratedDevice.DeviceInfo.Firmware.ShouldUpdateTo(updateFile);
        }
    }
}
