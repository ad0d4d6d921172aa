/*
 * Plain settable record of one serial number's firmware check: package and one-side-update
 * availability, offline flag, version and release notes.
 */
namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade {
    public class FirmwareUpgradeAvailabilityData {
        public string SerialNumber { get; set; }

        public bool IsOfflineUpdate { get; set; }

        public string ReleaseNotes { get; set; }

        public bool PackageAvailable { get; set; }

        public string Version { get; set; }

        public bool OneSideUpdatePossible { get; set; }
    }

}
