using System;
using System.IO;
using System.Threading;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// Base for connected devices. It holds the transport and identity, and coordinates
    /// reconnecting after a reset through reconnectEvent and rebootTime.
    /// </summary>
    public abstract class CosmosDevice : ICosmosDevice, IDisposable
    {
        protected DateTime? rebootTime = null;

        protected byte[] uniqueIdentifier;
        protected INautilusTransport transport;
        protected IDeviceFilter deviceFilter;
        protected int? smartPidOem = null;
        protected String deviceLocation;
        protected bool virtualDevice;
        protected string devicePath
        {
            get;
            set;
        }
        protected Guid deviceInterface
        {
            get;
            set;
        }
        protected EDeviceMode deviceMode = EDeviceMode.UNKNOWN;

        /// <summary>
        /// Starts signalled, so WaitForReconnect returns at once unless PrepareForReconnect has
        /// reset it first.
        /// </summary>
        protected ManualResetEvent reconnectEvent = new ManualResetEvent(true);

        /// <summary>
        /// Constructor of a cosmos device
        /// </summary>
        /// <param name="devicePath">device path</param>
        /// <param name="deviceInterface">device interface GUID</param>
        /// <param name="virtualDevice">whether the device is virtual</param>
        public CosmosDevice(String devicePath, Guid deviceInterface, bool virtualDevice)
        {
            // The identifier is a random GUID per object, so two objects for the same physical
            // device get different identifiers.
            uniqueIdentifier = Guid.NewGuid().ToByteArray();
            this.devicePath = devicePath;
            this.deviceInterface = deviceInterface;
            this.virtualDevice = virtualDevice;
            deviceLocation = DeviceEnumerator.GetDeviceLocation(devicePath);
            // Runs in the constructor before any transport is assigned here, so GetDeviceMode
            // overrides must cope with that.
            DetermineDeviceMode();

        }

        /// <summary>
        /// Dispose of the device. The must call for cleanup
        /// </summary>
        public virtual void Dispose()
        {
            /// Dispose of the reconnect details, releasing any threads
            /// that may be waiting.
            if (null != reconnectEvent)
            {
                // After disposal the event is null; PrepareForReconnect and WaitForReconnect would
                // then throw, while Reconnected simply returns false.
                reconnectEvent.Dispose();
                reconnectEvent = null;
            }

            /// Dispose of the transport
            if (null != transport)
            {
                if (transport.IsConnected)
                {
                    transport.Disconnect();
                }
                transport = null;
            }

            uniqueIdentifier = null;

            deviceFilter = null;

            rebootTime = null;
        }

        public EDeviceMode DeviceMode
        {
            get
            {
                return deviceMode;
            }
        }

        /// <summary>
        /// Determine if the device is in normal mode or in update/safe mode
        /// </summary>
        protected void DetermineDeviceMode()
        {
            GetDeviceMode(out deviceMode);
        }


        /// <summary>
        /// Is the device virtual or real.
        /// </summary>
        public bool IsVirtual
        {
            get { return virtualDevice; }
        }
        /// <summary>
        /// Remove notification received
        /// </summary>
        protected virtual void ReconnectNotification()
        {
        }

        /// <summary>
        /// Prepare for a device reconnect, usually after a reset command.
        /// </summary>
        /// <param name="timeout">How long to wait for the reset in milliseconds</param>
        public virtual void PrepareForReconnect(int timeout = 10000)
        {
            reconnectEvent.Reset();
            // The deadline is an absolute local time, e.g. the default 10000 ms gives now plus 10
            // seconds.
            rebootTime = DateTime.Now + new TimeSpan(timeout * (long)TimeSpan.TicksPerMillisecond);
        }

        /// <summary>
        /// Wait for the CSR device to reconnect.
        /// </summary>
        /// <returns>
        /// True indicates the device reconnected and is read to use.
        /// False indicates the device did not reconnect within the
        /// time limit.
        /// </returns>
        public virtual bool WaitForReconnect()
        {

            int timeout = 0;
            if (rebootTime != null)
            {
                DateTime now = DateTime.Now;
                // What is left of the deadline becomes the wait, clamped at zero. Without a prior
                // PrepareForReconnect the wait is zero and only checks the current event state.
                timeout = (int)(rebootTime.Value - now).TotalMilliseconds;
                if (timeout < 0)
                    timeout = 0;
            }
            bool signalled = reconnectEvent.WaitOne(timeout);
            // The deadline is cleared whatever the outcome, so ReconnectExpected turns false after
            // any wait.
            rebootTime = null;

            if (signalled)
            {
                /// device appears to be back, re-open it
                signalled = this.transport.Connect((byte)ITransport.SCONN.SCONN_START_RETRY_WDCOMMS);

                // The mode is refreshed even if the reconnect fails, so DeviceMode reflects the
                // state after the attempt.
                DetermineDeviceMode();

                if (signalled)
                {
                    ReconnectNotification();
                }
            }

            return signalled;
        }

        /// <summary>
        /// Internal. Called when the device has reconnected to allow
        /// the device object to update the device path.
        /// </summary>
        /// <param name="devicePath">new device path</param>
        /// <returns></returns>
        public virtual bool UpdateDevicePath(String devicePath)
        {
            return false;
        }


        /// <summary>
        /// Check if the device reconnected. If it did then
        /// the device is released to allow a WaitForReconnect to proceed
        /// </summary>
        /// <param name="devicePath">Which device try to reconnected</param>
        /// <param name="interfaceGuid">Interface GUID of device that reconnected</param>
        /// <returns>Reconnect succeed. True or False</returns>
        public virtual bool Reconnected(String devicePath, Guid interfaceGuid)
        {
            String deviceLocation = DeviceEnumerator.GetDeviceLocation(devicePath);

            // Only a device on the same physical location may release the waiter; any other
            // location is ignored.
            if (!this.deviceLocation.Equals(deviceLocation))
            {
                return false;
            }

            // A changed path is accepted only if the subclass takes it over; the base
            // UpdateDevicePath always refuses.
            if (devicePath == this.devicePath || UpdateDevicePath(devicePath))
            {
                if (null != reconnectEvent)
                {
                    reconnectEvent.Set();
                    return true;
                }
            }

            return false;
        }

        public virtual bool ReconnectExpected()
        {
            // True only between PrepareForReconnect and either its deadline or the next
            // WaitForReconnect.
            return (rebootTime != null) && (DateTime.Now < rebootTime);
        }

        // -- ICosmosDevice interface

        /// <summary>
        /// Obtains a unique identifier for this device object.
        ///
        /// The identifier can be used to determine if two
        /// device objects reference the same physical device.
        ///
        /// We do not use the serial number as that can be
        /// expensive to obtain.
        /// </summary>
        public bool GetUniqueIdentifier(out byte[] id)
        {
            // The internal array is returned directly, not copied, and it is null after Dispose.
            id = uniqueIdentifier;
            return true;
        }

        /// <summary>
        /// Obtains the device path
        /// </summary>
        public bool GetDevicePath(out String devicePath)
        {
            devicePath = this.devicePath;
            return true;
        }

        /// <summary>
        /// Obtain an IFirmwareUpgrade interface for the device
        /// </summary>
        public virtual IFirmwareUpgrade FirmwareUpgrade
        {
            get { return null; }
        }

        public virtual ISettings Settings
        {
            get { return null; }
        }

        public virtual INautilusTextual NautilusTextual
        {
            get { return null; }
        }

        public virtual ICosmosDeveloper Developer
        {
            get { return null; }
        }

        public virtual IBluetooth Bluetooth
        {
            get { return null; }
        }

        public virtual IBLEMaster BLEMaster
        {
            get { return null; }
        }

        public virtual IBLEMaster2 BLEMaster2
        {
            get { return null; }
        }

        public virtual IOBLEMaster OBLEMaster
        {
            get { return null; }
        }

        public virtual IFittingDevice Fitting
        {
            get { return null; }
        }

        public virtual INearlink Nearlink
        {
            get { return null; }
        }

        public virtual IAurora Aurora
        {
            get { return null; }
        }

        public virtual ICpld Cpld
        {
            get { return null; }
        }

        /// <summary>
        /// Use query interface to return an AbstractCommunications instance that
        /// the client can then use to communicate with the device
        /// </summary>
        /// <returns>Success</returns>
        public virtual T QueryInterface<T>()
        {
            return default(T);
        }

        /// <summary>
        /// Opens an interface for communication with the attached device.
        /// </summary>
        public virtual void Open()
        {
            if (transport != null)
            {
                if (transport.IsConnected)
                {
                    // open already done. idempotent open.
                    return;
                }
            }

            // When transport is null, the check above falls through and this call throws a
            // NullReferenceException.
            if (!transport.Connect((byte)ITransport.SCONN.SCONN_START_BLOCK_ON_FAIL))
            {
                // The message includes the last Win32 error text, which is meaningful only if
                // Connect failed in a native call.
                throw (new IOException("Could not open USB connection. Device appears to be busy: " + new Win32Exception(Marshal.GetLastWin32Error()).Message, 1));
            }
            DetermineDeviceMode();
        }


        /// <summary>
        /// Closes the interface to the attached device.
        /// </summary>
        public virtual void Close()
        {
            if (transport != null)
            {
                if (transport.IsConnected)
                {
                    transport.Disconnect();
                    deviceMode = EDeviceMode.UNKNOWN;
                }
            }
            // The release notification is sent even when nothing was connected.
            CosmosDeviceManager.Instance.IssueDeviceReleaseNotification(deviceInterface, devicePath);
        }

        /// <summary>
        /// Indicates if the interface is open for communication with the attached device.
        /// </summary>
        public virtual bool IsOpen
        {
            get
            {
                return ((transport != null) && (transport.IsConnected));
            }
        }


        /// <summary>
        /// Queries the firmware version running on the attached device.
        /// </summary>
        /// <param name="Version">The firmware version returned as a string</param>
        /// <returns>Success</returns>
        public virtual bool GetExtendedFirmwareVersion(out string Version)
        {
            Version vFWVersion = null;
            if (GetFirmwareVersion(out vFWVersion))
            {
                // The result uses System.Version formatting, so the string has as many components
                // as the version defines.
                Version = vFWVersion.ToString();
                return true;
            }
            Version = "";
            return false;
        }


        /// <summary>
        /// Returns whether the device is in safe mode, and if so the reason why.
        /// </summary>
        /// <returns>Success</returns>
        public virtual bool GetDeviceSafeModeStatus(out bool IsInSafeMode, out string SafeModeCause)
        {
            IsInSafeMode = false;
            SafeModeCause = String.Empty;

            // By default, this method will fail.
            // Products that support the Developer interface (e.g. Iris Gadget)
            // are expected to implement this method.
            return false;
        }

        /// <summary>
        /// Returns the product field from the USB Smart-PID associated with the device.
        /// </summary>
        /// <returns>Success</returns>
        public virtual bool GetProduct(out int product)
        {
            int silicon_build, silicon_major;
            UsbSmartPid.eCompany company;

            // Fetch and decode associated Smart-PID
            UInt16 vid, pid;
            UsbSmartPid.GetVidAndPidFromPath(devicePath, out vid, out pid);
            // The decoder's output slot named silicon_build is returned as the brand by GetBrand;
            // here it is thrown away.
            return UsbSmartPid.DecodeSmartPid(vid, pid, out silicon_major, out company, out product, out silicon_build);
        }

        /// <summary>
        /// Returns the company field from the USB Smart-PID associated with the device.
        /// </summary>
        /// <returns>Success</returns>
        public virtual bool GetCompany(out int company)
        {
            int silicon_build, silicon_major, product;
            UsbSmartPid.eCompany companyInternal;

            // Fetch and decode associated Smart-PID
            UInt16 vid, pid;
            UsbSmartPid.GetVidAndPidFromPath(devicePath, out vid, out pid);
            bool res = UsbSmartPid.DecodeSmartPid(vid, pid, out silicon_major, out companyInternal, out product, out silicon_build);
            company = (int)companyInternal;
            return res;
        }

        /// <summary>
        /// Returns the brand field from the USB Smart-PID associated with the device.
        /// </summary>
        /// <returns>Success</returns>
        public virtual bool GetBrand(out int brand)
        {
            int silicon_major, product;
            UsbSmartPid.eCompany company;

            // Fetch and decode associated Smart-PID
            UInt16 vid, pid;
            UsbSmartPid.GetVidAndPidFromPath(devicePath, out vid, out pid);
            return UsbSmartPid.DecodeSmartPid(vid, pid, out silicon_major, out company, out product, out brand);
        }

        /// <summary>
        /// Indicates whether the associated device OEM ID.
        /// We will try to obtain it from the Smart-PID, and failing that,
        /// from firmware directly.
        /// </summary>
        /// <returns>Success</returns>
        public bool GetOemId(out int oem)
        {
            // Try fetching the value from the USB Smart-PID
            bool oemFound = true;
            oem = -1;
            // A Smart-PID OEM value takes priority; the firmware query runs only when the path
            // yields none.
            int? oemSmartPid = UsbSmartPid.GetSmartPidOemId(devicePath);
            if (oemSmartPid != null)
            {
                oem = (int)oemSmartPid;
            }
            else
            {
                oemFound = GetDeviceOemId(out oem);
            }

            return oemFound;
        }

        /// <summary>
        /// Obtains the location of this device, which may be used to
        /// indicate if this device is on the same physical USB port
        /// as another device, in which case the two are mutually
        /// exclusive.
        /// </summary>
        public virtual String GetDeviceLocation
        {
            get
            {
                return deviceLocation;
            }
        }

        /// <summary>
        /// Return the mac addresses of the paired devices
        /// </summary>
        /// <returns>Success</returns>
        public virtual bool GetPairedDevices(out string devices)
        {
            devices = "";
            return false;
        }

        /// <summary>
        /// Delete a paired device
        /// </summary>
        /// <param name="device">The address of the paired device</param>
        /// <returns>Success</returns>
        public virtual bool DeletePairedDevice(string device)
        {
            return false;
        }


        /// <summary>
        /// Indicates whether the associated device is a Nautilus, Iris,
        /// headset, speaker, or other type of device.
        /// </summary>
        public virtual bool GetProductCategory(out string ProductCategory)
        {
            ProductCategory = "";
            return false;
        }

        /// <summary>
        /// Indicates whether the associated device is a Nautilus, Iris,
        /// headset, speaker, or other type of device.
        /// </summary>
        public virtual bool GetDeviceTypeInformation(out string DeviceTypeInformation)
        {
            DeviceTypeInformation = "";
            return false;
        }

        /// <summary>
        /// Get IUsageLog interface for the device
        /// </summary>
        public virtual IUsageLog GetUsageLog
        {
            get { return null; }
        }

        public abstract bool GetFirmwareVersion(out System.Version version);
        public abstract bool GetBootloaderVersion(out System.Version version);
        public abstract bool GetDeviceMode(out EDeviceMode deviceMode);
        public abstract bool GetSerialNumber(out int serial);
        public abstract bool GetProduct(out string product);
        public abstract bool GetVendor(out string vendor);
        public abstract bool GetDeviceOemId(out int oem);
        public abstract bool GetCompanyId(out int company);
        public abstract bool GetBoard(out string board);
        public abstract bool GetProtocolVersion(out System.Version version);
        public abstract bool Getdll_to_deviceProtocolVersion(out System.Version version);
        public abstract bool TestSetdll_to_deviceProtocolVersion(System.Version version);
    }
}
