/*
 * Lets the host recognise Saga USB hardware and drive it through an Olympus-style device object.
 * Composition creates SagaDevice through its importing constructor and then calls
 * OnImportsSatisfied, which builds the SagaProtocol and loads optional components from plugin
 * assemblies next to this one. Those components are held in fields and offered through properties,
 * some only in certain device modes. SagaUsageLog fetches the protocol from its device on every
 * call, so it keeps working after UpdateDevicePath replaces the protocol. Protocol-backed calls
 * need OnImportsSatisfied to have run first.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// Exported as an IDeviceFilter so composition can discover it; every matching criterion is a
    /// constant handed to the base constructor.
    /// </summary>
    [Export(typeof(IDeviceFilter))]
    class SagaDeviceFilter : UsbDeviceFilter
    {
        public SagaDeviceFilter()
            : base(new int[] { 6679, 11910 },
                   24594,
                   4,
                   "Saga",
                   CosmosDeviceManager.GUID_DEVINTERFACE_HID,
                   UsbDeviceFilter.MultiInterface.HasMultipleInterfaces,
                   0)
        { }
    }

    partial class SagaUsageLog : IUsageLog
    {
        private readonly SagaDevice m_Device;

        public SagaUsageLog(SagaDevice device)
        {
            m_Device = device;
        }

        /// <summary>
        /// Fetches the protocol on each call rather than caching it, so a protocol rebuilt by
        /// UpdateDevicePath is used automatically; the result is whatever the protocol call
        /// returns.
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
    
    
    /// <summary>
    /// Exported under the "Saga" contract; implementing IPartImportsSatisfiedNotification makes
    /// composition call OnImportsSatisfied after construction, and that is where the protocol and
    /// components come into being.
    /// </summary>
    [Export("Saga", typeof(ICosmosDevice))]
    public class SagaDevice : OlympusDevice, IPartImportsSatisfiedNotification
    {
        // version where we started testing with cpld
        private System.Version TestVersionControl = new System.Version(1, 1, 1);

        /// <summary>
        /// These component fields stay null until OnImportsSatisfied, and any of them can remain
        /// null if no plugin exports the matching contract.
        /// </summary>
        ICosmosDeveloper m_Developer;
        IFirmwareUpgrade m_FirmwareUpgrade;
        ISettings m_Settings;
        IUsageLog m_UsageLog;
        IAurora m_Aurora;
        ICpld m_Cpld;
        SagaProtocol m_DeviceProtocol;

        /// <summary>
        /// The three arguments come from the composition container under the named contracts
        /// "DevicePath", "DeviceInterface" and "VirtualDevice".
        /// </summary>
        [ImportingConstructor]
        public SagaDevice([Import("DevicePath")]string devicePath, [Import("DeviceInterface")]Guid deviceInterface, [Import("VirtualDevice")]bool virtualDevice)
            : base(devicePath, deviceInterface, virtualDevice)
        {
            deviceFilter = new SagaDeviceFilter();
            smartPidOem = UsbSmartPid.GetSmartPidOemId(devicePath);
        }

        protected override void ReconnectNotification()
        {
            // Notify each exported component to solve any deadlocks that might be related to components that use different communication points (ex. Aurora and CPLD on the same device)
            m_Aurora?.ReconnectNotification();
            // The null-conditional calls skip components that no plugin supplied; the usage log
            // needs no notification because it reads the protocol fresh on each call.
            m_Cpld?.ReconnectNotification();
            m_Developer?.ReconnectNotification();
            m_FirmwareUpgrade?.ReconnectNotification();
            m_Settings?.ReconnectNotification();
        }

        public override bool UpdateDevicePath(string devPath)
        {
            // The protocol is rebuilt only when the base accepts the new path; on failure the
            // previous protocol stays in place and false is returned.
            if (base.UpdateDevicePath(devPath) == true)
            {
                // Re initialize device protocol
                m_DeviceProtocol = new SagaProtocol(m_DeviceEndpoint);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only when the device is confirmed to be in safe mode. Each failed step
        /// returns false with IsInSafeMode false and an empty cause: no protocol, a failed version
        /// query, a protocol version other than 1, a failed state query, or a state value other
        /// than 4.
        /// </summary>
        public override bool GetDeviceSafeModeStatus(out bool IsInSafeMode, out string SafeModeCause)
        {
            byte iProtocol, iMajor, iMinor, iRelease;
            char[] modelType;
            if (m_DeviceProtocol == null)
            {
                IsInSafeMode = false;
                SafeModeCause = string.Empty;
                return false;
            }
            if (!m_DeviceProtocol.InfoVersion(out iProtocol, out iMajor, out iMinor, out iRelease) || (iProtocol != 1))
            {
                IsInSafeMode = false;
                SafeModeCause = string.Empty;
                return false;
            }
            byte appStatus;
            if (!m_DeviceProtocol.AppGetDeviceState(out appStatus, out modelType))
            {
                IsInSafeMode = false;
                SafeModeCause = string.Empty;
                return false;
            }
            if (appStatus != 4)
            {
                IsInSafeMode = false;
                SafeModeCause = string.Empty;
                return false;
            }

            IsInSafeMode = true;
            char[] lastCriticalError;
            // Failing to read the cause still leaves the result true, with an empty cause.
            if (m_DeviceProtocol.AppGetLastCriticalError(out lastCriticalError) == true)
            {
                int j = 0;
                // Cuts the character buffer at its first NUL: {'O','V','\0','x'} becomes "OV", and
                // a buffer with no NUL is used whole.
                while ((j < lastCriticalError.Length) && (lastCriticalError[j] != '\0'))
                {
                    j++;
                }
                SafeModeCause = new string(lastCriticalError, 0, j);
            }
            else
            {
                SafeModeCause = string.Empty;
            }

            return true;
        }


        public bool CheckApplicationIntegrity(int iMaxWaitTime, int iPollInterval, out string errorMessage)
        {
            errorMessage = null;
            return true;
        }
        
        /// <summary>
        /// The catalog scans the directory of the executing assembly for files matching
        /// "*.CosmosPlugin.dll".
        /// </summary>
        public void OnImportsSatisfied()
        {
            var catalog = new DirectoryCatalog(Path.GetDirectoryName(new Uri(System.Reflection.Assembly.GetExecutingAssembly().EscapedCodeBase).LocalPath), "*.CosmosPlugin.dll");
            var container = new CompositionContainer(catalog);

            // Init protocol
            m_DeviceProtocol = new SagaProtocol(m_DeviceEndpoint);

            // Populate components
            container.ComposeExportedValue<OlympusDevice>(this);
            // The device registers itself under both OlympusDevice and SagaDevice, so plugin parts
            // can import it by either type; the protocol is set before any part is created, so
            // GetProtocol is non-null by then.
            container.ComposeExportedValue<SagaDevice>(this);
            // GetExportedValueOrDefault returns null when no part exports the contract and throws
            // when more than one does; the Saga developer component is the only one looked up
            // under "Saga".
            m_Cpld = container.GetExportedValueOrDefault<ICpld>("Olympus");
            m_Aurora = container.GetExportedValueOrDefault<IAurora>("Olympus");
            m_Settings = container.GetExportedValueOrDefault<ISettings>("Olympus");
            m_FirmwareUpgrade = container.GetExportedValueOrDefault<IFirmwareUpgrade>("Olympus");
            m_Developer = container.GetExportedValueOrDefault<ICosmosDeveloper>("Saga");
            m_UsageLog = new SagaUsageLog(this);
        }

        public override bool GetProductCategory(out string ProductCategory)
        {
            ProductCategory = "NEWT1";
            return true;
        }

        /// <summary>
        /// Fills five variables in the loaded identification data and returns its string form. Any
        /// false return leaves DeviceTypeInformation as "".
        /// </summary>
        public override bool GetDeviceTypeInformation(out string DeviceTypeInformation)
        {

            var hattoriUpdatePackageIdentificationData = HattoriUpdatePackageIdentificationData.Load();
            HattoriVariable productCategory = null, instrumentBrand = null, saBundle = null, saBundleHexColor = null, saBundleHexColorNMR = null;
            DeviceTypeInformation = "";
            string productCategoryStr;
            int iOem;
            if (GetProductCategory(out productCategoryStr) == false)
                return false;
            if (base.GetOemId(out iOem) == false)
                return false;

            System.Version firmwareVersion;
            if (GetFirmwareVersion(out firmwareVersion) == false)
                return false;


            // An exception anywhere in the lookups is swallowed, and the variables it left
            // unassigned stay null, so the null check below turns it into a false result.
            try
            {
                // Load variables.
                productCategory =
                    hattoriUpdatePackageIdentificationData.ProductCategory.Variables.VariableList.Find(hv => hv.Link == "ProductCategory");
                // Variable lists from all content setups are flattened in order, and Find takes
                // the first variable whose Link matches.
                instrumentBrand =
                    hattoriUpdatePackageIdentificationData.HIIDConfiguration.ContentSetups.ContentSetupList.SelectMany(cs => cs.Variables.VariableList).ToList().Find(hv => hv.Link == "InternalInstrumentBrand");
                saBundle =
                    hattoriUpdatePackageIdentificationData.HIIDConfiguration.ContentSetups.ContentSetupList.SelectMany(cs => cs.Variables.VariableList).ToList().Find(hv => hv.Link == "ReleasePackageVersion");
                saBundleHexColor =
                    hattoriUpdatePackageIdentificationData.HIIDConfiguration.ContentSetups.ContentSetupList.SelectMany(cs => cs.Variables.VariableList).ToList().Find(hv => hv.Link == "FinalImageVersion");
                saBundleHexColorNMR =
                   hattoriUpdatePackageIdentificationData.HIIDConfiguration.ContentSetups.ContentSetupList.SelectMany(cs => cs.Variables.VariableList).ToList().Find(hv => hv.Link == "software_revision_string");

            }
            catch
            {
                // Ignored.
            }

            if (productCategory == null || instrumentBrand == null || saBundle == null || saBundleHexColor == null || saBundleHexColorNMR == null)
            {
               return false;
               
            }

            // Prepare values.
            productCategory.PrimValue = productCategoryStr;
            // The OEM id is written as a plain decimal string.
            instrumentBrand.PrimValue = iOem.ToString();
            // Firmware 1.2.3 gives "[1,2,3]" for both bundle variables and "1.2.3" for the
            // revision-string variable; the revision number of the version is not used.
            string hexColor = string.Format("[{0:D},{1:D},{2:D}]", firmwareVersion.Major, firmwareVersion.Minor, firmwareVersion.Build);
            string hexColorNMR = string.Format("{0:D}.{1:D}.{2:D}", firmwareVersion.Major, firmwareVersion.Minor, firmwareVersion.Build);
            saBundle.PrimValue = hexColor;
            saBundleHexColor.PrimValue = hexColor;
            saBundleHexColorNMR.PrimValue = hexColorNMR;

            DeviceTypeInformation = hattoriUpdatePackageIdentificationData.ToString();
            return true;
        }

        public SagaProtocol GetProtocol()
        {
            return m_DeviceProtocol;
        }


        public override bool GetSerialNumber(out int serial)
        {
            serial = -1;
            return true;
        }

        public override void ResetBluecore()
        {
            // Dereferences m_DeviceProtocol without a null check, so it needs OnImportsSatisfied
            // to have run; the calls go out with argument 1 and then 0.
            m_DeviceProtocol.ServiceBluecoreReset(1);
            m_DeviceProtocol.ServiceBluecoreReset(0);
        }

        public override bool ShouldBackupBondingData()
        {
            return false;
        }

        public override IUsageLog GetUsageLog
        {
            get
            {
                // The mode is asked for fresh through GetDeviceMode, whose success result is not
                // checked. Settings and Aurora use the cached deviceMode field instead.
                var currentDeviceMode = EDeviceMode.last;
                GetDeviceMode(out currentDeviceMode);
                // The usage log is offered only in APP or NJET mode, and null is returned
                // otherwise.
                if (currentDeviceMode == EDeviceMode.APP || currentDeviceMode == EDeviceMode.NJET)                
                {
                    return m_UsageLog;
                }                
                return null;
            }
        }

        public override IFirmwareUpgrade FirmwareUpgrade
        {
            get
            {
                return m_FirmwareUpgrade;
            }
        }

        public override ISettings Settings
        {
            get
            {
                // Settings are offered in APP or NJET mode, while Aurora below is offered in APP
                // mode only.
                if ((deviceMode == EDeviceMode.APP) || (deviceMode == EDeviceMode.NJET))
                {
                    return m_Settings;
                }
                return null;
            }
        }

        public override IAurora Aurora
        {
            get
            {
                if (deviceMode == EDeviceMode.APP)
                {
                    return m_Aurora;
                }
                return null;
            }
        }

        public override ICosmosDeveloper Developer
        {
            get
            {
                // Developer, FirmwareUpgrade and Cpld have no mode check and may be null if no
                // plugin exported them.
                return m_Developer;
            }
        }

        public override IBluetooth Bluetooth
        {
            get
            {
                return null;
            }
        }

        public override ICpld Cpld
        {
            get
            {
                        return m_Cpld;
            }
        }
    }
}
