/*
 * Holds the command names used by the detect-and-connect window: short action names, and
 * window-level commands built by putting a shared prefix in front.
 */
namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow
{
    public static class DetectConnectOneWindowCommandNames
    {
        /// <summary>
        /// Joined at compile time to the window-level names below, so ShowInMode becomes
        /// "DetectConnect.OneWindow.ShowInMode".
        /// </summary>
        private const string Prefix = "DetectConnect.OneWindow.";

        public const string Cancel = "Cancel";
        public const string Continue = "Continue";
        public const string Detect = "Detect";
        public const string Help = "Help";
        public const string Stop = "Stop";
        /// <summary>
        /// Unlike the other action names, this one is a full dotted name and uses no prefix, so it
        /// must be matched as written.
        /// </summary>
        public const string Update = "ConnectDetect.Hattori.UpgradeFirmware";
        public const string DemoFlexUpdate = "DemoFlexUpdate";
        public const string DemoFlexHelp = "DemoFlexHelp";

        public const string ShowInMode = Prefix + "ShowInMode";
        public const string ShowSelectSettings = Prefix + "ShowSelectSettings";
        public const string ShowReplacement = Prefix + "ShowReplacement";
        public const string ShowSelectedInstrumentsConflict = Prefix + "ShowSelectedInstrumentsConflict";
        public const string ShowTechnicalSettings = Prefix + "ShowTechnicalSettings";
        public const string SetDialogResult = Prefix + "SetDialogResult";
        public const string TryCloseEntertainmentStep = Prefix + "TryCloseEntertainmentStep";
    }
}
