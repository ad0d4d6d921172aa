using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Galmeria.Cosmos.UsbHid;
namespace Galmeria.Cosmos
{
    /// <summary>
    /// Cosmos device
    /// </summary>
    [Export("Leyline", typeof(ICosmosDevice))]
    public class LeylineDevice : CosmosDevice, IPartImportsSatisfiedNotification, ICosmosDeviceConnection
    {

        #region Private field members definitions
        /// <summary>
        /// Fittings interface
        /// </summary>
        private ICosmosDeveloper m_Developer;
        /// <summary>
        /// The firmware-upgrade and settings parts stay null when the test constructor is used,
        /// because that constructor composes only the essentials.
        /// </summary>
        private IFirmwareUpgrade m_FirmwareUpgrade;
        private IFittingDevice m_Fitting;
        private INearlink m_Nearlink;
        private ISettings m_Settings;
        #endregion

        /// <summary>
        /// Declared but not read anywhere in this class.
        /// </summary>
        private const int RETRY_CNT = 2;

        /// <summary>
        /// Every device query goes through this protocol; it is null after Dispose, and only some
        /// getters check for that.
        /// </summary>
        private LeylineProtocol m_DeviceProtocol;

        /// <summary>
        /// for testing giving the device a version number
        /// </summary>
        private System.Version TestVersionControl = new System.Version(major: 1, minor: 1, build: 1);

        #region Public interface
        #region Public constructors
        /// <summary>
        /// Constructor used when this class is created from production code.  This is called via MEF 
        /// </summary>
        /// <param name="devicePath">OS device path</param>
        /// <param name="deviceInterface">Hardware device interface GUID</param>
        /// <param name="virtualDevice">True if this is a virtual device</param>
        [ImportingConstructor]
        public LeylineDevice([Import("DevicePath")] string devicePath, [Import("DeviceInterface")] Guid deviceInterface, [Import("VirtualDevice")] bool virtualDevice) :
            base(devicePath, deviceInterface, virtualDevice)
        {
            // Each production instance gets its own filter instance, which Dispose releases.
            deviceFilter = new LeylineDeviceFilter();
        }

        /// <summary>
        /// Constructor used by unit tests to get the communication protocol handle in the OnImportsSatisfied function 
        /// </summary>
        /// <param name="protocol">Cosmos communication protocol handle</param>
        public LeylineDevice(LeylineProtocol protocol) : base(null, new Guid(), false)
        {
            // The test constructor uses no transport or device path, so the caller must hand in a
            // protocol that is already connected or faked.
            this.deviceFilter = new LeylineDeviceFilter();
            this.m_DeviceProtocol = protocol;
            // Composition here leaves out settings and firmware upgrade, so those properties
            // return null for test-built devices.
            this.CreateInterfaces(false);
        }
        #endregion
        public override void Dispose()
        {
            // References are only cleared here; the parts composed by MEF are not disposed by this
            // method.
            this.deviceFilter = null;
            this.m_Developer = null;
            this.m_FirmwareUpgrade = null;
            this.m_Fitting = null;
            this.m_Nearlink = null;
            this.m_Settings = null;
            this.m_DeviceProtocol = null;
            // The base class is disposed last, after the local references are cleared.
            base.Dispose();
        }
        #region Device interface implementation
        /// <summary>
        /// Get the Firmware version (Application or Service)
        /// </summary>
        /// <param name="version">Firmware version (Major, Minor, Build)</param>
        /// <returns>True if the firmware version could be retrieved, otherwise false</returns>
        public override bool GetFirmwareVersion(out System.Version version)
        {
            byte ImageMode;
            byte ImageMajor, ImageMinor, ImageBuild;

            // The null check lets this method return false after Dispose instead of throwing.
            if (this.m_DeviceProtocol != null && this.m_DeviceProtocol.InfoVersion(out ImageMode, out ImageMajor, out ImageMinor, out ImageBuild))
            {
                // Only the three version bytes are used; the image mode byte that comes back with
                // them is ignored here.
                version = new System.Version(ImageMajor, ImageMinor, ImageBuild);
                return true;
            }
            else
            {
                version = new System.Version(0, 0, 0);
                return false;
            }
        }
        /// <summary>
        /// Get the Bootloader version
        /// </summary>
        /// <param name="version">Firmware version (Major, Minor, Build)</param>
        /// <returns>True if the bootloader version could be retrieved, otherwise false</returns>
        public override bool GetBootloaderVersion(out System.Version version)
        {
            // This device never reports a bootloader version, so callers always get 0.0.0 and
            // false.
            version = new System.Version(0, 0, 0);
            return false;
        }
        /// <summary>
        /// Get the device mode (Bootloader, Application, Service)
        /// </summary>
        /// <param name="deviceMode">Device current mode of operation</param>
        /// <returns>True if the device mode could be retrieved, otherwise false</returns>
        public override bool GetDeviceMode(out EDeviceMode deviceMode)
        {
            byte ImageMode;
            byte ImageMajor, ImageMinor, ImageBuild;

            if (this.m_DeviceProtocol != null && this.m_DeviceProtocol.InfoVersion(out ImageMode, out ImageMajor, out ImageMinor, out ImageBuild))
            {
                // Image mode bytes map 0 to Bootloader, 1 to Application and 2 to Service, the
                // same values passed to RunImageMode.
                switch (ImageMode)
                {
                    case 0:
                        deviceMode = EDeviceMode.Bootloader;
                        break;
                    case 1:
                        deviceMode = EDeviceMode.Application;
                        break;
                    case 2:
                        deviceMode = EDeviceMode.Service;
                        break;
                    default:
                        deviceMode = EDeviceMode.Unknown;
                        break;
                }
                // This returns true even for an unrecognised mode byte, so callers must also check
                // for EDeviceMode.Unknown.
                return true;
            }
            else
            {
                deviceMode = EDeviceMode.Unknown;
                return false;
            }
        }
        /// <summary>
        /// Get the communication protocol version from the device
        /// </summary>
        /// <param name="version">Protocol version (Major, Minor, Build)</param>
        /// <returns>True if the protocol version could be retrieved, otherwise false</returns>
        public override bool GetProtocolVersion(out System.Version version)
        {
            byte ProtocolMajor, ProtocolMinor, ProtocolBuild;

            if (this.m_DeviceProtocol != null && this.m_DeviceProtocol.InfoProtocolVersion(out ProtocolMajor,
                                                                                           out ProtocolMinor, out ProtocolBuild))
            {
                version = new System.Version(ProtocolMajor, ProtocolMinor, ProtocolBuild);
                return true;
            }

            version = new System.Version(0, 0, 0);
            return false;
        }

        /// <summary>
        /// Get the communication protocol current in use dll_to_deviceLibrary 
        /// </summary>
        /// <param name="version">Protocol version (Major, Minor, Build)</param>
        /// <returns>True if the protocol version could be retrieved, otherwise false</returns>
        public override bool Getdll_to_deviceProtocolVersion(out System.Version version)
        {

            // Unlike the other getters, this method has no null check on the protocol and always
            // returns true.
            byte ProtocolMajorNautilus, ProtocolMajor, ProtocolMinor;

            ProtocolMajorNautilus = this.m_DeviceProtocol.PROTOCOL_VERSION_NAUTILUS();
            // A TestVersionControl component of 0 or 255 forces the matching protocol byte to that
            // value; any other value leaves the real byte as it is. For example, test version
            // 0.255.7 gives 0.255.<real minor>.
            if (this.TestVersionControl.Major == 0)
            {
                ProtocolMajorNautilus = 0;
            }
            if (this.TestVersionControl.Major == 255)
            {
                ProtocolMajorNautilus = 255;
            }
            ProtocolMajor = this.m_DeviceProtocol.PROTOCOL_VERSION_MAJOR();
            if (TestVersionControl.Minor == 0) { ProtocolMajor = 0; }

            if (TestVersionControl.Minor == 255)
            {
                ProtocolMajor = 255;
            }

            ProtocolMinor = this.m_DeviceProtocol.PROTOCOL_VERSION_MINOR();

            if (TestVersionControl.Build == 0)
            {
                ProtocolMinor = 0;
            }

            if (TestVersionControl.Build == 255)
            {
                ProtocolMinor = 255;
            }

            // The components are moved one place along: the Nautilus byte becomes Major, the
            // protocol major becomes Minor and the protocol minor becomes Build.
            version = new System.Version(ProtocolMajorNautilus, ProtocolMajor, ProtocolMinor);

            return true;
        }

        /// <summary>
        ///  now to allow all versions of firmware  to test 
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public override bool TestSetdll_to_deviceProtocolVersion(System.Version version)
        {
            // This replaces the override that Getdll_to_deviceProtocolVersion uses; a null version
            // would make that method throw.
            this.TestVersionControl = version;

            return true;
        }
        #region implementaion for specific fitting-firmware product

        /// <summary>
        /// Check the application can be safely used. 
        /// </summary>
        /// <param name="iMaxWaitTime">time to check if for the application image</param>
        /// <param name="iPollInterval">time to check if check again</param>
        /// <param name="errorMessage">Error message if Device is not safe to use, otherwise null</param>
        /// <returns>True if device is safe to use, otherwise false</returns>
        public bool CheckApplicationIntegrity(int iMaxWaitTime, int iPollInterval, out string errorMessage)
        {
            // Neither the wait time nor the poll interval is used; the check runs once and does
            // not retry.
            byte Status;

            // Check if the APP image is in SafeMode
            if (!this.m_DeviceProtocol.ApplicationIsSafeMode(out Status))
            {
                errorMessage = "Nautilus call ApplicationIsSafeMode failed";
                return false;
            }

            // Any non-zero status means the image is in safe mode.
            if (Status != 0)
            {
                errorMessage = "Application is in Safe Mode";
                return false;
            }


            errorMessage = null;
            return true;
        }
        /// <summary>
        /// See if the target image is running - if not, ask device to switch and 
        /// wait for reconnect
        /// </summary>
        /// <param name="ImageMode">The desired image mode, Bootloader, Application
        /// or Service</param>
        /// <param name="errMsg">Error message if device mode could not be run,
        /// otherwise empty</param>
        /// <returns></returns>
        private bool RunImageMode(byte ImageMode, out string errMsg)
        {
            byte ActiveMode;
            byte ImageMajor, ImageMinor, ImageBuild;

            // Check which image is currently running
            errMsg = "";
            if (!this.m_DeviceProtocol.InfoVersion(out ActiveMode, out ImageMajor, out ImageMinor, out ImageBuild))
            {
                errMsg = "Error, No connection to device";
                return false;
            }

            // ImageMode != targetmode ?
            if (ActiveMode != ImageMode)
            {
                // The device is prepared for a reconnect before the switch command is sent,
                // because switching images drops the USB link; the wait is 10000.
                this.PrepareForReconnect(10000);
                if (!this.m_DeviceProtocol.BootRunImage(ImageMode, out byte Status))
                {
                    errMsg = "Error, Connection to device appears to be lost. Image selection command failed";
                    return false;
                }
                // Here a status of 0 means the switch was refused, unlike the safe-mode check,
                // where 0 means success.
                if (Status == 0)
                {
                    errMsg = "Error, Device failed to enter selected image mode";
                    return false;
                }
                if (!this.WaitForReconnect())
                {
                    errMsg = "Error, The device did not reconnect";
                    return false;
                }

                // The mode is read again after the reconnect, because reconnecting alone does not
                // prove the requested image is running.
                if (!this.m_DeviceProtocol.InfoVersion(out ActiveMode, out ImageMajor, out ImageMinor, out ImageBuild))
                {
                    errMsg = "Error, No connection to device after reconnect";
                    return false;
                }
                if (ActiveMode != ImageMode)
                {
                    errMsg = string.Format("Error, Device did not switch to selected mode. Active mode = {0}, requested mode = {1}", ActiveMode, ImageMode);
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// See if the target image is running - if not, ask device to switch to
        /// bootloader and wait for reconnect
        /// </summary>
        /// <param name="errMsg">Error message if device could not switch
        /// to bootloader, otherwise empty</param>
        /// <returns></returns>
        public bool RunBootloaderMode(out string errMsg)
        {
            return this.RunImageMode(0, out errMsg);
        }
        /// <summary>
        /// See if the target image is running - if not, ask device to switch to
        /// application and wait for reconnect
        /// </summary>
        /// <param name="errMsg">Error message if device could not switch
        /// to application, otherwise empty</param>
        /// <returns></returns>
        public bool RunApplicationMode(out string errMsg)
        {
            return this.RunImageMode(1, out errMsg);
        }
        /// <summary>
        /// See if the target image is running - if not, ask device to switch to
        /// service and wait for reconnect
        /// </summary>
        /// <param name="errMsg">Error message if device could not switch
        /// to service, otherwise empty</param>
        /// <returns></returns>
        public bool RunServiceMode(out string errMsg)
        {
            return this.RunImageMode(2, out errMsg);
        }
        #endregion
        /// <summary>
        /// Get the device serial number
        /// </summary>
        /// <param name="serial">Handset serial number</param>
        /// <returns>True if the handset serial number could be retrieved, otherwise false</returns>
        public override bool GetSerialNumber(out int serial)
        {
            byte Status;

            // The settings interface must be opened and report status 1 before the read; the
            // serial number is the value at index 0.
            if (this.m_DeviceProtocol.SettingsInterfaceOpen(0, out Status) &&
                (Status == 1) &&
                this.m_DeviceProtocol.SettingsInterfaceRead(0,
                                                            0,
                                                            0, out serial, out Status) &&
                (Status == 1))
            {
                return true;
            }

            // On failure the value is always -1, whatever the read may have written.
            serial = -1;
            return false;
        }
        /// <summary>
        /// Get the device product code
        /// </summary>
        /// <param name="product">Product code (a maximum of 11 chars)</param>
        /// <returns>True if the product code could be retrieved, otherwise false</returns>
        public override bool GetProduct(out string product)
        {
            char[] carr;

            if (!this.m_DeviceProtocol.InfoProduct(out carr))
            {
                product = "";
                return false;
            }

            // We may have to truncate the string
            string str = new string(carr); // Converts an array of chars to a string
            // The device returns a fixed-length buffer padded with nulls, so everything from the
            // first null onward is dropped.
            int index = str.IndexOf('\0');
            if (index >= 0) { str = str.Remove(index); }

            product = str;
            return true;
        }
        /// <summary>
        /// Get the device vendor code
        /// </summary>
        /// <param name="vendor">Vendor code (a maximum of 8 chars)</param>
        /// <returns>True if the vendor code could be retrieved, otherwise false</returns>
        public override bool GetVendor(out string vendor)
        {
            char[] carr;

            if (!this.m_DeviceProtocol.InfoVendor(out carr))
            {
                vendor = "";
                return false;
            }

            // We may have to truncate the string
            string str = new string(carr); // Converts an array of chars to a string
            int index = str.IndexOf('\0');
            if (index >= 0) { str = str.Remove(index); }

            vendor = str;
            return true;
        }
        /// <summary>
        /// Get the device Oem Id
        /// </summary>
        /// <param name="oem">OEM Id</param>
        /// <returns>True if the OEM Id could be retrieved, otherwise false</returns>
        public override bool GetDeviceOemId(out int oem)
        {
            oem = -1;
            return false;
        }
        /// <summary>
        /// Get the device Company Id
        /// </summary>
        /// <param name="company">Company Id</param>
        /// <returns>True if the Company Id could be retrieved, otherwise false</returns>
        public override bool GetCompanyId(out int company)
        {
            company = -1;
            return false;
        }
        /// <summary>
        /// Get the device board name
        /// </summary>
        /// <param name="board">Board name (a maximum of 11 chars)</param>
        /// <returns>True if the board name could be retrieved, otherwise false</returns>
        public override bool GetBoard(out string board)
        {
            char[] carr;

            if (!this.m_DeviceProtocol.InfoBoard(out carr))
            {
                board = "";
                return false;
            }

            // We may have to truncate the string
            string str = new string(carr); // Converts an array of chars to a string
            int index = str.IndexOf('\0');
            if (index >= 0) { str = str.Remove(index); }

            board = str;
            return true;
        }

        #region ICosmosDevice Interface Implementation

        /// <summary>
        /// Interface for Fitting
        /// </summary>
        public override Cosmos.IFittingDevice Fitting
        {
            get
            {
                // No need when an application image is not running
                if (this.deviceMode == EDeviceMode.Application)
                {
                    // This reads the cached deviceMode rather than querying the device, so it may
                    // be stale until the base class updates it.
                    return this.m_Fitting;
                }

                return null;
            }
        }
        /// <summary>
        /// Interface for Nearlink
        /// </summary>
        public override Cosmos.INearlink Nearlink
        {
            get
            {
                // No need when a service image is not running
                if (this.deviceMode == EDeviceMode.Service)
                {
                    return this.m_Nearlink;
                }

                return null;
            }
        }
        /// <summary>
        /// Interface for Upgrading
        /// </summary>
        public override Cosmos.IFirmwareUpgrade FirmwareUpgrade
        {
            // Unlike the other parts, firmware upgrade and the developer interface are offered in
            // every mode.
            get { return this.m_FirmwareUpgrade; }
        }
        /// <summary>
        /// Interface for Settings
        /// </summary>
        public override Cosmos.ISettings Settings
        {
            get
            {
                // No need when neither an application nor a service image is running
                if (this.deviceMode == EDeviceMode.Application || this.deviceMode == EDeviceMode.Service)
                {
                    return this.m_Settings;
                }

                return null;
            }
        }
        /// <summary>
        /// Interface for Product and protocol dveloper
        /// </summary>
        public override ICosmosDeveloper Developer
        {
            get { return this.m_Developer; }
        }
        #endregion
        #endregion

        #endregion
        #region Private constructors
        /// <summary>
        /// Called after constrction from production code for each device found.  Sets up the device
        /// </summary>
        public void OnImportsSatisfied()
        {
            // The order matters: the transport and its datagram factory must exist before the
            // protocol is built on them, and the protocol must exist before composition exports
            // it.
            transport = new DatagramTransport(this.devicePath);
            ((INautilusTransport)transport).Factory = new DatagramFactory(() => { return new Datagram(); });
            m_DeviceProtocol = new LeylineProtocol(new ProtocolEndpoint((INautilusTransport)transport));
            CreateInterfaces(true);
        }

        /// <summary>
        /// Create part of this class from MEF parts and create other parts if specified
        /// </summary>
        /// <param name="createAll">if true then create eerything, otherwise create just essentials</param>
        void CreateInterfaces(bool createAll)
        {
            // Find the folder containing plugins/extensions
            string executablePath = new Uri(Assembly.GetExecutingAssembly().EscapedCodeBase).LocalPath;
            // Only assemblies in this plugin's own folder whose names end in .CosmosPlugin.dll are
            // scanned for parts.
            var catalog = new DirectoryCatalog(
                          path: System.IO.Path.GetDirectoryName(executablePath),
                          searchPattern: "*.CosmosPlugin.dll");

            // Compose extension exporting full device: firstly the catalog, then the communication protocol
            var container = new CompositionContainer(catalog);
            // The protocol and this device are exported into the container so that the parts being
            // imported can receive them.
            AttributedModelServices.ComposeExportedValue(container, this.m_DeviceProtocol);
            AttributedModelServices.ComposeExportedValue(container, this);

            // Get the interfaces that this device supports
            this.m_Fitting = container.GetExportedValueOrDefault<Cosmos.IFittingDevice>("Leyline");
            this.m_Nearlink = container.GetExportedValueOrDefault<Cosmos.INearlink>("Leyline");
            this.m_Developer = container.GetExportedValueOrDefault<Cosmos.ICosmosDeveloper>("Leyline");

            if (createAll)
            {
                this.m_Settings = container.GetExportedValueOrDefault<Cosmos.ISettings>("Leyline");
                this.m_FirmwareUpgrade = container.GetExportedValueOrDefault<Cosmos.IFirmwareUpgrade>("Leyline");
            }
        }

        #endregion
    }
}
