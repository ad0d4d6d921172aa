/*
 * Gathers facts about the machine and the installed software into a name-to-value dictionary, then
 * posts that dictionary as XML to a statistics web service. CollectorService builds its list of
 * Collector subclasses once, in its constructor. Each Collect pass calls Collect on every
 * collector and keys each non-empty Value by the collector's runtime type name. These entries are
 * merged into the static extraData dictionary, which AddExtraData fills between passes. An
 * exception from one collector is caught and logged through Collector.LogMessage, which clears
 * that collector's Value, so the remaining collectors still run. SendStatistics flattens the
 * merged dictionary into XML and hands it to an asynchronous WCF call whose completion handler
 * only logs errors.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Globalization;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System;
using System.ComponentModel;
using System.Security;
using System.Xml.Linq;
using System.Collections.Generic;
using Galmeria.Genesis.SoftwareUpdater.Common;
using Galmeria.Genesis.SoftwareUpdater.UpdateController.UpdateService;

namespace Galmeria.Genesis.SoftwareUpdater.UpdateController
{
    /// <summary>
    /// Base for one statistic probe: Collect stores its result in Value, and CollectorService reads
    /// Value right after each call.
    /// </summary>
    public abstract class Collector
    {
        /// <summary>
        /// Fetched lazily from LogHandler.Instance on the first log call, not in a constructor.
        /// </summary>
        private ILogHandler log;
        /// <summary>
        /// Writes an information entry prefixed with the collector name, then sets Value to null. A
        /// subclass that logs a problem and then returns without assigning Value again reports
        /// nothing for this pass.
        /// </summary>
        protected virtual void LogMessage([Localizable(false)] string message)
        {
            if (log == null)
            {
                log = LogHandler.Instance;
            }
            log.AddInformation("Collector " + Name + " logged " + message);
            Value = null;
        }
        /// <summary>
        /// Called by CollectorService when Collect throws. Clearing Value keeps a partial or
        /// earlier result from being treated as the outcome of the failed pass.
        /// </summary>
        public void LogMessage(Exception ex)
        {
            if (log == null)
            {
                log = LogHandler.Instance;
            }
            log.AddError(LogLevel.Application, "Collector " + Name + " threw an exception.", ex);
            Value = null;
        }

        public abstract void Collect();

        /// <summary>
        /// A null or empty value means "no data", and CollectorService leaves such a collector out
        /// of the result.
        /// </summary>
        public virtual string Value { get; protected set; }

        /// <summary>
        /// Used as the dictionary key and the XML "n" attribute. Because the key is the runtime
        /// type name, a second instance of the same type, or an extra-data entry with that name,
        /// would collide with it.
        /// </summary>
        public string Name => GetType().Name;
    }

    public class CollectorService
    {
        /// <summary>
        /// Built once per service instance, so every collector object, and its last Value, is
        /// reused across Collect passes.
        /// </summary>
        private readonly List<Collector> collectors;
        /// <summary>
        /// Static, so it is shared by every CollectorService instance and by AddExtraData. Collect
        /// swaps it for a fresh dictionary on each pass.
        /// </summary>
        private static Dictionary<string, string> extraData = new Dictionary<string, string>();

        /// <summary>
        /// The three date collectors keep the controller and read its Preferences at collect time,
        /// so they report the preferences as they are when Collect runs.
        /// </summary>
        public CollectorService(UpdateController updateController)
        {
            collectors = new List<Collector>
                         {
                             new MonitorCountCollector(),
                             new CoreCountCollector(),
                             new FrequencyCollector(),
                             new HardDriveSizeCollector(),
                             new NetVersionCollector(),
                             new RamSizeCollector(),
                             new ResolutionCollector(),
                             new LastDownloadDateCollector(updateController),
                             new OfficeSystemsCollector(),
                             new NoahVersionCollector(),
                             new DefaultBrowserCollector(),
                             new LastInstallAttemptCollector(updateController),
                             new LastSuccessfulInstallCollector(updateController),
                             new ManufacturersCollector(),
                             new ApplicationsCollector(),
                             new ProgrammingMediumAvailableCollector(),
                             new ProgrammingMediumSelectedCollector(),
                             new SoundStudioCollector(),
                             new WebView2Collector(),
                             new LanguageCollector(),
                             new MediaTypeCollector()
                             };

            // OasisVersionCollector is registered only when the configured company name equals
            // this literal, so its entry is absent for every other configuration.
            if (Config.CompanyName == "Belverio")
            {
                collectors.Add(new OasisVersionCollector());
            }
        }

        /// <summary>
        /// The extra data added since the previous pass is taken over as the result dictionary, and
        /// a new empty one replaces it for the next pass. Example: after AddExtraData("X","1"), a
        /// pass returns X plus every collector value, and a second pass without new extra data
        /// returns only collector values.
        /// </summary>
        public Dictionary<string, string> Collect()
        {
            var olddata = extraData;
            extraData = new Dictionary<string, string>();

            foreach (var collector in collectors)
            {
                try
                {
                    collector.Collect();

                    if (!string.IsNullOrEmpty(collector.Value))
                    {
                        // Dictionary.Add throws when the name already exists, for example when
                        // extra data used a collector's type name. That exception is caught below
                        // and logged, and that collector's value is dropped.
                        olddata.Add(collector.Name, collector.Value);
                    }
                }
                catch (Exception ex)
                {
                    // Catches anything a collector throws, including WMI, registry, file and XML
                    // errors, so one failing probe does not end the loop.
                    collector.LogMessage(ex);
                }
            }

            return olddata;
        }

        /// <summary>
        /// Exposes the same list as an IQueryable, so callers see later additions without a copy
        /// being made.
        /// </summary>
        public IQueryable Collectors => collectors.AsQueryable();

        /// <summary>
        /// Runs a fresh Collect pass, so calling it consumes any pending extra data. The send is
        /// asynchronous and the method returns before the server answers.
        /// </summary>
        internal void SendStatistics(Guid guid)
        {
            Dictionary<string, string> stats = Collect();

            XDocument xml = new XDocument();
            xml.Add(new XElement("data"));

            // Each entry becomes one "c" element under the root. Example:
            // {"MonitorCountCollector":"2"} becomes <data><c n="MonitorCountCollector" v="2"
            // /></data>.
            foreach (KeyValuePair<string, string> stat in stats)
            {
                XElement element = new XElement("c");
                element.Add(new XAttribute("n", stat.Key));
                // Collector values are never null here, but extra data can be. XAttribute rejects
                // a null value, so the literal "null" is sent instead.
                element.Add(new XAttribute("v", stat.Value ?? "null"));

                xml.Element("data").Add(element);
            }

            string xmlAsString = xml.ToString();

            // The client is created from the named binding configuration, but its address is
            // replaced with the configured collector URL before any call is made.
            UpdateWebServiceClient proxy = new UpdateWebServiceClient("WSHttpBinding_IUpdateWebService");
            var endpointAddress = new EndpointAddress(new Uri(Config.CollectorServiceUrl));
            proxy.Endpoint.Address = endpointAddress;

            // Subscribes before starting the call so the completion event cannot be raised without
            // a handler attached.
            proxy.InsertStatisticsCompleted += new EventHandler<AsyncCompletedEventArgs>(proxy_InsertStatisticsCompleted);
            proxy.InsertStatisticsAsync(guid, xmlAsString);
        }

        /// <summary>
        /// Only errors are handled; a successful completion needs no action. An unreachable
        /// endpoint is logged with a short message and no exception, while every other failure is
        /// logged with the exception.
        /// </summary>
        void proxy_InsertStatisticsCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                if (e.Error is EndpointNotFoundException)
                {
                    LogHandler.Instance.AddError(LogLevel.Application, "Statistics service unavailable", null);
                }
                else
                {
                    LogHandler.Instance.AddError(LogLevel.Application, "Sending statistics to the updater server failed.", e.Error);
                }
            }
        }

        /// <summary>
        /// Queues a value for the next Collect pass. Adding the same name twice before that pass
        /// throws ArgumentException to the caller.
        /// </summary>
        public static void AddExtraData(string name, string value)
        {
            extraData.Add(name, value);
        }
    }

    /// <summary>
    /// Lists the application folders found two levels below the common application data folder that
    /// contain the configured version file, joined with ";".
    /// </summary>
    class ApplicationsCollector : Collector
    {
        private static string programData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

        public override void Collect()
        {
            Value = GetInstalledApplications();
        }

        private static string GetInstalledApplications()
        {
            var names = new List<string>();
            var manufacturerDir = new DirectoryInfo(programData);

            // Folders marked System are skipped at both levels. An access error on the top-level
            // listing is not caught here and ends the whole collector.
            foreach (var folder in manufacturerDir.GetDirectories().Where(folder => !folder.Attributes.HasFlag(FileAttributes.System)))
            {
                IEnumerable<DirectoryInfo> applicationDirs;

                try
                {
                    // Listing a manufacturer folder can be denied. Such a folder is skipped so the
                    // remaining folders are still scanned.
                    applicationDirs = folder.GetDirectories();
                }
                catch (SecurityException)
                {
                    continue;
                }
                catch (UnauthorizedAccessException)
                {
                    continue;
                }

                applicationDirs = applicationDirs.Where(dir => !dir.Attributes.HasFlag(FileAttributes.System));

                foreach (var applicationDir in applicationDirs)
                {
                    if (File.Exists(Path.Combine(applicationDir.FullName, Config.ApplicationVersionFileName)))
                    {
                        // Records the application folder name. Example: ProgramData\A\X and
                        // ProgramData\A\Y, each holding the version file, give "X;Y".
                        names.Add(applicationDir.Name);
                    }
                }
            }

            return string.Join(";", names);
        }
    }

    /// <summary>
    /// Reads the ProgId of the current user's chosen handler for http URLs.
    /// </summary>
    class DefaultBrowserCollector : Collector
    {
        public override void Collect()
        {
            using (var regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\Shell\\Associations\\UrlAssociations\\http\\UserChoice"))
            {
                var regValue = regKey?.GetValue("Progid");
                // When the key or the value is missing, the method returns without assigning
                // Value.
                if (null == regValue)
                {
                    return;
                }
                Value = regValue.ToString();
            }
        }
    }

    internal class MediaTypeCollector : Collector
    {
        public override void Collect()
        {
            // Passes the configured media type straight through.
            Value = Config.ManufacturerConfig.MediaType;
        }
    }

    /// <summary>
    /// P/Invoke wrappers around the Windows Installer API, used to read a product version by
    /// upgrade code.
    /// </summary>
    internal static class NativeMethods
    {
        [DllImport("msi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern uint MsiEnumRelatedProducts(string strUpgradeCode, int reserved, int iIndex,
            StringBuilder sbProductCode);

        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        private static extern Int32 MsiGetProductInfo(string product, string property, [Out] StringBuilder valueBuf, ref Int32 len);

        /// <summary>
        /// Enumerates the products registered under the upgrade code, starting at index 0, and
        /// returns the VersionString of the first one that answers successfully. It returns null
        /// once enumeration returns a non-zero code, such as when no further products exist.
        /// </summary>
        public static string LegacyVersion(string upgradeCode)
        {
            // The buffer holds a 38-character braced GUID plus the terminating null.
            var prd = new StringBuilder(39); // len of guid + 1
            var i = 0;

            while (MsiEnumRelatedProducts(upgradeCode, 0, i++, prd) == 0) // Just one product
            {
                // The length is reset on every pass because MsiGetProductInfo writes the actual
                // length back through the ref parameter. A version longer than the buffer produces
                // a non-zero return, and the loop moves on to the next product.
                Int32 length = 39;
                StringBuilder value = new StringBuilder(length);
                var ret = MsiGetProductInfo(prd.ToString(), "VersionString", value, ref length);

                if (ret == 0)
                {
                    return value.ToString();
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Scans the same two-level folder layout as ApplicationsCollector, but reports the top-level
    /// (manufacturer) folder names instead, joined with ";".
    /// </summary>
    class ManufacturersCollector : Collector
    {
        private static string programData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

        public override void Collect()
        {
            Value = GetInstalledSoftware();
        }

        private static string GetInstalledSoftware()
        {
            var names = new List<string>();
            var manufacturerDir = new DirectoryInfo(programData);

            foreach (var folder in manufacturerDir.GetDirectories().Where(folder => !folder.Attributes.HasFlag(FileAttributes.System)))
            {
                IEnumerable<DirectoryInfo> applicationDirs;

                try
                {
                    applicationDirs = folder.GetDirectories();
                }
                catch (SecurityException)
                {
                    continue;
                }
                catch (UnauthorizedAccessException)
                {
                    continue;
                }

                applicationDirs = applicationDirs.Where(dir => !dir.Attributes.HasFlag(FileAttributes.System));

                foreach (var applicationDir in applicationDirs)
                {
                    if (File.Exists(Path.Combine(applicationDir.FullName, Config.ApplicationVersionFileName)))
                    {
                        // The break adds each manufacturer at most once. Example: A\X and A\Y both
                        // holding the version file give just "A".
                        names.Add(folder.Name);
                        break;
                    }
                }
            }

            return string.Join(";", names);
        }
    }

    /// <summary>
    /// Reports the core count of the first processor instance that reports a non-zero value, not a
    /// sum over sockets. Example: two sockets with 8 cores each give "8".
    /// </summary>
    class CoreCountCollector : Collector
    {
        public override void Collect()
        {
            object cores = 0;

            using (var mc = new ManagementClass("Win32_Processor"))
            {
                foreach (var obj in mc.GetInstances())
                {
                    // The WMI value is boxed, so it is compared through its string form. Once a
                    // non-zero count is stored, later instances are ignored.
                    if (int.Parse(cores.ToString(), CultureInfo.InvariantCulture) == 0)
                    {
                        cores = obj.Properties["NumberOfCores"].Value;
                    }
                }

                Value = cores.ToString();
            }
        }
    }

    /// <summary>
    /// Reports MaxClockSpeed from the first processor instance, as WMI returns it.
    /// </summary>
    class FrequencyCollector : Collector
    {
        public override void Collect()
        {
            object maxFrequency = null;

            using (var mc = new ManagementClass("Win32_Processor"))
            {
                foreach (var obj in mc.GetInstances())
                {
                    // The first instance read is kept, and later processors do not overwrite it.
                    if (maxFrequency == null)
                    {
                        maxFrequency = obj.Properties["MaxClockSpeed"].Value;
                    }
                }

                Value = maxFrequency.ToString();
            }
        }
    }

    /// <summary>
    /// Reports the Size of the first disk drive whose size is non-zero, not the total of all
    /// drives.
    /// </summary>
    class HardDriveSizeCollector : Collector
    {
        public override void Collect()
        {
            ulong hardDriveSize = 0;

            using (var mc = new ManagementClass("Win32_DiskDrive"))
            {
                if (mc == null)
                {
                    LogMessage("ManagementClass is Null");
                }

                var moc = mc.GetInstances();
                if (moc == null)
                {
                    LogMessage("ManagementObjectCollection is Null");
                }

                foreach (var obj in moc)
                {
                    // While the total is still 0, the first disk with a non-zero size is added and
                    // later disks are ignored. Example: drives of 500 GB and 1 TB report the 500
                    // GB value in bytes.
                    if (hardDriveSize == 0 && obj.Properties["Size"] != null)
                    {
                        hardDriveSize += (ulong)obj.Properties["Size"].Value;
                    }
                }

                Value = hardDriveSize.ToString(CultureInfo.InvariantCulture);
            }
        }
    }

    /// <summary>
    /// Reports the stored update download date in the string form produced by ToDateSqlString.
    /// </summary>
    class LastDownloadDateCollector : Collector
    {
        private UpdateController uc;

        public LastDownloadDateCollector(UpdateController UC)
        {
            uc = UC;
        }

        public override void Collect()
        {
            Value = uc.Preferences.UpdateDownloadDate.ToDateSqlString();
        }
    }

    /// <summary>
    /// Reports the stored time of the last install attempt, formatted like the download date.
    /// </summary>
    class LastInstallAttemptCollector : Collector
    {
        private UpdateController uc;

        public LastInstallAttemptCollector(UpdateController UC)
        {
            uc = UC;
        }

        public override void Collect()
        {
            Value = uc.Preferences.LastInstallAttempt.ToDateSqlString();
        }
    }

    /// <summary>
    /// Reports the stored time of the last successful install, formatted the same way.
    /// </summary>
    class LastSuccessfulInstallCollector : Collector
    {
        private UpdateController uc;

        public LastSuccessfulInstallCollector(UpdateController UC)
        {
            uc = UC;
        }

        public override void Collect()
        {
            Value = uc.Preferences.LastSuccessfulInstall.ToDateSqlString();
        }
    }

    class MonitorCountCollector : Collector
    {
        public override void Collect()
        {
            // Formatted with the invariant culture, so the number looks the same on every system
            // locale.
            Value = SystemInformation.MonitorCount.ToString(CultureInfo.InvariantCulture);
        }
    }

    class NetVersionCollector : Collector
    {
        public override void Collect()
        {
            // Reads through the 32-bit registry view explicitly, so the same key is read whether
            // the process runs as 32-bit or 64-bit.
            using (var view32 = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32))
            using (var ndpKey = view32.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
            {
                var releaseValue = ndpKey?.GetValue("Release");
                // The raw Release number is reported as it is. When the key or the value is
                // missing, Value is not assigned.
                if (releaseValue != null)
                {
                    Value = releaseValue.ToString();
                }
            }
        }
    }

    /// <summary>
    /// Added only for one company configuration. It reports the installed version of the product
    /// family identified by this upgrade code.
    /// </summary>
    class OasisVersionCollector : Collector
    {
        private static string LegacyUpgradeCode => "{F496496C-C581-4AB1-B20D-1D99EC409635}";

        public override void Collect()
        {
            Value = NativeMethods.LegacyVersion(LegacyUpgradeCode);
        }
    }

    /// <summary>
    /// Matches installed program display names against a fixed table of substrings and reports the
    /// matching labels, comma-separated and without repeats.
    /// </summary>
    class OfficeSystemsCollector : Collector
    {
        const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";

        private Dictionary<string, string> officeStrings;

        public OfficeSystemsCollector()
        {
            InitializeOfficeSystemsList();
        }

        public override void Collect()
        {
            List<string> installedPrograms = new List<string>();
            List<string> computedString = new List<string>();
            List<string> uninstallRegkeys = new List<string>();

            // Subkey names are gathered from both the machine and the current-user uninstall keys.
            // Every name is then looked up under both hives, so a name found in one hive is also
            // tried in the other.
            using (Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(UninstallKey))
            {
                if (regKey != null)
                {
                    uninstallRegkeys.AddRange(regKey.GetSubKeyNames());
                }
            }

            using (Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(UninstallKey))
            {
                if (regKey != null)
                {
                    uninstallRegkeys.AddRange(regKey.GetSubKeyNames());
                }
            }

            foreach (string skName in uninstallRegkeys)
            {
                RetrieveValue(installedPrograms, UninstallKey + skName);
            }

            foreach (string program in installedPrograms)
            {
                foreach (string officeString in officeStrings.Keys)
                {
                    // The match is a case-sensitive substring test. Example: a display name
                    // "AMPAREX 4.2" contains "AMPAREX" and adds "Amparex".
                    if (program.Contains(officeString))
                    {
                        computedString.Add(officeStrings[officeString]);
                    }
                }
            }

            // Distinct removes labels produced by several matching programs and keeps the order of
            // their first match.
            Value = string.Join(",", computedString.Distinct());
        }

        private static void RetrieveValue(List<string> installedPrograms, string keyPath)
        {
            RetrieveValue(Microsoft.Win32.Registry.LocalMachine, installedPrograms, keyPath);
            RetrieveValue(Microsoft.Win32.Registry.CurrentUser, installedPrograms, keyPath);
        }

        private static void RetrieveValue(Microsoft.Win32.RegistryKey rootKey, List<string> installedPrograms,
            string keyPath)
        {
            using (Microsoft.Win32.RegistryKey regKey = rootKey.OpenSubKey(keyPath))
            {
                if (regKey != null)
                {
                    var regValue = regKey.GetValue(@"DisplayName");

                    if (regValue != null)
                    {
                        var displayName = regValue.ToString();

                        // Empty names and display names already seen in the other hive are
                        // skipped.
                        if (!string.IsNullOrEmpty(displayName) && !installedPrograms.Contains(displayName))
                        {
                            installedPrograms.Add(displayName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a substring that appears in a display name to the label that is reported for it.
        /// </summary>
        private void InitializeOfficeSystemsList()
        {
            officeStrings = new Dictionary<string, string>();

            officeStrings.Add("AkuWin Office", "AkuWinOffice");
            officeStrings.Add("asego .net Client", "Asego");
            officeStrings.Add("AMPAREX", "Amparex");
            officeStrings.Add("EMAR client", "EMAR Client");
            officeStrings.Add("Entendre2", "Entendre");
            officeStrings.Add("FS-Akustik", "FS-Akustik");
            officeStrings.Add("He@r-O", "Hearo");
            officeStrings.Add("InfoTrack", "Widex InfoTrack");
            officeStrings.Add("IOM Office", "IOM");
            officeStrings.Add("IproNoah3", "IPro");
            officeStrings.Add("PowerOffice", "PowerOffice");
            officeStrings.Add("Pragma", "AudioCare Pragma");
            officeStrings.Add("ProHear", "Starkey ProHear");
        }
    }

    /// <summary>
    /// Reports the selected communication medium stored in the fitting-data UserPreferences.xml.
    /// Nothing is set when the file is absent.
    /// </summary>
    public class ProgrammingMediumSelectedCollector : Collector
    {
        public override void Collect()
        {
            var file = Path.Combine(Config.FittingDataDir(), "UserPreferences.xml");
            if (!File.Exists(file))
            {
                return;
            }

            // SingleOrDefault throws when more than one item carries this key; the service then
            // logs the collector's exception. An item with no key/string child also throws inside
            // the predicate.
            XElement settingItem = XDocument.Load(file)
                                            .Descendants("item")
                                            .SingleOrDefault(e => e.Element("key").Element("string").Value == "CommunicationMedium.Standard.SelectedMedium");
            XElement value = settingItem?.Element("value").Element("anyType");
            // Uses the same HIPRO naming rule as the available-medium list, so the two values can
            // be compared.
            Value = value == null ? null : ProgrammingMediumAvailableCollector.FixHipro2Name(value);
        }
    }

    /// <summary>
    /// Reports every available communication medium from UserPreferences.xml, named through
    /// FixHipro2Name, sorted and comma-separated without repeats.
    /// </summary>
    public class ProgrammingMediumAvailableCollector : Collector
    {
        public override void Collect()
        {
            var file = Path.Combine(Config.FittingDataDir(), "UserPreferences.xml");
            if (!File.Exists(file))
            {
                return;
            }

            XElement settingItem = XDocument.Load(file)
                                            .Descendants("item")
                                            .SingleOrDefault(e => e.Element("key").Element("string").Value == "CommunicationMedium.Standard.AvailableMediums");
            // The null-conditional yields null when the setting item is missing. In that case
            // Value becomes null rather than an empty string.
            IEnumerable<string> result = settingItem?.Element("value")
                                                     .Element("anyType")
                                                     .Descendants("CommunicationMediumData")
                                                     .Select(e => FixHipro2Name(e))
                                                     .OrderBy(e => e);
            // Distinct keeps the sorted order from OrderBy. Example: HIPRO (high speed), HIPRO
            // (high speed) and NOAHLINK give "HIPRO2,NOAHLINK".
            Value = result != null ? string.Join(",", result.Distinct()) : null;
        }

        /// <summary>
        /// Returns the Medium attribute, or null when it is absent. A medium equal to HIPRO in any
        /// case gets "2" appended when IsHighSpeed is "true" in any case. Example: Medium="HiPro"
        /// with IsHighSpeed="True" gives "HiPro2".
        /// </summary>
        internal static string FixHipro2Name(XElement element)
        {
            string medium = element.Attribute("Medium")?.Value;
            if ("HIPRO".Equals(medium, StringComparison.OrdinalIgnoreCase))
            {
                string hiPro2 = element.Attribute("IsHighSpeed")?.Value;
                if ("true".Equals(hiPro2, StringComparison.OrdinalIgnoreCase))
                {
                    medium += "2";
                }
            }

            return medium;
        }
    }

    /// <summary>
    /// Sums TotalVisibleMemorySize over the operating system instances. WMI reports this value in
    /// kilobytes, and the sum is sent unconverted.
    /// </summary>
    class RamSizeCollector : Collector
    {
        public override void Collect()
        {
            ulong ramValue = 0;

            using (var mc = new ManagementClass("Win32_OperatingSystem"))
            {
                foreach (var obj in mc.GetInstances())
                {
                    ramValue += (ulong)obj.Properties["TotalVisibleMemorySize"].Value;
                }

                Value = ramValue.ToString(CultureInfo.InvariantCulture);
            }
        }
    }
    internal class LanguageCollector : Collector
    {
        public override void Collect()
        {
            // Reports the language returned by the configuration's stored selection.
            Value = Config.LoadSelectedLanguage();
        }
    }

    internal class WebView2Collector : Collector
    {
        /// <summary>
        /// Candidate locations of the "pv" version value. They are probed in the order given in
        /// Collect, and the first usable version wins.
        /// </summary>
        readonly string keyCurrentUser = @"Software\Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}";
        readonly string keyLocalMachine64 = @"SOFTWARE\WOW6432Node\Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}";
        readonly string keyLocalMachine32 = @"SOFTWARE\Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}";
        readonly string versionKey = "pv";

        public override void Collect()
        {
            Value = GetVersion(Microsoft.Win32.Registry.LocalMachine, keyLocalMachine64) ??
                    GetVersion(Microsoft.Win32.Registry.LocalMachine, keyLocalMachine32) ??
                    GetVersion(Microsoft.Win32.Registry.CurrentUser, keyCurrentUser);
        }

        private string GetVersion(Microsoft.Win32.RegistryKey registry, string key)
        {
            string version = null;
            using (var regKey = registry.OpenSubKey(key))
            {
                version = regKey?.GetValue(versionKey)?.ToString();
            }
            if (string.IsNullOrEmpty(version) || version.Equals("0.0.0.0"))
            {
                return null;
            }
            return version;
        }
    }

    internal class SoundStudioCollector : Collector
    {
        public override void Collect()
        {
            Value = GetSoundStudioVersion();
        }

        /// <summary>
        /// Looks one folder deep under Program Files (x86) for SoundStudio\SoundStudio.exe and
        /// returns the file version of the first match found. It returns null when there is no
        /// match.
        /// </summary>
        private static string GetSoundStudioVersion()
        {
            string version = null;
            var programFilesx86Dir = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86));
            foreach (var folder in programFilesx86Dir.GetDirectories().Where(folder => !folder.Attributes.HasFlag(FileAttributes.System)))
            {
                var soundstudioExe = Path.Combine(folder.FullName, "SoundStudio", "SoundStudio.exe");
                if (File.Exists(soundstudioExe))
                {
                    version = FileVersionInfo.GetVersionInfo(soundstudioExe).FileVersion;
                    break;
                }
            }

            return version;
        }
    }

    class ResolutionCollector : Collector
    {
        public override void Collect()
        {
            // Uses Size.ToString, so the value has the form "{Width=1920, Height=1080}" rather
            // than a bare pair of numbers.
            Value = SystemInformation.PrimaryMonitorSize.ToString();
        }
    }
}
