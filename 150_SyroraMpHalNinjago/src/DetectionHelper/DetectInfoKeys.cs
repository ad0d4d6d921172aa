namespace Syrora.MpHal.Ninjago.DetectionHelper
{
    public static class DetectInfoKeys
    {
        /// <summary>
        /// These short names are segments of flattened detect info paths, not full keys.
        /// </summary>
        internal const string AppType = "AppType";
        internal const string Battery = "Battery";
        internal const string BatteryLow = "BatteryLow";
        internal const string IsDischarging = "IsDischarging";
        internal const string PairingTimer = "PairingTimer";

        internal const string Boot = "Boot";
        internal const string State = "State";
        internal const string Info = "Info";
        internal const string Error = "Error";

        internal const string UpdateStatus = "UpdateStatus";
        internal const string ActiveUpdate = "ActiveUpdate";
        internal const string UpdateToken = "UpdateToken";

        /// <summary>
        /// The key-path of the dfu update status detect information element (see <see cref="UpdateStatus"/>))
        /// </summary>
        public const string UpdateStatusPath = AppStateKey + "." + Dfu + "." + UpdateStatus;

        /// <summary>
        /// The key-path of the dfu update token detect information element (see <see cref="UpdateToken"/>))
        /// </summary>
        public const string UpdateTokenPath = AppStateKey + "." + Dfu + "." + UpdateToken;

        internal const string Dfu = "DFU";
        /// <summary>
        /// The prefix must match the string used for detect info kind 4, otherwise the public paths
        /// above stop matching.
        /// </summary>
        internal const string AppStateKey = "AppState";
        internal const string SsmKey = "SSM";
        internal const string SsmInfoKey = "SSM_Info";
        /// <summary>
        /// Top-level key of the HIID record in kind 0 detect data. The decoder removes it before
        /// flattening.
        /// </summary>
        internal const string HiidKey = "HIID";
        internal const string VersionKey = "Version";

    }
}
