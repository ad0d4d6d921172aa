/*
 * Presents a USB dongle that relays protocol traffic to a proxied device, exposing it through the
 * Cosmos device model, MEF exports and small helper controls. Three exported filters pick out its
 * HID, Cosmos and DFU interfaces. When opened, the device chooses a datagram transport or a CsrBc
 * handle from the interface GUID. On the first Open, one transport carries two protocol endpoints:
 * LeylineProxyProtocol to the dongle and LeylineReliableProtocol to the proxied device. The dongle
 * protocol also backs the LED, button, crypto and persistent-store helpers, which are rebuilt on
 * each Open. OnImportsSatisfied must run before Open, because Open composes into the container it
 * creates; mode switches reboot the dongle and rely on Reconnected to release WaitForReconnect.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using Galmeria.Cosmos.Nautilus;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// Matches the HID interface and ignores the USB interface number. It shares the vendor list,
    /// product value and name with the next filter; the two differ only in interface GUID and match
    /// mode. MEF discovers it through the IDeviceFilter export.
    /// </summary>
    [Export(typeof(IDeviceFilter))]
    class LeylineProxy1DeviceFilter : UsbDeviceFilter
    {
        public LeylineProxy1DeviceFilter() :
            base(new int[] { 6679 }, 0x6005, "LeylineProxy", CosmosDeviceManager.GUID_DEVINTERFACE_HID, UsbDeviceFilter.MultiInterface.IgnoreInterfaceId, 0)
        {
        }
    }

    /// <summary>
    /// Matches the Cosmos interface only on USB interface number 1; Open uses the WinUsb datagram
    /// transport for this GUID.
    /// </summary>
    [Export(typeof(IDeviceFilter))]
    class LeylineProxy2DeviceFilter : UsbDeviceFilter
    {
        public LeylineProxy2DeviceFilter() :
            base(new int[] { 6679 }, 0x6005, "LeylineProxy", CosmosDeviceManager.GUID_DEVINTERFACE_COSMOS, UsbDeviceFilter.MultiInterface.MatchInterfaceId, 1)
        {
        }
    }

    /// <summary>
    /// Matches the DFU interface by alternate setting 0 and uses a product value distinct from the
    /// other two filters. Devices found this way are driven through CsrBc rather than a datagram
    /// transport.
    /// </summary>
    [Export(typeof(IDeviceFilter))]
    class LeylineProxyDfuFilter : UsbDeviceFilter
    {
        public LeylineProxyDfuFilter() :
            base(new int[] { 6679 }, 0xFFFF, "LeylineProxy", CosmosDeviceManager.GUID_CSR_DEVICE_INTERFACE, UsbDeviceFilter.MultiInterface.MatchAlternateSetting, 0)
        {
        }
    }

    /// <summary>
    /// Switches one LED through ICsrLed. Open passes the dongle protocol object here, so the id
    /// given there (0 or 1) becomes the LED number sent to the device.
    /// </summary>
    class CsrLedControl : ILedControl
    {
        ICsrLed csrLed;
        string name;
        uint id;

        public CsrLedControl(ICsrLed csrLed, string name, uint id)
        {
            this.csrLed = csrLed;
            this.name = name;
            this.id = id;
        }

        public string Name { get { return name; } }

        /// <summary>
        /// Does nothing when no ICsrLed was supplied. Two failures are told apart: a false return
        /// means the request did not complete, while a zero status means the device refused it. The
        /// id is truncated to a byte, so an id of 257 would address LED 1.
        /// </summary>
        public void Enable(bool enable)
        {
            if (csrLed != null)
            {
                byte lNum = (byte)id;
                // LED function 0 is sent for both enabling and disabling; only the active flag
                // changes between them.
                byte lLedFn = 0;
                byte lActive = enable ? (byte)1 : (byte)0;
                byte pStatus;

                if (false == csrLed.CsrLedLedConfigure(lNum, lLedFn, lActive, out pStatus))
                {
                    throw new IOException("Communication error in CsrLedLedConfigure");
                }
                if (pStatus == 0)
                {
                    throw new IOException(string.Format("CsrLedLedConfigure failed to {0} Led {1}", enable ? "enable" : "disable", name));
                }
            }
        }
    }

    /// <summary>
    /// Holds the LED array built in Open and returns that same array, so callers share it rather
    /// than getting a copy.
    /// </summary>
    class LedController : ILedController
    {
        ILedControl[] leds;

        public LedController(ILedControl[] leds)
        {
            this.leds = leds;
        }

        public ILedControl[] Leds { get { return leds; } }
    }

    /// <summary>
    /// Turns application button events on or off through the dongle protocol. The name appears only
    /// in error text, and the id is stored but not sent to the device.
    /// </summary>
    class ButtonControl : IButtonControl
    {
        LeylineProxyProtocol protocol;
        string name;
        uint id;

        public ButtonControl(LeylineProxyProtocol protocol, string name, uint id)
        {
            this.protocol = protocol;
            this.name = name;
            this.id = id;
        }

        public string Name { get { return name; } }

        public void Enable(bool enable)
        {
            if (protocol != null)
            {
                // The value sent is the inverse of the flag: Enable(true) sends filter type 0 and
                // Enable(false) sends 1.
                byte filterType1 = enable ? (byte)0 : (byte)1;
                byte success;

                if (false == protocol.ApplicationButtonEventFilter(filterType1, out success))
                {
                    throw new IOException("Communication error in ApplicationButtonEventFilter");
                }
                if (success == 0)
                {
                    throw new IOException(string.Format("ApplicationButtonEventFilter failed to {0} Button {1}", enable ? "enable" : "disable", name));
                }
            }
        }
    }

    /// <summary>
    /// Holds the single-button array built in Open and hands it out as is.
    /// </summary>
    class ButtonController : IButtonController
    {
        IButtonControl[] buttons;

        public ButtonController(IButtonControl[] buttons)
        {
            this.buttons = buttons;
        }

        public IButtonControl[] Buttons { get { return buttons; } }
    }

    /// <summary>
    /// Forwards challenge-response operations to the dongle protocol. A failed exchange becomes an
    /// IOException, while the cryptographic outcome itself is returned to the caller.
    /// </summary>
    class HardwareCryptography : IHardwareCryptography
    {
        LeylineProxyProtocol protocol;

        public HardwareCryptography(LeylineProxyProtocol protocol)
        {
            this.protocol = protocol;
        }

        /// <summary>
        /// Returns the response computed on the device for the given key index and both challenges;
        /// no length checks are made on any buffer here.
        /// </summary>
        public byte[] Generate(byte keyIndex, byte[] clientChallenge, byte[] serverChallenge)
        {
            byte[] serverResponse = null;

            if (false == protocol.ApplicationCryptoGenerate(keyIndex, clientChallenge, serverChallenge, out serverResponse))
            {
                throw new IOException("Communication error in ApplicationCryptoGenerate");
            }
            return serverResponse;
        }

        /// <summary>
        /// Only a status byte of exactly 1 counts as a match, so status 0, or for example 2,
        /// returns false.
        /// </summary>
        public bool Compare(byte keyIndex, byte[] clientChallenge, byte[] serverChallenge, byte[] serverResponse)
        {
            byte success = 0;

            if (false == protocol.ApplicationCryptoCompare(keyIndex, clientChallenge, serverChallenge, serverResponse, out success))
            {
                throw new IOException("Communication error in ApplicationCryptoCompare");
            }
            return success == 1;
        }
    }

    /// <summary>
    /// Maintains the dongle's persistent store, restarting the device through service mode and back
    /// when free space runs low.
    /// </summary>
    class CsrPersistentStore : IPersistentStore
    {
        /// <summary>
        /// First argument passed to ApplicationPsFreeCount in both query paths below.
        /// </summary>
        const int FREE_COUNT_SIZE = 1;
        /// <summary>
        /// Threshold below which Cleanup floods the store and restarts the dongle.
        /// </summary>
        const int MIN_FREE_COUNT = 100;

        LeylineProxyDevice device;

        public CsrPersistentStore(LeylineProxyDevice device)
        {
            this.device = device;
        }

        /// <summary>
        /// Passes the protocol result straight through, so a communication failure shows up as
        /// false rather than as an exception.
        /// </summary>
        public bool GetPsFreeCount(out ushort FreeCount)
        {
            return device.Protocol.ApplicationPsFreeCount(FREE_COUNT_SIZE, out FreeCount);
        }

        /// <summary>
        /// With force set, the free-count query is skipped and freeCount stays 0, which is below
        /// MIN_FREE_COUNT, so the flood always runs. Without force, a count of 80 triggers the
        /// flood, while 150 returns without doing anything.
        /// </summary>
        public void Cleanup(bool force)
        {
            ushort freeCount = 0;

            if (!force && false == device.Protocol.ApplicationPsFreeCount(FREE_COUNT_SIZE, out freeCount))
            {
                throw new IOException("Communication error in ApplicationPsFreeCount");
            }

            if (freeCount < MIN_FREE_COUNT)
            {
                if (false == device.Protocol.ApplicationPsFlood())
                {
                    throw new IOException("Communication error in ApplicationPsFlood");
                }
                // After flooding, the device is cycled into service mode and back to application
                // mode; both calls use their default of waiting for the dongle to reconnect.
                device.RunServiceMode();
                device.RunApplicationMode();
            }
        }
    }

    /// <summary>
    /// Exported under the contract name LeylineProxy. MEF calls OnImportsSatisfied after the
    /// importing constructor, and that call creates the container that Open later extends.
    /// </summary>
    [Export("LeylineProxy", typeof(ICosmosDevice))]
    public class LeylineProxyDevice : CosmosDevice, IPartImportsSatisfiedNotification, IBluetooth, IProxyDevice, ICosmosDeviceConnection
    {
        #region Private constants

        /// <summary>
        /// Status bytes returned by BtControlConnect, valued 0, 1 and 2 in declaration order;
        /// Connect treats any other value as an error.
        /// </summary>
        private enum eStatuscCodes : byte
        {
            CONNECTING,
            UNPAIRED,
            BUSY
        };

        /* Dongle MAC */
        private const byte COSMOS_ID = (byte)4;
        /// <summary>
        /// Endpoint addresses on the shared transport. COSMOS_ID is the host side of both protocol
        /// endpoints. DONGLE_ID is the dongle itself and is also passed to transport.Connect.
        /// MCU_ID reaches the proxied device.
        /// </summary>
        private const byte DONGLE_ID = (byte)3;
        private const byte CSR_ID = (byte)2;
        private const byte MCU_ID = (byte)1;
        /* Wait 60 second if reconnect expected */
        private const int reconnectTimeout = 60000;

        #endregion

        #region Private Interfaces

        private ICosmosDeveloper m_Developer;

        
        #endregion

        #region Private members
        /// <summary>
        /// Created once on the first Open and rebound to each new transport on later Opens. Helpers
        /// and exports that hold this object therefore keep pointing at a live protocol.
        /// </summary>
        protected LeylineProxyProtocol deviceProtocol;
        private LeylineProxyFitting m_Fitting;

        // The dongle should only relay protocol packets 
        protected LeylineReliableProtocol m_LeylineProtocol;
        /// <summary>
        /// Built over m_LeylineProtocol on the first Open, returned by GetProxiedDevice and
        /// disposed in Dispose.
        /// </summary>
        protected LeylineDevice m_ProxiedDevice;
        protected IBLEMaster2 m_BLEMaster;
        /// <summary>
        /// Used only when the device enumerates on the DFU interface; it is null or closed while a
        /// datagram transport is in use.
        /// </summary>
        public CsrBc csrbc;
        private ILedController ledController;
        private IButtonController buttonController;
        private IHardwareCryptography crypto;
        private IPersistentStore store;
        private ISettings m_Settings;
        private IFirmwareUpgrade m_FirmwareUpgrade;
        /// <summary>
        /// Any component of this version set to 0 or 255 forces the matching byte in
        /// Getdll_to_deviceProtocolVersion. The default of 1.1.1 leaves all three bytes as the
        /// protocol reports them.
        /// </summary>
        private Version TestVersionControl = new Version(1,1,1);
        /// <summary>
        /// Replaced by OnImportsSatisfied and RefreshProtocol; the first Open adds the protocol
        /// exports into whichever container is current.
        /// </summary>
        private CompositionContainer container;
        /// <summary>
        /// Filled by GetFirmwareVersion in Open and RefreshProtocol, and compared against 2.1.0 to
        /// decide whether a BLE master is created.
        /// </summary>
        private Version firmwareVersion;

        #endregion

        #region IDeviceFilter Exports

        /// <summary>
        /// Instance copies of the three exported filters. Reconnected uses them to check a newly
        /// arrived interface against this device's own rules.
        /// </summary>
        IEnumerable<IDeviceFilter> deviceFilters = new IDeviceFilter[]
        {
            new LeylineProxy1DeviceFilter(),
            new LeylineProxy2DeviceFilter(),
            new LeylineProxyDfuFilter()
        };

        #endregion

        /// <summary>
        /// Plug-in catalog used each time a container is built, so every rebuild sees the same set
        /// of plug-in assemblies.
        /// </summary>
        DirectoryCatalog catalog;

        /// <summary>
        /// Raised with false by ReconnectExpected and with true when Reconnected accepts a new
        /// interface; Open and RefreshProtocol attach BLE master listeners to it.
        /// </summary>
        public event EventHandler<bool> DeviceTransportChanged;

        /// <summary>
        /// The composition host supplies the three named imports. The catalog is rooted at the
        /// directory of the executing assembly; EscapedCodeBase is passed through Uri.LocalPath so
        /// that escaped characters become a usable file path.
        /// </summary>
        [ImportingConstructor]
        public LeylineProxyDevice([Import("DevicePath")] string devicePath, [Import("DeviceInterface")] Guid deviceInterface, [Import("VirtualDevice")] bool virtualDevice)
            : base(devicePath, deviceInterface, virtualDevice)
        {
            // Ensure our filters are always being used. Other plug-ins should not be interfering with our device.
            this.deviceFilter = null;

            // Add all plug-in dll's in this directory.
            string path = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().EscapedCodeBase).LocalPath);
            catalog = new DirectoryCatalog(path, "*.CosmosPlugin.dll");
        }

        /// <summary>
        /// Without a pending reboot time there is nothing to wait for, so it returns true at once.
        /// Otherwise it waits on reconnectEvent, which Reconnected sets, for the time left until
        /// rebootTime. For example, a deadline 4.5 s away waits up to 4500 ms, and a deadline
        /// already past checks the event with 0 ms. The deadline is cleared in both cases, so the
        /// next call returns immediately.
        /// </summary>
        public override bool WaitForReconnect()
        {
            if (this.rebootTime == null)
            {
                return true;
            }

            DateTime now = DateTime.Now;
            int ms = (int)(this.rebootTime.Value - now).TotalMilliseconds;
            if (ms < 0)
            {
                ms = 0;
            }
            bool success = this.reconnectEvent.WaitOne(ms);
            this.rebootTime = null;
            if (success)
            {
                // The CsrBc handle from the previous mode is closed first; otherwise Open would
                // return early on it and would not build the transport for the new interface.
                if (csrbc != null)
                {
                    CloseCsrBc();
                }
                try
                {
                    Open();
                }
                catch (Exception)
                {
                    // A failed reopen turns into a false result instead of an exception.
                    success = false;
                }
            }

            // The mode is refreshed even after a timeout, so callers then compare against the
            // interface that is actually present.
            base.DetermineDeviceMode();

            return success;
        }

        /// <summary>
        /// Listeners are told the transport is going away before the base class handles the
        /// expected reconnect.
        /// </summary>
        public override bool ReconnectExpected()
        {
            if (null != DeviceTransportChanged)
            {
                DeviceTransportChanged(this, false);
            }
            return base.ReconnectExpected();
        }

        /// <summary>
        /// Null before the first Open and after Dispose.
        /// </summary>
        public ICosmosDevice GetProxiedDevice()
        {
            return this.m_ProxiedDevice as ICosmosDevice;
        }

        #region ICosmosDevice Members

        /// <summary>
        /// In application mode the version is built from the minor and the two patch bytes of
        /// InfoVersion, so bytes 5, 2, 1, 0 give 2.1.0 and the first byte plays no part. In any
        /// other mode it reports 0.0.0 with success. Only a failed query in application mode
        /// returns false.
        /// </summary>
        public override bool GetFirmwareVersion(out Version version)
        {
            if (DeviceMode == EDeviceMode.Application)
            {
                byte major, minor, patch1, patch2;

                if (this.deviceProtocol.InfoVersion(out major, out minor, out patch1, out patch2))
                {
                    version = new Version((int)minor, (int)patch1, (int)patch2);
                    return true;
                }
            }
            else
            {
                version = new Version(0, 0, 0);
                return true;
            }
            version = new Version(0, 0, 0);
            return false;
        }


        /// <summary>
        /// No bootloader version is read from this device; the result is always 0.0.0 and false.
        /// </summary>
        public override bool GetBootloaderVersion(out Version version)
        {
            version = new Version(0, 0, 0);
            return false;
        }


        /// <summary>
        /// In application mode the result is true even when the query fails, with 0.0.0; outside
        /// application mode it is false. Open and RefreshProtocol skip the version exports only
        /// when this returns false.
        /// </summary>
        public override bool GetProtocolVersion(out Version version)
        {
            if (DeviceMode == EDeviceMode.Application)
            {
                byte major, minor, patch;

                if (this.deviceProtocol.InfoProtocolVersion(out major, out minor, out patch))
                {
                    version = new Version((int)major, (int)minor, (int)patch);
                    return true;
                }
                version = new Version(0, 0, 0);
                return true;
            }
            version = new Version(0, 0, 0);

            return false;
        }

        /// <summary>
        /// Builds the version this library speaks from the protocol object's constants: NAUTILUS,
        /// MAJOR and MINOR map onto major, minor and build. For example, a TestVersionControl of
        /// 0.1.255 yields major 0, the library's own minor value, and build 255.
        /// </summary>
        public override bool Getdll_to_deviceProtocolVersion(out Version version)
        {
            // TEST Usage: For protocol stability testing you can change the value in TestVersionControl.
            // This function will overwrite the matching protocol byte if a test value is 0 or 255.
            byte major = this.deviceProtocol.PROTOCOL_VERSION_NAUTILUS();
            if (TestVersionControl.Major == 0)
            { major = 0; }
            if (TestVersionControl.Major == 255)
            { major = 255; }

            byte minor = this.deviceProtocol.PROTOCOL_VERSION_MAJOR();
            if (TestVersionControl.Minor == 0)
            { minor = 0; }
            if (TestVersionControl.Minor == 255)
            { minor = 255; }

            byte patch = this.deviceProtocol.PROTOCOL_VERSION_MINOR();
            if (TestVersionControl.Build == 0)
            { patch = 0; }
            if (TestVersionControl.Build == 255)
            { patch = 255; }

            version = new Version((int)major, (int)minor, (int)patch);
            return true;
        }

        /// <summary>
        /// Accepts any Version. One built from only two parts has Build -1, so it leaves the third
        /// byte untouched.
        /// </summary>
        public override bool TestSetdll_to_deviceProtocolVersion(Version version)
        {
            TestVersionControl = version;
            return true;
        }

        public override bool GetSerialNumber(out int serial)
        {
            if (DeviceMode == EDeviceMode.Application)
            {
                byte[] bytes;

                // Apparently the dongle does now know its serial number.
                if (this.deviceProtocol.BtControlGetBdAddr(out bytes) && bytes.Length == 6)
                {
                    // Uses the last three bytes of the six-byte Bluetooth address, so an address
                    // ending 12-34-56 gives 0x123456 (1193046).
                    serial = ((int)bytes[3] << 16) + ((int)bytes[4] << 8) + ((int)bytes[5] << 0);
                    return true;
                }
            }
            else if (DeviceMode == EDeviceMode.Dfu)
            {
                using (var bccmdClient = new BccmdClient(this.csrbc))
                {
                    var ps = new Ps(bccmdClient);

                    try
                    {
                        // In DFU mode the serial comes from the active persistent store. Element 0
                        // is shifted into the upper part and element 1 fills the low 16 bits, so
                        // 0x0001 and 0x2345 give 0x12345. Any read or indexing error falls through
                        // to serial 0 and false, as does bootloader mode.
                        var devSerial = ps.Read(PsKeys.PS_KEY_DEVICE_SERIAL, Ps.Stores.ActivePs);
                        serial = ((int)devSerial[0] << 16) | ((int)devSerial[1] << 0);
                        return true;
                    }
                    catch
                    {
                        /* NOP */
                    }
                }
            }
            serial = 0;
            return false;
        }

        /// <summary>
        /// The device string is cut at its first NUL, so "AB\0\0" becomes "AB". A NUL at position 0
        /// leaves the string unchanged, because only an index above 0 is trimmed. Outside
        /// application mode a fixed name is returned with success.
        /// </summary>
        public override bool GetProduct(out string product)
        {
            if (DeviceMode == EDeviceMode.Application)
            {
                char[] bytes;

                if (!this.deviceProtocol.InfoProduct(out bytes))
                {
                    product = "";
                    return false;
                }

                var value = new string(bytes);
                int i = value.IndexOf('\x00');
                if (i > 0)
                {
                    value = value.Remove(i);
                }

                product = value;
                return true;
            }
            product = "LeylineProxy";
            return true;
        }

        /// <summary>
        /// Uses the same NUL trimming as GetProduct; outside application mode "N/A" is reported
        /// with success.
        /// </summary>
        public override bool GetVendor(out string vendor)
        {
            if (DeviceMode == EDeviceMode.Application)
            {
                char[] bytes;

                if (!this.deviceProtocol.InfoVendor(out bytes))
                {
                    vendor = "";
                    return false;
                }

                var value = new string(bytes);
                int i = value.IndexOf('\x00');
                if (i > 0)
                {
                    value = value.Remove(i);
                }

                vendor = value;
                return true;
            }
            vendor = "N/A";
            return true;
        }

        /// <summary>
        /// Not available on this device; -1 with false, like GetCompanyId.
        /// </summary>
        public override bool GetDeviceOemId(out int oem)
        {
            oem = -1;
            return false;
        }

        public override bool GetCompanyId(out int company)
        {
            company = -1;
            return false;
        }

        /// <summary>
        /// Uses the same NUL trimming as GetProduct; outside application mode "N/A" is reported
        /// with success.
        /// </summary>
        public override bool GetBoard(out string board)
        {
            if (DeviceMode == EDeviceMode.Application)
            {
                char[] bytes;

                if (!this.deviceProtocol.InfoBoard(out bytes))
                {
                    board = "";
                    return false;
                }

                var value = new string(bytes);
                int i = value.IndexOf('\x00');
                if (i > 0)
                {
                    value = value.Remove(i);
                }

                board = value;
                return true;
            }
            board = "N/A";
            return true;
        }

        #endregion

        #region ProxyDevice

        /// <summary>
        /// Exposes the shared dongle protocol, which is null before the first Open and after
        /// Dispose. CsrPersistentStore reads it on every call rather than caching it.
        /// </summary>
        public LeylineProxyProtocol Protocol
        {
            get
            {
                return this.deviceProtocol;
            }
        }

        public override IFittingDevice Fitting
        {
            get
            {
                return this.m_Fitting;
            }
        }

        public override ISettings Settings
        {
            get
            {
                return this.m_Settings;
            }
        }

        /// <summary>
        /// Returns null outside application mode. It also returns null for firmware below 2.1.0,
        /// because m_BLEMaster is only looked up in that case.
        /// </summary>
        public override IBLEMaster2 BLEMaster2
        {
            get
            {
                if (this.DeviceMode != EDeviceMode.Application)
                {
                    return null;
                }
                return this.m_BLEMaster;
            }
        }

        /// <summary>
        /// Returns the same object as BLEMaster2, seen through the older interface; the result is
        /// null if that object does not implement it.
        /// </summary>
        public override IBLEMaster BLEMaster
        {
            get
            {
                if (this.DeviceMode != EDeviceMode.Application)
                {
                    return null;
                }
                return this.m_BLEMaster as IBLEMaster;
            }
        }

        /// <summary>
        /// This class implements IBluetooth itself, so the Bluetooth view is the device.
        /// </summary>
        public override IBluetooth Bluetooth
        {
            get
            {
                return this;
            }
        }

        public override ICosmosDeveloper Developer
        {
            get
            {
                return m_Developer;
            }
        }

        public override IFirmwareUpgrade FirmwareUpgrade
        {
            get
            {
                return m_FirmwareUpgrade;
            }
        }

        /// <summary>
        /// Four helper types are recognised, and any other T gives default(T). The helpers are
        /// created in Open and cleared in Dispose, so outside that window the recognised types also
        /// return null.
        /// </summary>
        public override T QueryInterface<T>()
        {
            if (typeof(T) == typeof(ILedController))
            {
                return (T)this.ledController;
            }
            else if (typeof(T) == typeof(IHardwareCryptography))
            {
                return (T)this.crypto;
            }
            else if (typeof(T) == typeof(IButtonController))
            {
                return (T)this.buttonController;
            }
            else if (typeof(T) == typeof(IPersistentStore))
            {
                return (T)this.store;
            }
            return default(T);
        }

        /**
         * Returns the correct API version for a BleConnection given the protocol version of the device (LeylineProxy).
         * For historical reasons the class name can not be changed.
         */
        private Version BleConnectionVersion(Version protocolVersion)
        {
            // Check 1.2.15 before 1.2.14 because .15 is closer to the target version
            if (protocolVersion >= new Version(1, 2, 15))
            {
                return new Version(1, 1, 3);
            }
            // For example, protocol 1.2.14 lands here and gets 1.1.2, while 1.2.13 falls through
            // to 1.0.0.
            if (protocolVersion >= new Version(1, 2, 14))
            {
                return new Version(1, 1, 2);
            }
            return new Version(1, 0, 0);
        }

        /**
         * Returns the correct API version for a GattClient given the protocol version of the device (LeylineProxy).
         * For historical reasons the class name can not be changed.
         */
        private Version GattClientVersion(Version protocolVersion)
        {
            // Thresholds are tested from the newest down, so 1.2.20 gets 1.0.2, 1.2.13 gets 1.0.1
            // and 1.2.11 gets 1.0.0.
            if (protocolVersion >= new Version(1, 2, 14))
            {
                // API changed message sent to BT device to identify host.
                return new Version(1, 0, 2);
            }
            if (protocolVersion >= new Version(1, 2, 12))
            {
                // API changed to add command byte to packet type
                return new Version(1, 0, 1);
            }
            return new Version(1, 0, 0);
        }

        /// <summary>
        /// Called by MEF once the constructor's imports are set, and again as a fallback after a
        /// CompositionException. Each call replaces the container with a fresh one that holds only
        /// this device, so protocol exports composed earlier are not in it. Each lookup yields null
        /// when no catalog plug-in exports that contract under the name LeylineProxy.
        /// </summary>
        public void OnImportsSatisfied()
        {
            // Redefine the container to wire in our instance methods
            this.container = new CompositionContainer(catalog);
            this.container.ComposeExportedValue<LeylineProxyDevice>(this);

            m_Settings = this.container.GetExportedValueOrDefault<ISettings>("LeylineProxy");
            m_Developer = this.container.GetExportedValueOrDefault<ICosmosDeveloper>("LeylineProxy");
            m_FirmwareUpgrade = this.container.GetExportedValueOrDefault<IFirmwareUpgrade>("LeylineProxy");

        }

        #endregion

        #region CosmosDevice Members

        /// <summary>
        /// Derives the mode from the interface GUID. HID and Cosmos interfaces mean application
        /// mode, the DFU interface needs a probe, and anything else is unknown. The method always
        /// returns true, and probe failures become EDeviceMode.Unknown.
        /// </summary>
        public override bool GetDeviceMode(out EDeviceMode deviceMode)
        {
            if (this.deviceInterface == CosmosDeviceManager.GUID_CSR_DEVICE_INTERFACE)
            {
                // Assume the device is connected only as long as we are talking to it.
                bool bypassOnStop = false;
                // The handle opened for the probe is closed again only if the device was not
                // already open, so probing a closed device leaves it closed.
                if (!this.IsOpen)
                {
                    bypassOnStop = true;
                }

                // DFU device - determine if this is bootloader or service mode.
                try
                {

                    this.csrbc = OpenCsrBc();

                    List<Win32Helper.USB_INTERFACE_DESCRIPTOR> interfaceDescriptors = GetUSBInterfaceDescriptors();
                    // An interface with the application-specific class and subclass and the
                    // bug-report protocol marks bootloader mode; its absence means DFU/service
                    // mode.
                    int index = interfaceDescriptors.FindIndex(id => ((id.bInterfaceClass == (byte)CsrBc.Feature.APPLICATION_SPECIFIC_INTERFACE_CLASS &&
                                                                         id.bInterfaceSubClass == (byte)CsrBc.Feature.APPLICATION_SPECIFIC_INTERFACE_SUBCLASS &&
                                                                         id.bInterfaceProtocol == (byte)CsrBc.Feature.BUG_REPORT_INTERFACE_PROTOCOL)));

                    if (-1 != index)
                    {
                        deviceMode = EDeviceMode.Bootloader;
                    }
                    else
                    {
                        deviceMode = EDeviceMode.Dfu;
                    }

                }
                catch (Exception)
                {
                    // Open or descriptor errors, including the IOException from
                    // GetUSBInterfaceDescriptors, give Unknown.
                    deviceMode = EDeviceMode.Unknown;
                }

                if (bypassOnStop)
                {
                    this.csrbc?.Close();
                    this.csrbc = null;
                }
            }
            else if (this.deviceInterface == CosmosDeviceManager.GUID_DEVINTERFACE_COSMOS ||
                     this.deviceInterface == CosmosDeviceManager.GUID_DEVINTERFACE_HID)
            {
                deviceMode = EDeviceMode.Application;
            }
            else
            {
                deviceMode = EDeviceMode.Unknown;
            }

            return true;
        }

        /// <summary>
        /// Requires csrbc to be open. Each interface descriptor in the configuration is copied out
        /// of native memory and checked. A length that differs from the managed struct size, or a
        /// wrong type, throws IOException and no list is returned.
        /// </summary>
        private List<Win32Helper.USB_INTERFACE_DESCRIPTOR> GetUSBInterfaceDescriptors()
        {
            List<Win32Helper.USB_INTERFACE_DESCRIPTOR> interfaceDescriptors = new List<Win32Helper.USB_INTERFACE_DESCRIPTOR>();

            this.csrbc.GetConfigDescriptor(delegate (Win32Helper.USB_COMMON_DESCRIPTOR desc, IntPtr p)
            {
                if (desc.bDescriptorType == Win32Helper.USB_DESCRIPTOR_TYPE.USB_INTERFACE_DESCRIPTOR_TYPE)
                {
                    var id = (Win32Helper.USB_INTERFACE_DESCRIPTOR)Marshal.PtrToStructure(p, typeof(Win32Helper.USB_INTERFACE_DESCRIPTOR));
                    if (id.bLength != Marshal.SizeOf(id) ||
                        id.bDescriptorType != Win32Helper.USB_DESCRIPTOR_TYPE.USB_INTERFACE_DESCRIPTOR_TYPE)
                    {
                        throw new IOException("USB descriptor is incorrect.");
                    }
                    interfaceDescriptors.Add(id);
                }
                return true;
            });

            return interfaceDescriptors;
        }

        #endregion

        #region IBluetooth Members

        /// <summary>
        /// Only CONNECTING returns, passing through the protocol result. UNPAIRED raises
        /// InvalidOperationException, and BUSY or any unlisted status raises Exception. The status
        /// is examined even when the call itself returned false.
        /// </summary>
        public bool Connect()
        {
            byte statusCode;

            bool success = deviceProtocol.BtControlConnect(out statusCode);

            switch ((eStatuscCodes)statusCode)
            {
                default:
                    throw new Exception("Error encountered when trying to connect");

                case eStatuscCodes.CONNECTING:
                    return success;

                case eStatuscCodes.UNPAIRED:
                    throw new InvalidOperationException("FittingLINK dongle is not paired");
                case eStatuscCodes.BUSY:
                    throw new Exception("Dongle reported busy and unable to connect");
            }
        }

        public bool Disconnect()
        {
            return this.deviceProtocol.BtControlDisconnect();
        }

        /// <summary>
        /// The status byte is discarded; only the protocol result is returned.
        /// </summary>
        public bool ClearPairings()
        {
            byte statusCode;

            return this.deviceProtocol.BtControlClearPairings(out statusCode);
        }

        /// <summary>
        /// Raised from MyOnPairingEnd, which Open attaches to the protocol's BtControlPairingEnd
        /// event on the first Open only.
        /// </summary>
        public event OnPairingEndEvent OnPairingEnd;

        /// <summary>
        /// Re-raises the protocol's pairing-end notification with this device as the sender.
        /// </summary>
        private void MyOnPairingEnd(byte Status, uint Serial, byte[] BdAddr)
        {
            Console.WriteLine("OnPairingEnd Called");
            if (OnPairingEnd != null)
            {
                OnPairingEnd(this, Status, Serial, BdAddr);
            }
        }

        #endregion

        #region ICosmosDeviceConnection Members

        public override bool Reconnected(string devicePath, Guid interfaceGuid)
        {
            string deviceLocation = DeviceEnumerator.GetDeviceLocation(devicePath);
            // The new path must sit at the same physical location, so a device that reappears on
            // another port is not taken as this one.
            if (!this.deviceLocation.Equals(deviceLocation))
            {
                return false;
            }

            // Only filters whose interface GUID matches are tried, and the first one that accepts
            // the path wins.
            foreach (var test in this.deviceFilters)
            {
                if (test.DeviceInterfaceGuid == interfaceGuid)
                {
                    if (test.Match(devicePath, CosmosDeviceManager.Instance.GetActiveFilter()))
                    {
                        this.devicePath = devicePath;
                        this.deviceInterface = interfaceGuid;
                        DetermineDeviceMode();
                        // The path, interface and mode are updated before the event is set, so the
                        // reopen in WaitForReconnect targets the new interface.
                        this.reconnectEvent.Set();

                        if (null != DeviceTransportChanged)
                        {
                            DeviceTransportChanged(this, true);
                        }
                        return true;
                    }
                }
            }

            return false;
        }

        #endregion


        #region Methods

        /// <summary>
        /// Rebuilds the container from the catalog and re-exports the device, the protocol under
        /// three contracts and the version values, then resolves the BLE master again. It needs the
        /// protocol from a prior Open, since that object is exported as is.
        /// </summary>
        public void RefreshProtocol()
        {
            try
            {
                this.container = new CompositionContainer(catalog);
                this.container.ComposeExportedValue<LeylineProxyDevice>(this);
                this.container.ComposeExportedValue<LeylineProxyProtocol>(this.deviceProtocol);
                this.container.ComposeExportedValue<ICsrBleConnection>(this.deviceProtocol);
                this.container.ComposeExportedValue<ICsrGattClient>(this.deviceProtocol);


                Version protocolVersion;
                if (this.GetProtocolVersion(out protocolVersion))
                {
                    this.container.ComposeExportedValue<Version>("CsrBleConnection.Version", BleConnectionVersion(protocolVersion));
                    this.container.ComposeExportedValue<Version>("CsrGattClient.Version", GattClientVersion(protocolVersion));
                }

                // Firmware at 2.1.0 or later, in the minor.patch.patch form from
                // GetFirmwareVersion, gets a BLE master. A CompositionException during the lookup
                // rebuilds the base container through OnImportsSatisfied.
                if (this.GetFirmwareVersion(out firmwareVersion) && firmwareVersion >= new Version(2, 1, 0))
                {
                    try
                    {
                        this.m_BLEMaster = this.container.GetExportedValueOrDefault<IBLEMaster2>("BLEMaster");
                        var tc = this.container.GetExportedValueOrDefault<ITransportChanged>("BLEMaster");
                        if (tc != null)
                        {
                            // The listener forwards transport changes only while the device is in
                            // application mode.
                            this.DeviceTransportChanged += delegate (object sender, bool connected)
                            {
                                if (this.DeviceMode == EDeviceMode.Application)
                                {
                                    tc.TransportChanged(sender, connected);
                                }
                            };
                        }
                    }
                    catch (CompositionException)
                    {
                        this.OnImportsSatisfied();
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void Open()
        {
            // Open is a no-op when a transport is already connected or a CsrBc handle is open, so
            // repeated calls are harmless.
            bool isTransportConnected = this.transport != null && this.transport.IsConnected;
            bool isTransportClosed = this.csrbc == null || this.csrbc.IsClosed;

            if (isTransportConnected || !isTransportClosed)
            {
                return;
            }

            // The interface GUID picks the transport. HID and Cosmos use datagram transports; any
            // other interface, such as the DFU one, falls through to CsrBc below.
            if (this.deviceInterface == CosmosDeviceManager.GUID_DEVINTERFACE_HID)
            {
                this.transport = new Galmeria.Cosmos.UsbHid.DatagramTransport(this.devicePath);
            }
            else if (this.deviceInterface == CosmosDeviceManager.GUID_DEVINTERFACE_COSMOS)
            {
                this.transport = new Galmeria.Cosmos.WinUsb.DatagramTransport(this.devicePath);
            }
            else
            {
                this.transport = null;
            }

            if (this.transport != null)
            {
                // Every datagram on this transport is created as DatagramV2.
                this.transport.Factory = new DatagramFactory(() => { return new DatagramV2(); });

                // The error text carries the last Win32 error, read right after Connect fails.
                if (false == this.transport.Connect(DONGLE_ID))
                {
                    throw new IOException("Device appears to be busy. Could not open device (LeylineProxy USB connection): " + new Win32Exception(Marshal.GetLastWin32Error()).Message, 1);
                }
                
                // On the first open, both protocols share the transport but address different
                // endpoints, and the reliable one to MCU_ID uses compression. The container
                // written to here comes from OnImportsSatisfied, so that must already have run.
                if (this.deviceProtocol == null)
                {
                    this.deviceProtocol = new LeylineProxyProtocol(new Galmeria.Cosmos.UsbHid.ProtocolV2Endpoint(COSMOS_ID, DONGLE_ID, this.transport));
                    this.m_LeylineProtocol = new LeylineReliableProtocol(new Galmeria.Cosmos.UsbHid.ProtocolV2Endpoint(COSMOS_ID, MCU_ID, this.transport, DatagramV2.CompressionType.COMPRESSED));
                    this.m_ProxiedDevice = new LeylineDevice(this.m_LeylineProtocol as LeylineProtocol);
                    // Limits the reliable protocol to 2 retries for traffic to the proxied device.
                    this.m_LeylineProtocol.Retries = 2;
                    this.m_Fitting = new LeylineProxyFitting(this.deviceProtocol, this.m_LeylineProtocol);

                    this.container.ComposeExportedValue<LeylineProxyProtocol>(this.deviceProtocol);
                    this.container.ComposeExportedValue<ICsrBleConnection>(this.deviceProtocol);
                    this.container.ComposeExportedValue<ICsrGattClient>(this.deviceProtocol);

                    Version protocolVersion;
                    if (this.GetProtocolVersion(out protocolVersion))
                    {
                        this.container.ComposeExportedValue<Version>("CsrBleConnection.Version", BleConnectionVersion(protocolVersion));
                        this.container.ComposeExportedValue<Version>("CsrGattClient.Version", GattClientVersion(protocolVersion));
                    }

                    // Subscribed once, because this branch runs only while the protocol is still
                    // null.
                    this.deviceProtocol.BtControlPairingEnd += new LeylineProxyProtocolCore.BtControlPairingEndEvent(MyOnPairingEnd);
                }
                else
                {
                    // Later opens keep the existing protocol objects and only rebind them to the
                    // new transport, so the fitting, the proxied device and the pairing
                    // subscription carry over.
                    this.deviceProtocol.Reconnect(this.transport);
                    this.m_LeylineProtocol.Reconnect(this.transport);
                }

                // The helpers are rebuilt on every open against the current protocol; LED ids 0
                // and 1 become the LED numbers sent to the device.
                this.ledController = new LedController(new ILedControl[]
                {
                    new CsrLedControl(this.deviceProtocol, "Blue", 0),
                    new CsrLedControl(this.deviceProtocol, "Red", 1)
                 });

                this.buttonController = new ButtonController(new IButtonControl[]
                {
                    new ButtonControl(this.deviceProtocol, "Button1", 0)
                 });

                this.crypto = new HardwareCryptography(this.deviceProtocol);
                this.store = new CsrPersistentStore(this);

                this.GetFirmwareVersion(out firmwareVersion);

                // Performs the same BLE master setup as RefreshProtocol: it runs only for firmware
                // 2.1.0 or later and falls back to OnImportsSatisfied on a CompositionException.
                if (this.GetFirmwareVersion(out firmwareVersion) && firmwareVersion >= new Version(2, 1, 0))
                {
                    try
                    {
                        this.m_BLEMaster = this.container.GetExportedValueOrDefault<IBLEMaster2>("BLEMaster");
                        var tc = this.container.GetExportedValueOrDefault<ITransportChanged>("BLEMaster");
                        if (tc != null)
                        {
                            this.DeviceTransportChanged += delegate (object sender, bool connected)
                            {
                                // Forwards only while the device is in application mode.
                                if (this.DeviceMode == EDeviceMode.Application)
                                {
                                    tc.TransportChanged(sender, connected);
                                }
                            };
                        }
                    }
                    catch (CompositionException)
                    {
                        this.OnImportsSatisfied();
                    }
                }
            }
            else
            {
                // Without a datagram transport the CsrBc handle is tried instead. A failure leaves
                // csrbc null and Open returns without error, so IsOpen then reports false.
                try
                {
                    this.csrbc = OpenCsrBc();
                }
                catch (Exception)
                {
                    /* Ok */
                    this.csrbc = null;
                }
            }
        }

        /// <summary>
        /// Closes the connection before tearing anything down, then disposes the dongle protocol
        /// and proxied device. It drops every helper, so QueryInterface returns null afterwards.
        /// The transport's factory is cleared before the reference is dropped.
        /// </summary>
        public override void Dispose()
        {
            this.Close();
            if (deviceProtocol != null)
            {
                deviceProtocol.Dispose();
                deviceProtocol = null;
            }

            this.m_LeylineProtocol = null;

            if (this.m_ProxiedDevice != null)
            {
                m_ProxiedDevice.Dispose();
                this.m_ProxiedDevice = null;
            }
            this.m_Fitting = null;
            this.ledController = null;
            this.buttonController = null;
            this.crypto = null;
            this.store = null;
            this.m_BLEMaster = null;

            if (null != this.container)
            {
                this.container.Dispose();
            }

            if (this.transport != null)
            {
                this.transport.Factory = null;
                this.transport = null;
            }

            base.Dispose();
        }

        #region CosmosDeviceConnection Members

        /// <summary>
        /// Exactly one path runs: a connected transport is disconnected, or else an existing CsrBc
        /// handle is closed. The protocol objects survive, so the next Open can rebind them.
        /// </summary>
        public override void Close()
        {
            if ((this.transport != null) && (this.transport.IsConnected))
            {
                this.transport.Disconnect();
            }
            else if (this.csrbc != null)
            {
                CloseCsrBc();
            }
            base.Close();
        }

        /// <summary>
        /// Openness is judged by the resource the current mode uses. Application mode checks the
        /// transport; DFU and bootloader modes check the CsrBc handle. Unknown mode is never open.
        /// </summary>
        public override bool IsOpen
        {
            get
            {
                if (this.DeviceMode == EDeviceMode.Application)
                {
                    return (this.transport != null) && (this.transport.IsConnected);
                }
                else if (this.DeviceMode == EDeviceMode.Dfu)
                {
                    return ((this.csrbc != null) && (this.csrbc.IsClosed == false));
                }
                else if (this.DeviceMode == EDeviceMode.Bootloader)
                {
                    return (this.csrbc != null) && (this.csrbc.IsClosed == false);
                }

                return false;
            }
        }

        #endregion

        #region External Interface

        /// <summary>
        /// Returns true at once when already in application mode. From DFU it calls
        /// PrepareForReconnect with the 60 s timeout before the cold reset, then closes the handle
        /// and waits for the device to come back. With waitForReconnect false it returns true right
        /// after the reset, without checking the new mode.
        /// </summary>
        public bool RunApplicationMode(bool waitForReconnect = true)
        {
            if (this.DeviceMode != EDeviceMode.Application)
            {
                if (this.DeviceMode == EDeviceMode.Dfu)
                {
                    if (waitForReconnect)
                    {
                        PrepareForReconnect(reconnectTimeout);
                    }

                    using (var bccmdClient = new BccmdClient(this.csrbc))
                    {
                        bccmdClient.Cold_Reset(); // exits DFU/service mode
                    }
                    // The handle is closed after the reset so that the next Open is not cut short
                    // by an open CsrBc.
                    CloseCsrBc();
                    if (waitForReconnect && (false == WaitForReconnect()))
                    {
                        return false;
                    }
                }
                else if (DeviceMode == EDeviceMode.Bootloader)
                {
                    // Not supported because Bootloader doesn't support talking to the
                    // Dongle over HID, and this device can only talk Cosmos TL messages.
                    throw new NotImplementedException();
                }

                // Unknown mode also reaches this check, and it returns false when waiting was
                // requested.
                if (waitForReconnect && (this.DeviceMode != EDeviceMode.Application))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// From application mode it asks the dongle to enter DFU, and a false call or a nonzero
        /// status returns false at once. From bootloader mode it goes through application mode
        /// first, and both steps wait regardless of waitForReconnect.
        /// </summary>
        public bool RunServiceMode(bool waitForReconnect = true)
        {
            if (this.DeviceMode != EDeviceMode.Dfu)
            {
                if (this.DeviceMode == EDeviceMode.Application)
                {
                    if (waitForReconnect)
                    {
                        PrepareForReconnect(reconnectTimeout);
                    }

                    byte status;

                    if (false == this.deviceProtocol.BtControlDfu(out status) || status != 0)
                    {
                        return false;
                    }

                    if (waitForReconnect && (false == WaitForReconnect()))
                    {
                        return false;
                    }
                }
                else if (this.DeviceMode == EDeviceMode.Bootloader)
                {
                    // No direct way to move from bootloader mode to DFU/Service mode, so run application mode then service mode.
                    if (false == RunApplicationMode(true))
                    {
                        return false;
                    }
                    if (false == RunServiceMode(true))
                    {
                        return false;
                    }
                }

                if (waitForReconnect && this.DeviceMode != EDeviceMode.Dfu)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true at once when already in bootloader mode. From application mode it moves to
        /// service mode and then re-enters this method. A device in DFU mode raises
        /// NotImplementedException.
        /// </summary>
        public bool RunBootLoaderMode(bool waitForReconnect = true)
        {
            if (DeviceMode != EDeviceMode.Bootloader)
            {
                if (DeviceMode == EDeviceMode.Application)
                {
                    if (false == RunServiceMode(true))
                    {
                        return false;
                    }
                    if (false == RunBootLoaderMode(waitForReconnect))
                    {
                        return false;
                    }
                }
                else if (DeviceMode == EDeviceMode.Dfu)
                {
                    throw new NotImplementedException();
                }

                if (waitForReconnect && DeviceMode != EDeviceMode.Bootloader)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Closes the CsrBc object but keeps it, so OpenCsrBc can reopen the same instance.
        /// </summary>
        public void CloseCsrBc()
        {
            if (csrbc != null && csrbc.IsClosed == false)
            {
                csrbc.Close();
            }
        }

        /// <summary>
        /// Creates the handle on first use, or reopens a closed one, both with the argument 15000.
        /// An already open handle is returned unchanged, and exceptions from Open reach the caller.
        /// </summary>
        public CsrBc OpenCsrBc()
        {
            if (null == csrbc)
            {
                this.csrbc = new CsrBc(this.devicePath);
                this.csrbc.Open(15000);
                return csrbc;
            }
            else if (csrbc.IsClosed)
            {
                csrbc.Open(15000);
            }
            return csrbc;
        }

        #endregion
        #endregion
    }
}
