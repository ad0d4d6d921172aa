/*
 * Drives one Orbis USB HID device in the Cosmos framework, adding Orbis-specific firmware, mode
 * and identity queries and the Bluetooth and Nearlink surfaces. MEF builds the object through its
 * importing constructor. OnImportsSatisfied then opens a datagram transport on the device path,
 * wraps it in an OrbisProtocol, and loads firmware-upgrade, developer and settings helpers from
 * plugin assemblies that can import this protocol and device. Almost every query goes through that
 * protocol object, so it has to exist before other members are called. Switching modes resets the
 * device and waits for it to reconnect, and ReconnectNotification passes that event on to the
 * loaded helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Reflection;
using System.Threading;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// Orbis (UsbHid device) specific class
    /// supporting IBluetooth and INearLink.
    /// </summary>
    [Export("Orbis", typeof(ICosmosDevice))]
    public class OrbisDevice : CosmosDevice, IPartImportsSatisfiedNotification, IBluetooth, INearlink, ICosmosDeviceConnection
    {
        // Constructor
        [ImportingConstructor()]
        public OrbisDevice(
            [Import("DevicePath")]
            string devicePath,
            [Import("DeviceInterface")]
            Guid deviceInterface,
            [Import("VirtualDevice")]
            bool virtualDevice)
            : base(devicePath, deviceInterface, virtualDevice)
        {
            // The base class keeps this filter, which holds the USB HID matching parameters for
            // Orbis hardware.
            deviceFilter = new OrbisDeviceFilter();
        }

        // override of CosmosDevice
        protected override void ReconnectNotification()
        {
            // Each helper comes from an optional plugin export and can be null, so each one is
            // checked before the reconnect is forwarded to it.
            if(m_Developer != null)
            {
                m_Developer.ReconnectNotification();
            }
            if(m_FirmwareUpgrade != null)
            {
                m_FirmwareUpgrade.ReconnectNotification();
            }
            if(m_Settings != null)
            {
                m_Settings.ReconnectNotification();
            }
        }

        /// <summary>
        /// Builds the version from the major, minor and build bytes of InfoVersion and ignores the
        /// image-mode byte, so the result is the same in every mode.
        /// </summary>
        public override bool GetFirmwareVersion(out Version version)
        {
            byte imageMode;
            byte versionMajor;
            byte versionMinor;
            byte versionBuild;

            // A failed or missing protocol gives 0.0.0 with false, so callers can tell "unknown"
            // apart from a real version.
            if(m_DeviceProtocol == null)
            {
                version = new Version(0,0,0);
                return false;
            }

            if(!m_DeviceProtocol.InfoVersion(out imageMode, out versionMajor, out versionMinor, out versionBuild))
            {
                version = new Version(0,0,0);
                return false;
            }

            version = new Version(versionMajor, versionMinor, versionBuild);
            return true;
        }

        /// <summary>
        /// This device reports no bootloader version: the result is always 0.0.0 with false.
        /// </summary>
        public override bool GetBootloaderVersion(out Version version)
        {
            version = new Version(0,0,0);
            return false;
        }

        /// <summary>
        /// Uses the same InfoVersion call as GetFirmwareVersion but keeps only the image-mode byte.
        /// </summary>
        public override bool GetDeviceMode(out EDeviceMode deviceMode)
        {
            byte imageMode;
            byte versionMajor;
            byte versionMinor;
            byte versionBuild;

            if(m_DeviceProtocol == null)
            {
                deviceMode = EDeviceMode.Unknown;
                return false;
            }

            if(!m_DeviceProtocol.InfoVersion(out imageMode, out versionMajor, out versionMinor, out versionBuild))
            {
                deviceMode = EDeviceMode.Unknown;
                return false;
            }

            // A mode byte outside 0 to 2 still returns true with Unknown, because the device did
            // answer; false means only that the query failed.
            switch (imageMode)
            {
                case ENAUTILUSOUTPUT_INFO_VERSION_MODE_LOADER:
                    deviceMode = EDeviceMode.Loader;
                    break;

                case ENAUTILUSOUTPUT_INFO_VERSION_MODE_APPLICATION:
                    deviceMode = EDeviceMode.Application;
                    break;

                case ENAUTILUSOUTPUT_INFO_VERSION_MODE_SERVICE:
                    deviceMode = EDeviceMode.Service;
                    break;

                default:
                    deviceMode = EDeviceMode.Unknown;
                    break;
            }

            return true;
        }
        /// <summary>
        /// These mode bytes are matched against the InfoVersion mode and are also passed to
        /// BootRunImage to request a mode.
        /// </summary>
        private const byte ENAUTILUSOUTPUT_INFO_VERSION_MODE_LOADER = 0x00;
        private const byte ENAUTILUSOUTPUT_INFO_VERSION_MODE_APPLICATION = 0x01;
        private const byte ENAUTILUSOUTPUT_INFO_VERSION_MODE_SERVICE = 0x02;


        /// <summary>
        /// The generic protocol version is not reported: the result is always 0.0.0 with false.
        /// </summary>
        public override bool GetProtocolVersion(out Version version)
        {
            version = new Version(0,0,0);
            return false;
        }

        /// <summary>
        /// The Major, Minor and Build fields act as per-component overrides in
        /// Getdll_to_deviceProtocolVersion, and TestSetdll_to_deviceProtocolVersion can replace
        /// them.
        /// </summary>
        private Version TestVersionControl = new Version(1, 1, 1);    // đây sẽ là version của dll_to_device

        /// <summary>
        /// Reads each protocol version byte from the protocol object. A component becomes 0 or 255
        /// when the matching TestVersionControl field is 0 or 255, and any other value leaves the
        /// device byte as it is. For example, with the default 1.1.1 the result is the three device
        /// bytes unchanged, while 0.1.255 forces the first component to 0 and the third to 255.
        /// </summary>
        public override bool Getdll_to_deviceProtocolVersion(out Version version)
        {            
            byte byte_from_device = m_DeviceProtocol.PROTOCOL_VERSION_NAUTILUS();
            if(TestVersionControl.Major == 0)
            {
                byte_from_device = 0;
            }
            if (TestVersionControl.Major == 255)
            {
                byte_from_device = 255;
            }
            
            byte byte_from_device_2 = m_DeviceProtocol.PROTOCOL_VERSION_MAJOR();
            if (TestVersionControl.Minor == 0)
            {
                byte_from_device_2 = 0;
            }
            if (TestVersionControl.Minor == 255)
            {
                byte_from_device_2 = 255;
            }
            
            byte byte_from_device_3 = m_DeviceProtocol.PROTOCOL_VERSION_MINOR();
            if (TestVersionControl.Build == 0)
            {
                byte_from_device_3 = 0;
            }
            if (TestVersionControl.Build == 255)
            {
                byte_from_device_3 = 255;
            }
            version = new Version(byte_from_device, byte_from_device_2, byte_from_device_3);
            return true;
        }
        /// <summary>
        /// Only the stored override is replaced; nothing is sent to the device, and the call always
        /// returns true.
        /// </summary>
        public override bool TestSetdll_to_deviceProtocolVersion(Version version)
        {
            TestVersionControl = version;
            return true;
        }

        /// <summary>
        /// ApplicationIntegrity is asynchronous.
        /// When in APPLICATION mode this should be
        /// polled until the result is either
        /// pass or fail.
        /// </summary>
        /// <param name="iMaxWaitTime">Max time in mSec.</param>
        /// <param name="iPollInterval">mSec between polls. (>10mSec)</param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public bool CheckApplicationIntegrity(int iMaxWaitTime, int iPollInterval, out String errorMessage)
        {
            // The status is read again on every pass; the pending value 0x00 keeps the loop going.
            byte integrityStatus;
            int waitTime = 0;

            // ensure poll interval is at least 10mSec
            if(iPollInterval < 10)
            {
                // Values below 10 are raised to 10. This also stops a zero or negative interval
                // from turning the loop into a busy spin that never adds to waitTime.
                iPollInterval = 10;
            }

            // This is a do-while loop, so at least one poll always happens. With iMaxWaitTime 1000
            // and an interval of 100, the polls happen at waitTime 0 to 900, which is ten polls,
            // and the loop exits after the tenth sleep brings waitTime to 1000.
            do
            {
                // poll in bootloader or kiosk mode
                if(!m_DeviceProtocol.ApplicationIntegrity(out integrityStatus))
                {
                    errorMessage = "ApplicationIntegrity failed";
                    return false;
                }

                // check for final results
                if(integrityStatus == ENAUTILUSOUTPUT_APPLICATION_INTEGRITY_STATUS_OK)
                {
                    // passed
                    errorMessage = null;
                    return true;

                }
                else if(integrityStatus == ENAUTILUSOUTPUT_APPLICATION_INTEGRITY_STATUS_FAIL)
                {
                    // failed
                    string safeModeCause = "Unknown";
                    char[] safeModeCauseChars;

                    // The cause arrives as a fixed char buffer and is cut at its first NUL. If the
                    // cause cannot be read, the message says "Unknown".
                    if(m_DeviceProtocol.ApplicationSafeModeCause(out safeModeCauseChars))
                    {
                        safeModeCause = new String(safeModeCauseChars);
                        int terminator = safeModeCause.IndexOf('\0');
                        if(terminator > 0)
                        {
                            safeModeCause = safeModeCause.Remove(terminator);
                        }
                    }

                    errorMessage = "Application Integrity Status failed: " + safeModeCause;
                    return false;
                }

                // must be pending, just loop
                Thread.Sleep(iPollInterval);
                // Only the sleep time is counted, not the time spent in the protocol calls, so the
                // real elapsed time can be longer than iMaxWaitTime.
                waitTime = waitTime + iPollInterval;

            } while (waitTime < iMaxWaitTime);

            // loop timeout
            errorMessage = "ApplicationIntegrity pending timeout";
            return false;
        }

        /// <summary>
        /// Returns true straight away, without a reset, when the device already reports the
        /// requested mode. Otherwise it requests the mode, waits for the device to reconnect, and
        /// reads the mode again to confirm the switch.
        /// </summary>
        public bool RunImageMode(byte ImageMode)
        {
            DebugLogger.WriteLine("RunImageMode: Requested Image Mode = " + ImageMode.ToString());
            byte ImageMode_Now;
            byte Version_major;
            byte Version_minor;
            byte Version_build;
            // ask the device which image mode it is in
            if (!m_DeviceProtocol.InfoVersion(out ImageMode_Now, out Version_major, out Version_minor, out Version_build))
            {
                return false;
            }


            DebugLogger.WriteLine("RunImageMode: Detected Image Mode = " + ImageMode_Now.ToString());
            // If device has different mode as requested
            if(ImageMode_Now != ImageMode)
            {
                // This has to come before BootRunImage: the device resets soon after that call,
                // and the reconnect wait must already be prepared for that reset.
                PrepareForReconnect(10000);   //10 second long timeout				
                // causes the device to reset itself soon after is called.
                // a result of 0 means the request was rejected
                byte OnRun;
                if (!m_DeviceProtocol.BootRunImage(ImageMode, out OnRun))
                {
                    return false;
                }
                if (OnRun == 0)
                {
                    return false;
                }
                // After the reset, the protocol is queried again, and that query succeeds only if
                // the device came back within the wait set above.
                if (!WaitForReconnect())
                {
                    return false;
                }
                // try again
                if (!m_DeviceProtocol.InfoVersion(out ImageMode_Now, out Version_major, out Version_minor, out Version_build))
                {
                   return false;
                }
                // check if it works, or if it didnt
                if (ImageMode_Now != ImageMode)
                {
                    // The device came back but is still in another mode, for example because that
                    // image is missing, so the request counts as failed.
                    return false;
                }
            }
            DebugLogger.WriteLine("RunImageMode: Resulting Image Mode = " + ImageMode_Now.ToString());
            return true;
        }

        /// <summary>
        /// The three wrappers pass the loader, application and service mode bytes to RunImageMode.
        /// </summary>
        public bool RunBootloaderMode()
        {
            return RunImageMode(ENAUTILUSOUTPUT_INFO_VERSION_MODE_LOADER); 
        }

        public bool RunApplicationMode()
        {
            return RunImageMode(ENAUTILUSOUTPUT_INFO_VERSION_MODE_APPLICATION);
        }

        public bool RunServiceMode()
        {
            return RunImageMode(ENAUTILUSOUTPUT_INFO_VERSION_MODE_SERVICE);
        }

        // override of CosmosDevice
        public override bool GetSerialNumber(out Int32 serial)
        {
            // Reads setting key 0 from target 0, collection 0. This works only in application or
            // service mode, and otherwise gives -1 with false.
            Int32? tempSerial = ReadSettingDirect(0x00, 0x00, 0x00000);
            if (tempSerial.HasValue)
            {
                serial = tempSerial.Value;
                return true;
            }

            serial = -1;
            return false;
        }

        public override bool GetProduct(out String product)
        {
            char[] value;

            // The product, vendor and board queries all turn a char buffer into a string cut at
            // its first NUL, and give an empty string with false on failure.
            if (!m_DeviceProtocol.InfoProduct(out value))
            {
                product = "";
                return false;
            }

            // Convert to string
            String tempString = new String(value);

            // Don't return null characters to caller
            int index = tempString.IndexOf('\0');
            if (index > 0)
            {
                tempString = tempString.Remove(index);
            }

            product = tempString;

            return true;
        }

        public override bool GetVendor(out String vendor)
        {
            char[] value;

            if (!m_DeviceProtocol.InfoVendor(out value))
            {
                vendor = "";
                return false;
            }

            // Convert to string
            String tempString = new String(value);

            // Don't return null characters to caller
            int index = tempString.IndexOf('\0');
            if (index > 0)
            {
                tempString = tempString.Remove(index);
            }

            vendor = tempString;

            return true;
        }

        // override of CosmosDevice
        public override bool GetDeviceOemId(out Int32 oem)
        {
            // Reads the OEM id the same way as the serial number, but with setting key 2.
            Int32? tempOem = ReadSettingDirect(0x00, 0x00, 0x00002);
            if (tempOem.HasValue)
            {
                oem = tempOem.Value;
                return true;
            }

            oem = -1;
            return false;
        }

        // override of CosmosDevice
        public override bool GetCompanyId(out Int32 company)
        {
            company = -1;
            return false;
        }

        public override bool GetBoard(out String board)
        {
            char[] value;

            if (!m_DeviceProtocol.InfoBoard(out value))
            {
                board = "";
                return false;
            }

            // Convert to string
            String tempString = new String(value);

            // Don't return null characters to caller
            int index = tempString.IndexOf('\0');
            if (index > 0)
            {
                tempString = tempString.Remove(index);
            }

            board = tempString;

            return true;
        }

        // override of CosmosDevice
        public override IFirmwareUpgrade FirmwareUpgrade
        {
            get
            {
                return m_FirmwareUpgrade;
            }
        }

        // override of CosmosDevice
        public override ISettings Settings
        {
            get
            {
                // Settings are offered only in application or service mode, the same modes that
                // ReadSettingDirect needs; in any other mode this returns null even if the plugin
                // was loaded.
                if (deviceMode == EDeviceMode.Application || deviceMode == EDeviceMode.Service)
                {
                    return m_Settings;
                }
                else
                {
                    return null;
                }
            }
        }

        // override of CosmosDevice
        public override INearlink Nearlink
        {
            get
            {
                // The device object is its own Nearlink interface, but only in service mode.
                if (deviceMode != EDeviceMode.Service)
                {
                    return null;
                }
                else
                {
                    return this;
                }
            }
        }

        // override of CosmosDevice
        public override IBluetooth Bluetooth
        {
            get
            {
                // The device object is its own Bluetooth interface, but only in application mode.
                if (deviceMode != EDeviceMode.Application)
                {
                    return null;
                }
                else
                {
                    return this;
                }
            }
        }

        // override of CosmosDevice
        public override ICosmosDeveloper Developer
        {
            get
            {
                return m_Developer;
            }
        }

 /// <summary>
        /// Called when MEF composible parts have been imported.
        /// Apply manual MEF composition.
        /// </summary>
        public void OnImportsSatisfied()
        {
            // Load Orbis specific parts
            String srcDirectory = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().EscapedCodeBase).LocalPath);
            // The plugins are loaded from the folder of the executing assembly, from files
            // matching *.CosmosPlugin.dll.
            DirectoryCatalog catalog = new DirectoryCatalog(srcDirectory, "*.CosmosPlugin.dll");
            CompositionContainer container = new CompositionContainer(catalog);

            // Setup protocol
            transport = new UsbHid.DatagramTransport(devicePath);
            // The transport's factory creates a new Datagram for each datagram it needs.
            transport.Factory = new DatagramFactory(delegate() { return new Datagram(); } );
            m_DeviceProtocol = new OrbisProtocol(new ProtocolEndpoint(transport));
            // The protocol and this device are added to the container before any exports are
            // requested, so that plugin parts which import them can be composed.
            container.ComposeExportedValue<OrbisProtocol>(m_DeviceProtocol);
            container.ComposeExportedValue<OrbisDevice>(this);

            // Link my utilities
            m_FirmwareUpgrade = container.GetExportedValueOrDefault<IFirmwareUpgrade>("Orbis");
            m_Developer = container.GetExportedValueOrDefault<ICosmosDeveloper>("Orbis");
            m_Settings = container.GetExportedValueOrDefault<ISettings>("Orbis");
        }

        //
        // Private functions
        //
        // Assumes device is in application or service mode.
        private Int32? ReadSettingDirect(byte target, byte collection, UInt16 key)
        {
            // Assumes device is in application or service mode.
            if (deviceMode == EDeviceMode.Application || deviceMode == EDeviceMode.Service)
            {
                // The settings interface uses a status value of 1 to accept both the open and the
                // read; any other status, or a failed call, gives null.
                byte status;

                // Open Settings Interface
                if (m_DeviceProtocol.SettingsInterfaceOpen(target, out status))
                {
                    if (status == 1)
                    {
                        // The finally block closes the interface on every path after a successful
                        // open, including a failed read or an exception. The close result is
                        // ignored.
                        try
                        {
                            // Read Setting
                            Int32 settingValue;

                            if (m_DeviceProtocol.SettingsInterfaceRead(target, collection, key, out settingValue, out status))
                            {
                                if (status == 1)
                                {
                                    return settingValue;
                                }
                            }
                        }
                        finally
                        {
                            // Close Settings Interface
                            m_DeviceProtocol.SettingsInterfaceClose(target, out status);
                        }
                    }
                }
            }

            // Null covers every failure: the wrong mode, a refused open, or a failed or refused
            // read.
            return null;
        }

        // IBluetooth interface implementation

        public bool ClearPairings()
        {
            // Pairings are cleared with a single protocol command; connect and disconnect are not
            // available on this device and return false.
            return m_DeviceProtocol.ApplicationClearPairings();
        }

        public bool Disconnect()
        {
            return false;  // not supported with Orbis (or Coda)
        }

        public bool Connect()
        {
            return false;  // not supported with Orbis (or Coda)
        }

        public event OnPairingEndEvent OnPairingEnd
        {
            add 
            {
                // Adding a handler throws, but removing one does nothing, so unsubscribe code
                // written for other devices still runs here.
                throw new NotImplementedException();
            }
            remove 
            {
                // It's OK to remove an event which does not exist
            }
        }

        // INearlink interface implementation
        public bool RxSupported
        {
            get 
            {
                // Orbis does not support Rx.
                return false; 
            }
        }

        public bool TxSupported
        {
            get
            {
                // Orbis does support Tx
                return true;
            }
        }

        public bool SetPreambleLength(byte numberOfBits)
        {
            throw new NotImplementedException();
        }

        public bool SendRaw(byte[] Payload, out NearlinkStatus status)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Sends a Nearlink packet and returns the transport result, while status gives the remote
        /// result: an inner status of 1 means Success, and anything else means TxError.
        /// </summary>
        public bool Send(NearlinkTx txMessage, out NearlinkStatus status)
        {
            byte innerStatus;

            // Create local variables for SrcAddress
            Byte[] SrcInterface = new Byte[5];
            // Each address becomes five bytes: the vendor byte, then the 32-bit address with its
            // bytes reversed from BitConverter order. On a little-endian host, 0x12345678 gives 78
            // 56 34 12 and then, after the reverse, 12 34 56 78.
            SrcInterface[0] = txMessage.Packet.SrcAddress.Vendor;
            Array.Copy(BitConverter.GetBytes(txMessage.Packet.SrcAddress.Address), 0, SrcInterface, 1, 4);
            Array.Reverse(SrcInterface, 1, 4); // Flip byte order.

            // Create local variables for DestAddress
            Byte[] DestInterface = new Byte[5];
            DestInterface[0] = txMessage.Packet.DestAddress.Vendor;
            Array.Copy(BitConverter.GetBytes(txMessage.Packet.DestAddress.Address), 0, DestInterface, 1, 4);
            Array.Reverse(DestInterface, 1, 4); // Flip byte order.

            // Make device call
            bool deviceStatus = m_DeviceProtocol.ServiceNearlinkRemote(SrcInterface, DestInterface,
                txMessage.Packet.Payload, (byte)txMessage.Packet.Payload.Length, out innerStatus);

            // The device reports the payload length as a single byte. The transport result and the
            // remote status are reported separately, so a true return can still come with TxError.
            if(innerStatus == 1)
            {
                status = NearlinkStatus.Success;
                return deviceStatus;
            }

            // remote result fail
            status = NearlinkStatus.TxError;
            return deviceStatus;
        }

        public bool SendReceive(NearlinkTx txMessage, out NearlinkRx rxMessage, out NearlinkStatus status)
        {
            throw new NotImplementedException();
        }


        public bool GetNextReceived(out NearlinkRx rxMessage, out NearlinkStatus status)
        {
            throw new NotImplementedException();
        }

        public bool Receive(ushort TimeOut, out ExtNearlinkRx ExtRXMessage, out NearlinkStatus status)
        {
            throw new NotImplementedException();
        }

/// <summary>
        /// Start reception processing (background)
        /// Must be called to start the background thread task
        /// that polls and handles incoming receive messages.
        /// </summary>
        /// <returns></returns>
        public bool ReceiveStart()
        {
            throw new NotImplementedException();
        }


        /// <summary>
        /// Stop reception processing (background)
        /// Kills BG task.
        /// </summary>
        /// <returns></returns>
        public bool ReceiveStop()
        {
            throw new NotImplementedException();
        }

        // INearlink Pro interface
        public INearlinkLego2 GetLego2()
        {
            return null;
        }


        // Orbis Protocol return values
        private const byte ENAUTILUSOUTPUT_APPLICATION_INTEGRITY_STATUS_PENDING = 0x00;
        /// <summary>
        /// These are the status bytes that CheckApplicationIntegrity compares: 0x00 is pending,
        /// 0x01 is passed and 0x02 is failed.
        /// </summary>
        private const byte ENAUTILUSOUTPUT_APPLICATION_INTEGRITY_STATUS_OK = 0x01;
        private const byte ENAUTILUSOUTPUT_APPLICATION_INTEGRITY_STATUS_FAIL = 0x02;
                
        // Private data
        private ICosmosDeveloper m_Developer;
        /// <summary>
        /// These helpers are set only in OnImportsSatisfied and may be null when no plugin exports
        /// them. m_DeviceProtocol is the shared protocol object that the plugins also import.
        /// </summary>
        private IFirmwareUpgrade m_FirmwareUpgrade;
        private ISettings m_Settings;
        private OrbisProtocol m_DeviceProtocol;

        /// <summary>
        /// This logger is static, so all OrbisDevice instances write to the same log file.
        /// </summary>
        private static DebugLogger DebugLogger = new DebugLogger("OrbisDeviceLog.txt", false, false);
    }
}
