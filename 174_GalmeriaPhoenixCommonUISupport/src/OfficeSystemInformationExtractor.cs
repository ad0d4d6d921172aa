/*
 * Reports how the application was started for Office. A standalone launcher gives a fixed record;
 * any other launcher id triggers a lookup of the parent process and its file version details. Each
 * step of that lookup goes through TryGet, so a failure stops further probing and leaves the
 * remaining fields at "Unknown" instead of throwing. The office manager is lazy, so it is resolved
 * only on the first call.
 */
using System;
using System.Diagnostics;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support
{
    [Export(typeof(IOfficeSystemInformationExtractor), IsSingleton = true)]
    internal class OfficeSystemInformationExtractor : IOfficeSystemInformationExtractor
    {
        private const string Unknown = "Unknown";
        private readonly Lazy<IOfficeSystemManager> officeSystemManager;

        [ImportingConstructor]
        public OfficeSystemInformationExtractor(Lazy<IOfficeSystemManager> officeSystemManager)
        {
            this.officeSystemManager = officeSystemManager;
        }

        public OfficeSystemInformation GetOfficeSystemInformation()
        {
            OfficeId launcher = officeSystemManager.Value.GetOfficeSummary().Launcher;
            switch (launcher)
            {
                case OfficeId.Standalone:
                    return GetStandaloneInfo();
                default:
                    return GetLauncherInfo(launcher);
            }
        }

        private OfficeSystemInformation GetStandaloneInfo()
        {
            return new OfficeSystemInformation(string.Empty, "Standalone", string.Empty, string.Empty, string.Empty);
        }

        private OfficeSystemInformation GetLauncherInfo(OfficeId launcher)
        {
            string parentProcessName = Unknown;
            string officeApplicationName = launcher.ToString();
            string productVersion = Unknown;
            string fileVersion = Unknown;
            string language = Unknown;

            PerformanceCounter performanceCounter;
            // The current process's 'Creating Process Id' counter in the Windows Process category
            // holds the parent's id; its raw value is cast to int for the lookup.
            if (TryGet(() => new PerformanceCounter("Process", "Creating Process Id", Process.GetCurrentProcess().ProcessName),
                out performanceCounter))
            {
                Process parentProcess;
                if (TryGet(() => Process.GetProcessById((int) performanceCounter.RawValue), out parentProcess))
                {
                    // If reading the name throws, TryGet writes null into parentProcessName,
                    // replacing the "Unknown" default.
                    TryGet(() => parentProcess.ProcessName, out parentProcessName);
                    FileVersionInfo fileVersionInfo;
                    if (TryGet(() => parentProcess.MainModule?.FileVersionInfo, out fileVersionInfo))
                    {
                        productVersion = fileVersionInfo.ProductVersion;
                        fileVersion = fileVersionInfo.FileVersion;
                        language = fileVersionInfo.Language;
                    }
                }
            }

            // The parent process name goes into the application-name slot and the launcher id text
            // into the launcher slot.
            return new OfficeSystemInformation(parentProcessName, officeApplicationName, productVersion, fileVersion, language);
        }

        /// <summary>
        /// Runs the getter and reports success; any exception gives false with a null value, which
        /// the class constraint makes possible.
        /// </summary>
        private bool TryGet<T>(Func<T> getter, out T value)
            where T : class
        {
            try
            {
                value = getter();
            }
            catch (Exception)
            {
                value = null;
                return false;
            }

            return true;
        }
    }
}
