/*
 * Represents one kind of USB HID device as an OlympusDevice, plus a filter that picks it out and a
 * usage log that reads through it. When MEF has built the device, OnImportsSatisfied creates the
 * LunaProtocol and loads the feature objects (firmware upgrade, settings, CPLD, developer,
 * Bluetooth and the IAurora feature) from plugin DLLs next to this assembly. The protocol is
 * rebuilt whenever the device path changes. The usage log always asks the device for its current
 * protocol rather than keeping one. Settings, IAurora and the usage log are only handed out while
 * the device is in Normal or Maintenance mode.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// Exported to MEF as an IDeviceFilter; all matching values are fixed in the base constructor
    /// call.
    /// </summary>
    [Export(typeof(IDeviceFilter))]
    class LunaDeviceFilter : UsbDeviceFilter
    {
        public LunaDeviceFilter()
            : base(new[] { 6679, 11910 }, 24594, 2, "Luna", CosmosDeviceManager.GUID_DEVINTERFACE_HID, MultiInterface.SecondUsageIfFirst, 0)
        {
        }
    }

    partial class LunaUsageLog : IUsageLog
    {
        /// <summary>
        /// Holds the device, not a protocol, so each call uses whatever protocol the device has at
        /// that moment, including one replaced by UpdateDevicePath.
        /// </summary>
        private readonly LunaDevice m_Device;

        public LunaUsageLog(LunaDevice device)
        {
            m_Device = device;
        }

        /// <summary>
        /// The result and the count come straight from the device protocol, which must already
        /// exist; OnImportsSatisfied creates it.
        /// </summary>
        public bool UsageLogCount(out byte count)
        {
            return m_Device.GetProtocol().UsageLoggerLogCount(out count);
        }

        public bool UsageLogClear(byte id)
        {
            return m_Device.GetProtocol().UsageLoggerClearLog(id);
        }
    }

    [Export("Luna", typeof(ICosmosDevice))]
    public class LunaDevice : OlympusDevice, IPartImportsSatisfiedNotification
    {
        #region Private member variables
        /// <summary>
        /// Each feature field below is set once in OnImportsSatisfied and stays null if no plugin
        /// exports that feature.
        /// </summary>
        private ICosmosDeveloper            m_Developer;
        private IFirmwareUpgrade            m_FirmwareUpgrade;
        private ISettings                   m_Settings;
        private IAurora                     m_Aurora;
        private IBluetooth                  m_Bluetooth;
        private ICpld                       m_Cpld;
        private IUsageLog                   m_UsageLog;
        /// <summary>
        /// Created in OnImportsSatisfied and replaced on every successful UpdateDevicePath; it is
        /// shared with LunaUsageLog through GetProtocol.
        /// </summary>
        private LunaProtocol                m_DeviceProtocol;
        #endregion
        
        #region Constructor
        /// <summary>
        /// MEF supplies the three arguments by their contract names when it creates the device.
        /// </summary>
        [ImportingConstructor]
        public LunaDevice([Import("DevicePath")] string devicePath,
                          [Import("DeviceInterface")] Guid deviceInterface,
                          [Import("VirtualDevice")] bool virtualDevice)
            : base(devicePath, deviceInterface, virtualDevice)
        {
            deviceFilter = new LunaDeviceFilter();

            smartPidOem = UsbSmartPid.GetSmartPidOemId(devicePath);
        }
        #endregion

        #region Overrides of OlympusDevice

        /// <summary>
        /// Only composed features are told about the reconnect; the null checks skip any that no
        /// plugin supplied.
        /// </summary>
        protected override void ReconnectNotification()
        {
            if(m_Developer != null) m_Developer.ReconnectNotification();
            if(m_FirmwareUpgrade != null) m_FirmwareUpgrade.ReconnectNotification();
            if(m_Aurora != null) m_Aurora.ReconnectNotification();
            if(m_Cpld != null) m_Cpld.ReconnectNotification();
            if(m_Settings != null) m_Settings.ReconnectNotification();
        }

        /// <summary>
        /// A new protocol is built only when the base accepts the path, so it wraps the new
        /// endpoint; on failure the old protocol stays.
        /// </summary>
        public override bool UpdateDevicePath(string devPath)
        {
            if (base.UpdateDevicePath(devPath))
            {
                m_DeviceProtocol = new LunaProtocol(m_DeviceEndpoint);
                return true;
            }
            return false;
        }

        public override bool GetDeviceSafeModeStatus(out bool IsInSafeMode, out string SafeModeCause)
        {
            byte id, major, minor, subMinor;
            // Returns false with both outputs cleared if any step fails: there is no protocol, the
            // version query fails, the reported id is not 1, or the safe-mode query fails.
            if ((m_DeviceProtocol == null) ||
                (!m_DeviceProtocol.InfoVersion(out id, out major, out minor, out subMinor) ||
                 (id != 1)) ||
                 !m_DeviceProtocol.SelfTestSafeModeInfo(out byte safeMode, out char[] cause))
            {
                IsInSafeMode = false;
                SafeModeCause = string.Empty;
                return false;
            }
            IsInSafeMode = (safeMode != 0);
            int strlen = 0;
            // The cause arrives as a NUL-terminated char array, so only the chars before the first
            // NUL are kept; {'A','B','\0','x'} gives strlen 2 and "AB", and an array with no NUL
            // is used whole.
            for (; strlen < cause.Length && cause[strlen] != 0; strlen++) ;
            SafeModeCause = new string(cause, 0, strlen);

            return true;
        }
        public override IUsageLog GetUsageLog
        {
            get
            {
                EDeviceMode mode = (EDeviceMode) 255;
                GetDeviceMode(out mode);
                // The mode is read again on each access; even in an allowed mode the result is
                // null until Open has created the log.
                if (mode == EDeviceMode.Maintenance || mode == EDeviceMode.Normal)
                {
                    return m_UsageLog;
                }
                return null;
            }
        }

        /// <summary>
        /// Does no waiting or polling and ignores its arguments; it always reports success with a
        /// null message.
        /// </summary>
        public bool CheckApplicationIntegrity(int iMaxWaitTime, int iPollInterval, out string errorMessage)
        {
            errorMessage = null;
            return true;
        }
       
        public override void Open()
        {
            base.Open();
            if (DeviceMode == EDeviceMode.Normal || DeviceMode == EDeviceMode.Maintenance)
            {
                byte usageLogCount;
                // The log is created at most once, and only if the device answers the count query;
                // the count itself is discarded.
                if (m_UsageLog == null && m_DeviceProtocol.UsageLoggerLogCount(out usageLogCount))
                    m_UsageLog = new LunaUsageLog(this);
            }
        }

        public override IFirmwareUpgrade FirmwareUpgrade
        {
            get { return m_FirmwareUpgrade; }
        }

        public override ISettings Settings
        {
            get
            {
                // Uses the cached deviceMode field, whereas GetUsageLog asks the device for its
                // mode.
                if (deviceMode == EDeviceMode.Maintenance ||
                    deviceMode == EDeviceMode.Normal)
                    return m_Settings;
                return null;
            }
        }

        public override IAurora Aurora
        {
            get
            {
                if (deviceMode == EDeviceMode.Maintenance ||
                    deviceMode == EDeviceMode.Normal)
                    return m_Aurora;
                return null;
            }
        }

        public override ICosmosDeveloper Developer
        {
            get { return m_Developer; }
        }

        public override IBluetooth Bluetooth
        {
            get { return m_Bluetooth; }
        }

        public override ICpld Cpld
        {
            get { return m_Cpld; }
        }

        public void OnImportsSatisfied()
        {
            // create a new catalog using the runtime catalog
            // this is necessary for the floodlight plugin to be able to identify as an ICosmosDevice as itis outside of this assembly
            var catalog = new CompositionContainer(new DirectoryCatalog(Path.GetDirectoryName(
                    new Uri(Assembly.GetExecutingAssembly().EscapedCodeBase).LocalPath), "*.CosmosPlugin.dll"));

            // The protocol and the device are exported into the container before any feature is
            // requested, so plugin parts that import LunaProtocol, OlympusDevice or LunaDevice can
            // be composed.
            m_DeviceProtocol = new LunaProtocol(m_DeviceEndpoint);
            catalog.ComposeExportedValue(m_DeviceProtocol);
            // Exported both as the base type and as its own type so that imports of either type
            // resolve to this instance.
            catalog.ComposeExportedValue<OlympusDevice>(this);
            catalog.ComposeExportedValue(this);
            // The first four features are looked up under the "Olympus" contract name and the last
            // two under "Luna"; a missing export gives null, not an exception.
            m_Aurora            = catalog.GetExportedValueOrDefault<IAurora>("Olympus");
            m_FirmwareUpgrade   = catalog.GetExportedValueOrDefault<IFirmwareUpgrade>("Olympus");
            m_Settings          = catalog.GetExportedValueOrDefault<ISettings>("Olympus");
            m_Cpld              = catalog.GetExportedValueOrDefault<ICpld>("Olympus");
            m_Developer         = catalog.GetExportedValueOrDefault<ICosmosDeveloper>("Luna");
            m_Bluetooth         = catalog.GetExportedValueOrDefault<IBluetooth>("Luna");
        }

        public override bool GetProductCategory(out string ProductCategory)
        {
            // A fixed category; this never fails.
            ProductCategory = "AC";
            return true;
        }

        public override bool GetDeviceTypeInformation(out string DeviceTypeInformation)
        {
            HattoriUpdatePackageIdentificationData hattoriXML = HattoriUpdatePackageIdentificationData.Load();

            HattoriVariable productCategory = null;
            HattoriVariable instrumentType = null;
            HattoriVariable relVerType = null; 
            HattoriVariable imgVerType = null; 
            HattoriVariable verStringType = null;

            // If any of the three queries below fails, the method returns false and the output
            // stays empty.
            DeviceTypeInformation = "";
            
            if (!GetProductCategory(out var category))
                return false;

            if (!GetOemId(out int id))
                return false;

            if (!GetFirmwareVersion(out Version fwVersion))
                return false;

            try
            {
                // The lookups run in order, so an exception leaves this and the later variables
                // null; it is swallowed and then caught by the null check below.
                productCategory = hattoriXML.ProductCategory.Variables.VariableList.Find(delegate(HattoriVariable hv) { return hv.Link == "ProductCategory"; });
                instrumentType  = hattoriXML.HIIDConfiguration.ContentSetups.ContentSetupList.SelectMany(cs => cs.Variables.VariableList).ToList().Find(delegate(HattoriVariable hv) { return hv.Link == "InternalInstrumentBrand"; });
                relVerType      = hattoriXML.HIIDConfiguration.ContentSetups.ContentSetupList.SelectMany(cs => cs.Variables.VariableList).ToList().Find(delegate(HattoriVariable hv) { return hv.Link == "ReleasePackageVersion"; });
                imgVerType      = hattoriXML.HIIDConfiguration.ContentSetups.ContentSetupList.SelectMany(cs => cs.Variables.VariableList).ToList().Find(delegate(HattoriVariable hv) { return hv.Link == "FinalImageVersion"; });
                verStringType   = hattoriXML.HIIDConfiguration.ContentSetups.ContentSetupList.SelectMany(cs => cs.Variables.VariableList).ToList().Find(delegate(HattoriVariable hv) { return hv.Link == "software_revision_string"; });
            }
            catch
            {
                // ignored
            }

            // The category, instrument type and version variables must all be present for the
            // assignments below.
            if (productCategory == null || instrumentType == null || relVerType == null || imgVerType == null || verStringType == null)
                return false;

            // variable set values 
            productCategory.PrimValue               = category;
            // The OEM id is written as a decimal string.
            instrumentType.PrimValue                = id.ToString();
            // For firmware 3.12.7 this gives "[3,12,7]" for the release-package and final-image
            // variables and "3.12.7" for software_revision_string; Version.Revision is not used.
            string verString                        = $"[{fwVersion.Major:D},{fwVersion.Minor:D},{fwVersion.Build:D}]";
            string imgVerString                     = $"{fwVersion.Major:D}.{fwVersion.Minor:D}.{fwVersion.Build:D}";
            relVerType.PrimValue                    = verString;
            imgVerType.PrimValue                    = verString;
            verStringType.PrimValue                 = imgVerString;

            // xml output string
            DeviceTypeInformation = hattoriXML.ToString();

            return true;
        }
        #endregion

        /// <summary>
        /// Returns the current protocol, which UpdateDevicePath may replace, so callers should
        /// fetch it again rather than keep it.
        /// </summary>
        public LunaProtocol GetProtocol()
        {
            return m_DeviceProtocol;
        }

        public override void ResetBluecore()
        {
            // Sends reset value 1 and then 0, then blocks the calling thread for one second before
            // returning.
            m_DeviceProtocol.ServiceBluecoreReset(1);
            m_DeviceProtocol.ServiceBluecoreReset(0);
            Thread.Sleep(1000);
        }

        public override bool ShouldBackupBondingData()
        {
            // This device always asks for its Bluetooth bonding data to be backed up.
            return true;
        }
    }
}
