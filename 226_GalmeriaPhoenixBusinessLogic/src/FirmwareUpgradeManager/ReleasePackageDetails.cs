namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager {
    /// <summary>
    /// The release package offered to one side of a fitting session.
    /// </summary>
    public class ReleasePackageDetails {
        public string FittingSessionId { get; set; }

        public StrictSide Side { get; set; }

        public bool PackageAvailable { get; set; }

        public string Version { get; set; }

        public string ReleaseNotes { get; set; }
    }
}
