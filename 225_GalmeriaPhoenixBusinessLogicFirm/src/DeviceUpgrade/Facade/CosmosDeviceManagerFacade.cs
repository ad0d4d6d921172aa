/*
 * Connects the hardware device manager to firmware upgrade sessions. StartDetecting stores a brand
 * and session id and hooks arrival and removal events. Arrivals are filtered by type name and
 * brand OEM id, read into a CosmosDevice and reported through DeviceAttached; removals are
 * reported by id. UploadFirmware finds an attached device by serial number, wraps its firmware
 * upgrade interface in a FirmwareUpgradeHandler and relays that handler's events, unsubscribing
 * after success or failure. The brand and session id are shared state that StopDetecting clears,
 * and each raised event carries the session id current at that moment.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Galmeria.Cosmos;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.HardwareAbstraction.CosmosDevicesManager;
using EventArgs = System.EventArgs;
using Marshal = System.Runtime.InteropServices.Marshal;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade.Facade
{
    [Export(typeof(ICosmosDeviceManagerFacade), IsSingleton = true)]
    internal class CosmosDeviceManagerFacade : ICosmosDeviceManagerFacade, ILoggable
    {
        private readonly Lazy<ILogging<CosmosDeviceManagerFacade>> logging;
        private readonly ICosmosDevicesManager cosmosDevicesManager;
        private string brandName;
        /// <summary>
        /// Arrivals whose ToString() is not exactly one of these strings are ignored before the
        /// device is opened.
        /// </summary>
        private readonly string[] supportedCosmosTypes = { "Galmeria.Cosmos.EnlilDevice", "Galmeria.Cosmos.LunaDevice" };
        /// <summary>
        /// Null whenever detection is off; StartDetecting sets it together with brandName and
        /// StopDetecting clears both.
        /// </summary>
        internal string deviceUpgradeSessionId;
        public ILogging Logging => logging?.Value;

        [ImportingConstructor]
        public CosmosDeviceManagerFacade(ICosmosDevicesManager cosmosDevicesManager,
                                         [Instance(IsOptional = true)] Lazy<ILogging<CosmosDeviceManagerFacade>> logging = null)
        {
            this.logging = logging;
            this.cosmosDevicesManager = cosmosDevicesManager;
        }

        public event EventHandler<CosmosDeviceAttachedEventArgs> DeviceAttached;
        public event EventHandler<CosmosDeviceDetachedEventArgs> DeviceDetached;
        public event EventHandler<CosmosDeviceUploadFailedEventArgs> UploadFailed;
        public event EventHandler<CosmosDeviceUploadProgressEventArgs> ProgressChanged;
        public event EventHandler<CosmosDeviceUploadSucceededEventArgs> UploadSucceeded;

        public void StartDetecting(string brand, string upgradeSessionId)
        {
            // If either field is still set, a second start is refused, so StopDetecting must run
            // between sessions.
            if (deviceUpgradeSessionId != null || brandName != null)
            {
                throw new InvalidOperationException("Detection already in progress.");
            }
            this.Log().Debug($"Start detecting for cosmos devices. Brand: {brand}");
            brandName = brand;
            deviceUpgradeSessionId = upgradeSessionId;
            // The manager is initialized and both handlers are attached before detection starts.
            cosmosDevicesManager.Initialize();
            cosmosDevicesManager.DeviceArrived += OnDeviceArrived;
            cosmosDevicesManager.DeviceRemoved += OnDeviceRemoved;
            cosmosDevicesManager.StartDetecting();
        }

        public void StopDetecting()
        {
            if (IsDetectionStopped())
            {
                throw new InvalidOperationException("Detection has already stopped.");
            }
            this.Log().Debug("Stop detecting for cosmos devices");
            // Clearing both fields lets StartDetecting run again and makes IsDetectionStopped
            // return true.
            deviceUpgradeSessionId = null;
            brandName = null;
            cosmosDevicesManager.DeviceArrived -= OnDeviceArrived;
            cosmosDevicesManager.DeviceRemoved -= OnDeviceRemoved;
        }

        private void OnDeviceArrived(object sender, Galmeria.Cosmos.EventArgs<ICosmosDevice> deviceArgs)
        {
            var device = deviceArgs.Item;

            if (supportedCosmosTypes.Contains(device.ToString()) == false)
            {
                return;
            }

            try
            {
                // The device must be open before any of the reads below. It is closed again on a
                // brand mismatch or on any failure; an accepted device is left open.
                OpenDevice(device);
                device.GetOemId(out var oemId);

                // brandName is read when the event arrives, so it reflects the brand of the
                // current detection session.
                if (!BrandOemId.IsValid(brandName, oemId))
                {
                    this.Log().Debug($"Incompatible device detected for Brand: {brandName} with OemId: {oemId}");

                    CloseDevice(device);
                    return;
                }
                device.GetProduct(out string product);
                this.Log().Debug($"Cosmos DeviceArrived: Product {product} OEM {oemId}");

                // Enum.Parse throws ArgumentException when the product text is not a
                // CosmosDeviceType name; the catch below then closes the device and logs the
                // error.
                var type = (CosmosDeviceType)Enum.Parse(typeof(CosmosDeviceType), product);

                device.GetUniqueIdentifier(out byte[] uid);

                device.GetSerialNumber(out int serialNumber);
                device.GetFirmwareVersion(out Version version);

                device.GetDeviceTypeInformation(out var deviceType);
                // The failure criteria text is read but not passed on.
                device.GetDeviceSafeModeStatus(out bool isInSaveMode, out string failureCriteria);

                CosmosDevice cosmosDevice = new CosmosDevice(IdToString(uid), serialNumber, version, type, oemId, deviceType, isInSaveMode);
                this.Log().Debug($"Device attached: {cosmosDevice}");

                // Raised inside the try, so an exception from a subscriber is also caught and
                // closes the device.
                DeviceAttached?.Invoke(this, new CosmosDeviceAttachedEventArgs(cosmosDevice, deviceUpgradeSessionId));
            }
            catch (Exception e)
            {
                CloseDevice(device);
                this.Log().Error("Error. Attached device could not be accessed", e);
            }
        }

        private void OnDeviceRemoved(object sender, Galmeria.Cosmos.EventArgs<ICosmosDevice> e)
        {
            // Removals pass no type or brand filter, so every removal the manager reports produces
            // DeviceDetached. The id is read from the removed device's unique identifier.
            var id = GetDeviceId(e.Item);
            DeviceDetached?.Invoke(this, new CosmosDeviceDetachedEventArgs(id, deviceUpgradeSessionId));
            this.Log().Debug("Device removed with Id: " + id);
        }

        private void CloseDevice(ICosmosDevice device)
        {
            // Closing an already closed device is a no-op, so the error paths can call this
            // without checking first.
            if (device.IsOpen == false)
            {
                return;
            }
            this.Log().Debug($"Closing attached device: {device}");
            device.Close();
        }

        private void OpenDevice(ICosmosDevice device)
        {
            // Opening is skipped for a device that is already open, such as one kept open after it
            // was accepted on arrival.
            if (device.IsOpen)
            {
                return;
            }
            this.Log().Debug($"Opening attached device: {device}");
            device.Open();
        }

        private static string GetDeviceId(ICosmosDevice device)
        {
            device.GetUniqueIdentifier(out byte[] id);
            return IdToString(id);
        }

        private ICosmosDevice GetDeviceBySerialNumber(int serialNumber)
        {
            // Each attached device is opened to read its serial number, and the first match is
            // returned. An open or read failure on any device ends the scan with null, even if a
            // later device would match. Devices opened during the scan are not closed here.
            var attachedDevices = cosmosDevicesManager.GetAttachedDevices().ToList();

            foreach (var attachedDevice in attachedDevices)
            {
                var attachedDeviceSerialNumber = -1;
                try
                {
                    OpenDevice(attachedDevice);
                    attachedDevice.GetSerialNumber(out attachedDeviceSerialNumber);
                }
                catch (Exception e)
                {
                    this.Log().Debug("Cannot connect to one of attached devices - message is " + e.Message);
                    return null;
                }

                if (serialNumber == attachedDeviceSerialNumber)
                {
                    return attachedDevice;
                }
            }
            this.Log().Debug($"No device found for SerialNumber: {serialNumber}");
            return null;
        }

        public void UploadFirmware(int serialNumber, string packagePath)
        {
            // A missing device is reported through UploadFailed rather than thrown, so callers see
            // the same failure path as for a failed upload.
            var device = GetDeviceBySerialNumber(serialNumber);
            if (device == null)
            {
                UploadFailed?.Invoke(this, new CosmosDeviceUploadFailedEventArgs(serialNumber, "Device doesn't exists or has been removed.", deviceUpgradeSessionId));
                return;
            }
            // A new handler is created for each call and given the session id current at that
            // moment.
            var handler = new FirmwareUpgradeHandler(serialNumber, deviceUpgradeSessionId, device.FirmwareUpgrade, this.Log().CreateLogging<FirmwareUpgradeHandler>());

            // Subscribing before Upload is required because Upload can raise UploadFailed
            // synchronously, for example when package validation fails.
            SubsribeToHandlerEvents(handler);
            handler.Upload(packagePath);
        }

        private static string IdToString(byte[] id)
        {
            // Joins the decimal value of each byte with no separator: {1, 23, 4} gives "1234", and
            // an empty array gives "".
            return id.Aggregate(string.Empty, (a, b) => a + b);
        }

        private void SubsribeToHandlerEvents(FirmwareUpgradeHandler handler)
        {
            handler.UploadSucceeded += Handler_UploadSucceeded;
            handler.UploadFailed += Handler_UploadFailed;
            handler.ProgressChanged += Handler_ProgressChanged;
        }

        private void UnsubsribeFromHandlerEvents(FirmwareUpgradeHandler handler)
        {
            handler.UploadSucceeded -= Handler_UploadSucceeded;
            handler.UploadFailed -= Handler_UploadFailed;
            handler.ProgressChanged -= Handler_ProgressChanged;
        }

        private void Handler_UploadSucceeded(object sender, CosmosDeviceUploadSucceededEventArgs e)
        {
            // Success is terminal, so the facade drops its subscriptions to this handler. The cast
            // holds because these handlers are attached only to FirmwareUpgradeHandler instances.
            UnsubsribeFromHandlerEvents((FirmwareUpgradeHandler)sender);
            UploadSucceeded?.Invoke(this, e);
        }

        private void Handler_UploadFailed(object sender, CosmosDeviceUploadFailedEventArgs e)
        {
            // Failure is also terminal, including failures the handler raises before programming
            // starts.
            UnsubsribeFromHandlerEvents((FirmwareUpgradeHandler)sender);
            UploadFailed?.Invoke(this, e);
        }

        private void Handler_ProgressChanged(object sender, CosmosDeviceUploadProgressEventArgs e)
        {
            // Progress is forwarded unchanged and does not end the subscription.
            ProgressChanged?.Invoke(this, e);
        }

        public bool IsDetectionStopped()
        {
            // Returns true when either field is null, which includes the state right after
            // construction.
            return deviceUpgradeSessionId == null || brandName == null;
        }
    }
}
