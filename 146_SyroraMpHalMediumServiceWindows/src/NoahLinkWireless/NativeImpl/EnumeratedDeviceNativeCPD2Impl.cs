/*
 * Adapts a second-generation Nibelung CPD device to IEnumeratedDeviceWrapper. Device information
 * has to be fetched asynchronously here, so the constructor starts that fetch and exposes it as
 * Initialization. Every property and method reads the cached DeviceInfo, which stays null until
 * that task has finished. Awaiting Initialization first is what makes the values below available.
 */
using Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;
using Nibelung2.CPD;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService.Windows.NoahLinkWireless.NativeImpl
{
    internal class EnumeratedDeviceNativeCPD2Impl : IEnumeratedDeviceWrapper, IAsyncInitialization
    {
        private readonly IEnumeratedDevice enumeratedDevice;
        /// <summary>
        /// Set once by InitializeAsync. If the fetch fails it stays null, and the failure shows up
        /// only through the Initialization task.
        /// </summary>
        private IDeviceInfo DeviceInfo { get; set; }

        public Task Initialization { get; }

        public EnumeratedDeviceNativeCPD2Impl(IEnumeratedDevice enumeratedDevice)
        {
            this.enumeratedDevice = enumeratedDevice ?? throw new ArgumentNullException(nameof(enumeratedDevice));

            // Started without awaiting, so construction returns at once while the running fetch is
            // kept in Initialization.
            Initialization = InitializeAsync();
        }

        private async Task InitializeAsync()
        {
            DeviceInfo = await enumeratedDevice.DeviceInfoAsync(CancellationToken.None).ConfigureAwait(false);
        }

        /// <summary>
        /// Reads null until Initialization completes; the same holds for SerialNumber and
        /// ElectronicLabel.
        /// </summary>
        public Version FirmwareVersionNumber => DeviceInfo?.FirmwareVersionNumber;

        public string SerialNumber => DeviceInfo?.SerialNumber;

        /// <summary>
        /// Yields a copied array only when the label is reported available, otherwise null.
        /// </summary>
        public string[] ElectronicLabel => DeviceInfo?.IsElectronicLabelAvailable == true
                                                    ? DeviceInfo?.ElectronicLabel?.ToArray()
                                                    : null;

        /// <summary>
        /// Hands back the library's own update task, with no cancellation offered. The progress
        /// callback forwards each report synchronously and returns a completed task. If DeviceInfo
        /// or Firmware is null, the method returns null rather than a Task.
        /// </summary>
        public Task DoUpdateFirmwareAsync(string updateFile, UpdateUpgradeStatusCallbackWrapper updateUpgradeStatus)
        {
            return DeviceInfo?.Firmware?.DoUpdateAsync(updateFile, new UpdateProgressCallbackAsync((percentage, code, cancellationToken) =>
                                                                                                    {
                                                                                                        updateUpgradeStatus.Invoke(percentage, code);
                                                                                                        return Task.CompletedTask;
                                                                                                    }), CancellationToken.None);
        }

        public bool ShouldUpdateFirmwareTo(string updateFile)
        {
            // False when device information or its Firmware is missing, which includes any call
            // made before Initialization completes.
            return DeviceInfo?.Firmware != null && DeviceInfo.Firmware.ShouldUpdateTo(updateFile);
        }
    }
}
