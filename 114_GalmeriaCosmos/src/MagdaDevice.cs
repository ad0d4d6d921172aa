/*
 * Provides the exported "Magda" device. It opens a datagram transport and MagdaProtocol on the
 * device path and composes plugin parts from sibling *.CosmosPlugin.dll assemblies around that
 * protocol and this object. It then answers version, mode, identity and settings queries by
 * calling the protocol and turning raw bytes and zero-terminated char buffers into .NET values.
 * OnImportsSatisfied creates the first protocol and the plugin parts; UpdateDevicePath replaces
 * transport and protocol when the device reappears and relays the reconnect to those parts.
 * RunImageMode switches the running image through a reconnect cycle and rereads the mode to
 * confirm it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.Reflection;
using System.IO;
using Galmeria.Cosmos.UsbHid;
using System.Text.RegularExpressions;

namespace Galmeria.Cosmos
{
    #region CosmosDevice CosmosPlugin Implementation

    /// <summary>
    /// Exported under contract name "Magda" as ICosmosDevice; the importing constructor receives
    /// path, interface GUID and virtual flag from the composition.
    /// </summary>
    [Export("Magda", typeof(ICosmosDevice))]
    public class MagdaDevice : CosmosDevice, IPartImportsSatisfiedNotification, ICosmosDeviceConnection
    {
        /// <summary>
        /// Plugin parts filled in OnImportsSatisfied; each stays null when no plugin exports it
        /// under "Magda", which is why ReconnectNotification checks every one.
        /// </summary>
        private ICosmosDeveloper m_Developer;
        private IFirmwareUpgrade m_FirmwareUpgrade;
        private ISettings m_Settings;
        /// <summary>
        /// Null until OnImportsSatisfied runs; replaced with a fresh instance on every path
        /// accepted by UpdateDevicePath.
        /// </summary>
        private MagdaProtocol m_DeviceProtocol = null;

        /// <summary>
        /// Test override read by Getdll_to_deviceProtocolVersion: a component equal to 0 or 255
        /// forces that byte, while the default 1.1.1 leaves all three bytes from the protocol
        /// constants.
        /// </summary>
        private Version TestVersionControl = new Version(1, 1, 1);

        [ImportingConstructor]
        public MagdaDevice(
            [Import("DevicePath")] string devicePath,
            [Import("DeviceInterface")] Guid deviceInterface,
            [Import("VirtualDevice")] bool virtualDevice)
            : base(devicePath, deviceInterface, virtualDevice)
        {
            deviceFilter = new MagdaDeviceFilter();
            // Parsed once from the construction path; GetDeviceOemId reports this value.
            this.smartPidOem = UsbSmartPid.GetSmartPidOemId(devicePath);
        }

        #region CosmosDevice implementation

        /// <summary>
        /// Relays the reconnect to each plugin part that composition supplied.
        /// </summary>
        protected override void ReconnectNotification()
        {
            if (m_Developer != null)
            {
                m_Developer.ReconnectNotification();
            }
            if (m_FirmwareUpgrade != null)
            {
                m_FirmwareUpgrade.ReconnectNotification();
            }
            if (m_Settings != null)
            {
                m_Settings.ReconnectNotification();
            }
        }

        /// <summary>
        /// Called when Windows informs us that the device has been restarted or reconnected.
        /// </summary>
        /// <param name="devicePath">New device path</param>
        /// <returns>True if the device path was accepted</returns>
        public override bool UpdateDevicePath(string devicePath)
        {
            // Captures the hex digits after lower-case "vid_" and "pid_"; without a match both
            // strings stay empty.
            var match = Regex.Match(devicePath, "vid_([0-9a-f]+)&pid_([0-9a-f]+)");
            string vid = string.Empty;
            string pid = string.Empty;
            if (match.Success)
            {
                vid = match.Groups[1].Value;
                pid = match.Groups[2].Value;
            }
            bool Match = false;

            var filterDef = CosmosDeviceManager.Instance.GetActiveFilter();
            // Forces the product in the active filter to Magda, so the path only matches as this
            // device type whatever product the filter held.
            filterDef.filterProduct = (ushort)EDeviceType.eMagda;

            if (deviceFilter.Match(devicePath, filterDef))
            {
                Match = true;
            }
            if (Match)
            {
                // Transport and protocol are rebuilt before ReconnectNotification, so a part that
                // calls GetProtocol during the notification gets the new instance.
                this.devicePath = devicePath;

                // create communication protocol to device and give it to plugin to use
                transport = new DatagramTransport(devicePath);
                transport.Factory = new DatagramFactory(() =>
                {
                    return new Datagram();
                });

                m_DeviceProtocol = new MagdaProtocol(new ProtocolEndpoint(transport));

                // Inform plugin in case it cares
                ReconnectNotification();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds major.minor.build from the three version bytes and ignores the mode byte; bytes
        /// 2, 5, 17 give 2.5.17, and a failed read gives 0.0.0 with false.
        /// </summary>
        public override bool GetFirmwareVersion(out Version version)
        {
            byte imageMode;
            byte imageVersionMajor;
            byte imageVersionMinor;
            byte imageBuildNumber;
            if (!m_DeviceProtocol.InfoVersion(out imageMode, out imageVersionMajor, out imageVersionMinor, out imageBuildNumber))
            {
                version = new Version(0, 0, 0);
                return false;
            }
            version = new Version(imageVersionMajor, imageVersionMinor, imageBuildNumber);
            return true;
        }

        public override bool GetBootloaderVersion(out Version version)
        {
            byte bootloaderVersionMajor;
            byte bootloaderVersionMinor;
            byte bootloaderBuildNumber;

            if (!m_DeviceProtocol.InfoBootloaderVersion(out bootloaderVersionMajor, out bootloaderVersionMinor, out bootloaderBuildNumber))
            {
                version = new Version(0, 0, 0);
                return false;
            }
            version = new Version(bootloaderVersionMajor, bootloaderVersionMinor, bootloaderBuildNumber);
            return true;
        }

        public override bool GetDeviceMode(out EDeviceMode deviceMode)
        {
            byte imageMode;
            byte imageVersionMajor;
            byte imageVersionMinor;
            byte imageBuildNumber;
            if ((m_DeviceProtocol == null) || !this.m_DeviceProtocol.InfoVersion(out imageMode, out imageVersionMajor, out imageVersionMinor, out imageBuildNumber))
            {
                deviceMode = EDeviceMode.Unknown;
                return false;
            }

            // Raw mode byte 0 maps to Engineering, 1 to Run and 2 to Service; any other byte
            // yields Unknown but still returns true because the read itself succeeded.
            switch(imageMode)
            {
                case 0x00:
                    deviceMode = EDeviceMode.Engineering;
                    break;
                case 0x01:
                    deviceMode = EDeviceMode.Run;
                    break;
                case 0x02:
                    deviceMode = EDeviceMode.Service;
                    break;
                default:
                    deviceMode = EDeviceMode.Unknown;
                    break;
            }
            return true;
        }

        public override bool GetDeviceSafeModeStatus(out bool IsInSafeMode, out string SafeModeCause)
        {
            byte imageMode;
            byte imageVersionMajor;
            byte imageVersionMinor;
            byte imageBuildNumber;
            byte safeModeActive;
            char[] safeModeCause;

            // While in boot mode (not run mode) return that we are not in safe mode
            if ((m_DeviceProtocol == null) || !this.m_DeviceProtocol.InfoVersion(out imageMode, out imageVersionMajor, out imageVersionMinor, out imageBuildNumber) || (imageMode != 0x01) || !this.m_DeviceProtocol.SelfTestSafeModeInfo(out safeModeActive, out safeModeCause))
            {
                IsInSafeMode = false;
                SafeModeCause = string.Empty;
                return false;
            }

            IsInSafeMode = (safeModeActive != 0);

            // Terminate at zero byte (C string)
            int nSafeModeCause = 0;
            // Stops at the first NUL or at the buffer end; {'E','r','r','\0','x'} gives "Err", and
            // a buffer without a terminator is used whole.
            while ((nSafeModeCause < safeModeCause.Length) && (safeModeCause[nSafeModeCause] != '\0'))
            {
                nSafeModeCause++;
            }
            SafeModeCause = new string(safeModeCause, 0, nSafeModeCause);

            return true;
        }
        public override bool GetProtocolVersion(out Version version)
        {
            byte protocolVersioNautilus;
            byte protocolVersioMajor;
            byte protocolVersioMinor;
            if (!m_DeviceProtocol.InfoProtocolVersion(out protocolVersioNautilus, out protocolVersioMajor, out protocolVersioMinor))
            {
                version = new Version(0, 0, 0);
                return false;
            }
            version = new Version(protocolVersioNautilus, protocolVersioMajor, protocolVersioMinor);
            return true;
        }

        /// <summary>
        /// Each byte comes from the protocol constant unless the matching TestVersionControl
        /// component is 0 or 255; an override of 255.1.0 yields 255.&lt;major constant&gt;.0. A
        /// two-part test Version has Build -1, which leaves the third byte from its constant.
        /// </summary>
        public override bool Getdll_to_deviceProtocolVersion(out Version version)
        {
            byte deviceProtocolVersioNautilus = m_DeviceProtocol.PROTOCOL_VERSION_NAUTILUS();
            if (TestVersionControl.Major == 0) { 
                deviceProtocolVersioNautilus = 0x00;
            }
            if (TestVersionControl.Major == 255) { 
                deviceProtocolVersioNautilus = 0xFF; // 255 decimal
            }
            byte deviceProtocolVersioMajor = m_DeviceProtocol.PROTOCOL_VERSION_MAJOR();
            if (TestVersionControl.Minor == 0) { 
                deviceProtocolVersioMajor = 0x00;
            }
            if (TestVersionControl.Minor == 255) { 
                deviceProtocolVersioMajor = 0xFF;
            }
            byte deviceProtocolVersioMinor = m_DeviceProtocol.PROTOCOL_VERSION_MINOR();
            if (TestVersionControl.Build == 0) { 
                deviceProtocolVersioMinor = 0x00;
            }
            if (TestVersionControl.Build == 255) { 
                deviceProtocolVersioMinor = 0xFF;
            }
            version = new Version(deviceProtocolVersioNautilus, deviceProtocolVersioMajor, deviceProtocolVersioMinor);
            return true;
        }

        public override bool TestSetdll_to_deviceProtocolVersion(Version version)
        {
            TestVersionControl = version;
            return true;
        }

        public bool CheckApplicationIntegrity(int iMaxWaitTime, int iPollInterval, out string errorMessage)
        {
            errorMessage = null;
            return true;
        }

        /// <summary>
        /// Helper function to perform reconnects etc. Will update version information before returning.
        /// </summary>
        /// <param name="ImageMode">Image mode to switch to</param>
        /// <returns>True if reconfigure of the modem succeeded, else false.</returns>
        public bool RunImageMode(byte ImageMode)
        {
            // When the device already runs the requested mode, this method returns true without
            // any reconnect.
            byte imageMode;
            byte imageVersionMajor;
            byte imageVersionMinor;
            byte imageBuildNumber;
            if (!m_DeviceProtocol.InfoVersion(out imageMode, out imageVersionMajor, out imageVersionMinor, out imageBuildNumber))
            {
                return false;
            }
            if (imageMode != ImageMode)
            {
                // Armed before BootRunImage so that WaitForReconnect below has a prepared
                // reconnect to wait for.
                PrepareForReconnect(10000);

                byte written;
                if (!m_DeviceProtocol.BootRunImage(ImageMode, out written))
                {
                    return false;
                }
                // A zero written count counts as failure even though the command call itself
                // returned true.
                if (written == 0)
                {
                    return false;
                }

                // If this succeeds the modem is back online in the selected RunImage
                if (!WaitForReconnect())
                {
                    return false;
                }

                //When we are aware of modem, get status
                if (!m_DeviceProtocol.InfoVersion(out imageMode, out imageVersionMajor, out imageVersionMinor, out imageBuildNumber))
                {
                    return false;
                }

                // Confirms the device came back in the requested mode and not just online.
                if (imageMode != ImageMode)
                {
                    return false;
                }
            }
            return true;
        }

        public bool RunBootloaderMode()
        {
            // The EImageMode value is sent as a raw byte and compared with the mode byte from
            // InfoVersion.
            return RunImageMode((byte)EImageMode.BootLoader);
        }

        public bool RunApplicationMode()
        {
            return RunImageMode((byte)EImageMode.Application);
        }

        public bool RunServiceMode()
        {
            return RunImageMode((byte)EImageMode.Service);
        }
        
        #endregion

        #region ICosmosDevice implementation

        public override bool GetSerialNumber(out int serial)
        {
            // Serial number is setting key 0 in collection 0 of target 0; it is only readable in
            // Run or Service mode, otherwise -1 and false.
            int? Serial = ReadSettingDirect(0, 0, 0);
            if (Serial != null)
            {
                serial = (int)Serial;
                return true;
            }
            serial = -1;
            return false;
        }


        public override bool GetProduct(out string product)
        {
            char[] buffer;
            if (!m_DeviceProtocol.InfoProduct(out buffer))
            {
                product = "";
                return false;
            }
            // Cut at the first NUL; a buffer holding no NUL is kept at full length.
            string String = new string(buffer);
            int Index = String.IndexOf('\0');
            if (Index >= 0)
            {
                String = String.Remove(Index);
            }
            product = String;
            return true;
        }

        public override bool GetVendor(out string vendor)
        {
            char[] buffer;
            if (!m_DeviceProtocol.InfoVendor(out buffer))
            {
                vendor = "";
                return false;
            }
            // Same NUL truncation as GetProduct.
            string String = new string(buffer);
            int Index = String.IndexOf('\0');
            if (Index >= 0)
            {
                String = String.Remove(Index);
            }
            vendor = String;
            return true;
        }

        public override bool GetProductCategory(out string ProductCategory)
        {
            // Constant category, written into the package data by GetDeviceTypeInformation.
            ProductCategory = "Charger1";
            return true;
        }

        public override bool GetDeviceTypeInformation(out string DeviceTypeInformation)
        {
            // Fills five variables of the identification data, found by their Link name, with
            // values read from this device and returns the data serialised through ToString.
            HattoriUpdatePackageIdentificationData HUPID = HattoriUpdatePackageIdentificationData.Load();

            HattoriVariable Variable_ProductCategory = null;
            HattoriVariable Variable_InternalInstrumentBrand = null;
            HattoriVariable Variable_ReleasePackageVersion = null;
            HattoriVariable Variable_FinalImageVersion = null;
            HattoriVariable Variable_SoftwareRevisionString = null;
            DeviceTypeInformation = "";

            // A failed category, OEM or firmware read returns false and leaves
            // DeviceTypeInformation empty.
            string ProductCategory_Local;
            // Get Value for ProductCategory
            if
            (
                !this.GetProductCategory(out ProductCategory_Local)
            )
            {
                return false;
            }

            int OemIDLocal;
            if (
                !base.GetOemId(out OemIDLocal)
              )
            {
                return false;
            }

            Version FirmwareVersion;
            if
            (
                !this.GetFirmwareVersion(out FirmwareVersion)
            )
            {
                return false;
            }

            // Any exception while walking the loaded structure returns false instead of
            // propagating.
            try
            {
                Variable_ProductCategory = HUPID.ProductCategory.Variables.VariableList.Find(hv => hv.Link == "ProductCategory");
                // Flattens the variables of all content setups; Find returns the first one with a
                // matching Link.
                Variable_InternalInstrumentBrand = HUPID.HIIDConfiguration.ContentSetups.ContentSetupList.SelectMany(cs => cs.Variables.VariableList).ToList().Find(hv => hv.Link == "InternalInstrumentBrand");
                Variable_ReleasePackageVersion = HUPID.HIIDConfiguration.ContentSetups.ContentSetupList.SelectMany(cs => cs.Variables.VariableList).ToList().Find(hv => hv.Link == "ReleasePackageVersion");
                Variable_FinalImageVersion = HUPID.HIIDConfiguration.ContentSetups.ContentSetupList.SelectMany(cs => cs.Variables.VariableList).ToList().Find(hv => hv.Link == "FinalImageVersion");
                Variable_SoftwareRevisionString = HUPID.HIIDConfiguration.ContentSetups.ContentSetupList.SelectMany(cs => cs.Variables.VariableList).ToList().Find(hv => hv.Link == "software_revision_string");
            }
            catch
            {
                return false;
            }

            // All five variables are required; one missing link aborts without writing any value.
            if (Variable_ProductCategory == null || Variable_InternalInstrumentBrand == null || Variable_ReleasePackageVersion == null || Variable_FinalImageVersion == null || Variable_SoftwareRevisionString == null)
            {
                return false;
            }
            Variable_ProductCategory.PrimValue = ProductCategory_Local;
            Variable_InternalInstrumentBrand.PrimValue = OemIDLocal.ToString();
            // Firmware 2.5.17 gives "[2,5,17]" for ReleasePackageVersion and FinalImageVersion,
            // and "2.5.17" for software_revision_string.
            string softwareinterfacerevision_temp = string.Format("[{0:D},{1:D},{2:D}]", FirmwareVersion.Major, FirmwareVersion.Minor, FirmwareVersion.Build);
            string ReleasePackageVersion_temp = string.Format("{0:D}.{1:D}.{2:D}", FirmwareVersion.Major, FirmwareVersion.Minor, FirmwareVersion.Build);
            Variable_ReleasePackageVersion.PrimValue = softwareinterfacerevision_temp;
            Variable_FinalImageVersion.PrimValue = softwareinterfacerevision_temp;
            Variable_SoftwareRevisionString.PrimValue = ReleasePackageVersion_temp;

            DeviceTypeInformation = HUPID.ToString();
            return true;
        }

        // deviceOemId
        public override bool GetDeviceOemId(out int oem)
        {
          // Value comes from the smart PID parsed from the device path in the constructor.
          oem = smartPidOem.Value;
          return false;
        }

        public override bool GetCompanyId(out int company)
        {
            company = -1;
            return false;
        }


        public override bool GetBoard(out string board)
        {
            char[] buffer;
            if (!m_DeviceProtocol.InfoBoard(out buffer))
            {
                board = "";
                return false;
            }
            string String = new string(buffer);
            int Index = String.IndexOf('\0');
            if (Index >= 0)
            {
                String = String.Remove(Index);
            }
            board = String;
            return true;
        }
        #endregion

        public override IFirmwareUpgrade FirmwareUpgrade { get { return m_FirmwareUpgrade; } }

        public override ISettings Settings { get { return m_Settings; } }

        public override ICosmosDeveloper Developer { get { return m_Developer; } }

        #region IPartImportsSatisfiedNotification implementation

        /// <summary>
        /// MEF calls this after the importing constructor; it must run before any query that uses
        /// m_DeviceProtocol.
        /// </summary>
        public void OnImportsSatisfied()
        {
            // Assume all plugins are in the same directory
            var pluginbase = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().EscapedCodeBase).LocalPath);
            var catalog = new DirectoryCatalog(pluginbase, "*.CosmosPlugin.dll");
            CompositionContainer container = new CompositionContainer(catalog);

            // First protocol built on the construction path; UpdateDevicePath rebuilds it later in
            // the same way.
            transport = new DatagramTransport(this.devicePath);
            transport.Factory = new DatagramFactory(() =>
            {
                return new Datagram();
            });
            m_DeviceProtocol = new MagdaProtocol(new ProtocolEndpoint(transport));

            // Registered in the container so plugin parts importing MagdaProtocol or MagdaDevice
            // receive these exact instances.
            AttributedModelServices.ComposeExportedValue<MagdaProtocol>(container, m_DeviceProtocol);
            AttributedModelServices.ComposeExportedValue<MagdaDevice>(container, this);

            // GetExportedValueOrDefault yields null when no "Magda" export exists and throws when
            // there is more than one.
            m_FirmwareUpgrade = container.GetExportedValueOrDefault<IFirmwareUpgrade>("Magda");
            m_Developer = container.GetExportedValueOrDefault<ICosmosDeveloper>("Magda");
            m_Settings = container.GetExportedValueOrDefault<ISettings>("Magda");
        }

        #endregion

        public MagdaProtocol GetProtocol()
        {
            return m_DeviceProtocol;
        }

        /// <summary>
        /// Open, read, close sequence on the device settings interface; returns null outside Run
        /// and Service mode, or when opening or reading fails or does not report DONE.
        /// </summary>
        private int? ReadSettingDirect(byte target, byte collection, UInt16 key)
        {
            if ((deviceMode == EDeviceMode.Run) || (deviceMode == EDeviceMode.Service))
            {
                byte status;
                if (m_DeviceProtocol.SettingsInterfaceOpen(target, out status) && (status == (byte)SETTINGINTERFACE_STATUS.DONE))
                {
                    try
                    {
                        int value;

                        if (m_DeviceProtocol.SettingsInterfaceRead(target, collection, key, out value, out status) && (status == (byte)SETTINGINTERFACE_STATUS.DONE))
                        {
                            return value;
                        }
                    }
                    finally
                    {
                        // Close runs only after a successful open, even when the read fails or
                        // throws.
                        m_DeviceProtocol.SettingsInterfaceClose(target, out status);
                    }
                }
            }
            return null;
        }
    }
    #endregion

}
