/*
 * Keeps the stored list of local communication devices in step with scan results, and republishes
 * it whenever that stored list changes. Initialize subscribes both handlers on the main thread, so
 * nothing is tracked before it runs. The first mediums-changed event rebuilds the list from the
 * scan, keeping only stored entries whose medium is None. Later events merge additions and
 * removals into the stored list. Each result is sorted under a priority context and written back
 * to the preference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.CommunicationDevices
{
    /// <summary>
    /// Knows the local communication devices on the basis of the quick scan results
    /// </summary>
    [Export(typeof(IKnowLocalCommunicationDevices), typeof(IPhoenixModule), IsSingleton = true)]
    public class QuickScanProgrammingDevice : Module, IKnowLocalCommunicationDevices, ILoggable
    {
        private const string ProgrammingDevicePrioritySortContext = "ProgrammingDevice.SelectionPriority";
        private static readonly PreferencePath AvailableMediumPath = new PreferencePath { Category = "CommunicationMedium", Element = "AvailableMediums" };
        private readonly Lazy<IPreferenceManager> preferenceManager;
        private readonly Lazy<ISortingService> sortingService;
        /// <summary>
        /// False until the first mediums-changed event arrives; it selects between rebuilding the
        /// list from the scan and merging changes into it.
        /// </summary>
        private bool firstResultReceived;
        private readonly Lazy<ILogging<QuickScanProgrammingDevice>> logging;
        /// <summary>
        /// The logging import is optional, so this returns null when no logger was supplied.
        /// </summary>
        public ILogging Logging => logging?.Value;

        [ImportingConstructor]
        public QuickScanProgrammingDevice(Lazy<IPreferenceManager> preferenceManager, Lazy<ISortingService> sortingService, IModuleSupport moduleSupport, [Instance(IsOptional = true)] Lazy<ILogging<QuickScanProgrammingDevice>> logging = null)
          : base(moduleSupport)
        {
            this.logging = logging;
            this.preferenceManager = preferenceManager;
            this.sortingService = sortingService;
        }

        public override void Initialize()
        {
            SubscribeToEvent<AvailableCommunicationMediumsChangedEvent>(
              OnAvailableCommunicationMediumsChanged,
              EventThread.MainThread);
            SubscribeToEvent<PreferenceChangedEvent>(
              OnPreferenceChanged,
              EventThread.MainThread);
        }

        /// <summary>
        /// Read from the preference manager on every access, so it reflects the latest
        /// SetPreference and nothing is cached here.
        /// </summary>
        public CommunicationMediumData[] LocalCommunicationDevices =>
          preferenceManager.Value.GetPreference<CommunicationMediumData[]>(AvailableMediumPath);

        private void OnAvailableCommunicationMediumsChanged(AvailableCommunicationMediumsChangedEvent eventArgs)
        {
            using (this.Log().CreatePerformanceSensor("EventHandler", $"{nameof (AvailableCommunicationMediumsChangedEvent)}+{nameof (QuickScanProgrammingDevice)}"))
            {
                // On the first event, stored entries with a real medium are dropped and replaced
                // by the scanned devices, so devices remembered from earlier but absent now
                // disappear; entries with medium None survive as keptDevices.
                if (!firstResultReceived)
                {
                    firstResultReceived = true;
                    CommunicationMediumData[] scannedDevices = eventArgs.AvailableCommunicationMediums.Select((ProgrammingMediumDevice programmingDevice) => new CommunicationMediumData(programmingDevice)).ToArray();
                    CommunicationMediumData[] localDevices = LocalCommunicationDevices;
                    CommunicationMediumData[] keptDevices = localDevices.Where((CommunicationMediumData c) => c.Medium == CommunicationMedium.None).ToArray();
                    // Serial numbers are copied from the stored entries before those entries are
                    // discarded. For example, a stored USB entry with a serial and a scanned USB
                    // device without one gives the scanned entry that serial.
                    FillSerialNumber(localDevices, scannedDevices);
                    MergeDevicesAndSavePreferences(keptDevices, scannedDevices, Array.Empty<CommunicationMediumData>());
                }
                else
                {
                    ProgrammingMediumDevice[] availableCommunicationMediums = eventArgs.AvailableCommunicationMediums;
                    ProgrammingMediumDevice[] removedCommunicationMediums = eventArgs.RemovedCommunicationMediums;
                    // With nothing added or removed, returning early avoids a needless preference
                    // write.
                    if (availableCommunicationMediums.Length == 0 && removedCommunicationMediums.Length == 0)
                        return;
                    CommunicationMediumData[] other = availableCommunicationMediums.Select((ProgrammingMediumDevice programmingDevice) => new CommunicationMediumData(programmingDevice)).ToArray();
                    CommunicationMediumData[] removed = removedCommunicationMediums.Select((ProgrammingMediumDevice programmingDevice) => new CommunicationMediumData(programmingDevice)).ToArray();
                    CommunicationMediumData[] oldData = LocalCommunicationDevices;
                    MergeDevicesAndSavePreferences(oldData, other, removed);
                }
            }
        }

        /// <summary>
        /// Mutates newData in place. Each new entry with an empty serial takes the serial of the
        /// first old entry with the same medium, if that serial is non-empty. Old entries with
        /// medium None are never used as a source.
        /// </summary>
        private static void FillSerialNumber(CommunicationMediumData[] oldData, CommunicationMediumData[] newData)
        {
            CommunicationMediumData[] comparer = oldData.Where<CommunicationMediumData>((Func<CommunicationMediumData, bool>)(c => c.Medium != CommunicationMedium.None)).ToArray<CommunicationMediumData>();
            foreach (CommunicationMediumData medium in newData)
            {
                CommunicationMediumData[] sameMediumDevices = comparer.Where<CommunicationMediumData>((Func<CommunicationMediumData, bool>)(m => m.Medium == medium.Medium)).ToArray<CommunicationMediumData>();
                if (sameMediumDevices.Any<CommunicationMediumData>() && string.IsNullOrEmpty(medium.SerialNumber) && !string.IsNullOrEmpty(sameMediumDevices.First<CommunicationMediumData>().SerialNumber))
                    medium.SerialNumber = sameMediumDevices.First<CommunicationMediumData>().SerialNumber;
            }
        }

        private void MergeDevicesAndSavePreferences(CommunicationMediumData[] oldData, CommunicationMediumData[] newData, CommunicationMediumData[] removedData)
        {
            // The merged list is ordered by the sorting service under the priority context, and
            // both selectors are given the medium's name. The sorted array then replaces the
            // stored preference.
            CommunicationMediumData[] sortedDevices = sortingService.Value.Sort<CommunicationMediumData>(ProgrammingDevicePrioritySortContext, 
              (IEnumerable<CommunicationMediumData>)MergeMediumData(oldData, newData, removedData), 
              (Func<CommunicationMediumData, string>)(device => device.Medium.ToString()), 
              (Func<CommunicationMediumData, string>)(device => device.Medium.ToString())).ToArray<CommunicationMediumData>();
            preferenceManager.Value.SetPreference(AvailableMediumPath, sortedDevices);
        }

        private void OnPreferenceChanged(PreferenceChangedEvent eventArgs)
        {
            // Only changes to the available-mediums path are republished; every other preference
            // change is ignored.
            if (!eventArgs.Path.Equals(AvailableMediumPath))
                return;
            PublishEvent(new AvailableLocalCommunicationDevicesChangedEvent
            {
                AvailableDevices = LocalCommunicationDevices
            });
        }

        /// <summary>
        /// The result starts with oldData in its order. Each new entry is appended unless it
        /// matches one already present, comparing serials only when present. Then, for each removed
        /// entry, the first match is taken out. Example: old [A], new [A2, B] with A2 matching A,
        /// removed [A] yields [B]. Duplicates already in oldData are kept, and each removed entry
        /// deletes at most one of them.
        /// </summary>
        internal static CommunicationMediumData[] MergeMediumData(CommunicationMediumData[] oldData, CommunicationMediumData[] newData, CommunicationMediumData[] removedData)
        {
            List<CommunicationMediumData> mediums = new List<CommunicationMediumData>();
            mediums.AddRange((IEnumerable<CommunicationMediumData>)oldData);
            foreach (CommunicationMediumData newEntry in newData)
            {
                if (!mediums.Any<CommunicationMediumData>((Func<CommunicationMediumData, bool>)(device => CommunicationMediumDataUtils.AreSameCommunicationDevices(device, newEntry, CommunicationMediumDataUtils.ComparisonCriteria.MatchSerialNumberIfPresent))))
                    mediums.Add(newEntry);
            }
            foreach (CommunicationMediumData communicationMediumData in removedData)
            {
                CommunicationMediumData removedEntry = communicationMediumData;
                CommunicationMediumData data = mediums.FirstOrDefault<CommunicationMediumData>((Func<CommunicationMediumData, bool>)(device => CommunicationMediumDataUtils.AreSameCommunicationDevices(device, removedEntry, CommunicationMediumDataUtils.ComparisonCriteria.MatchSerialNumberIfPresent)));
                if (data != null)
                    mediums.Remove(data);
            }
            return mediums.ToArray();
        }
    }
}
