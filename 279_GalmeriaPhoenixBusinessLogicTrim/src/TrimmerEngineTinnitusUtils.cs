namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine
{
    using System.Linq;

    /// Util class which contains static helper methods for TrimmerEngine regarding Tinnitus trimmer. Attempted to keep this class as small as possible and avoid this class in general
    internal class TrimmerEngineTinnitusUtils
    {
        /// <summary>
        /// Method decides that range is reduced if an instrument has HIPC.PushButton = HIPC.PushButton.Single and HIPC.ControlWheel = HIPC.ControlWheel.None,
        /// and binaural settings are turned off or not both instruments are present.
        /// </summary>
        [Requirement("PR_PH_16504")]
        [RQM(25718, "https://tracker.example/ccm/web/projects/Defects#action=com.ibm.team.workitem.viewWorkItem&id=27653")]
        internal static bool IsRangeReduced(StringProdRegs binauralTiVcProdregs, Sideable<InstrumentSelectionData> instruments)
        {
            // Any value other than "Disable" counts as binaural tinnitus being on. A null Value
            // throws here.
            bool isBinauralTinnitusOff = binauralTiVcProdregs.Value.Equals("Disable");

            // The range is reduced when any present instrument has only a single push button and
            // no control wheel, and at the same time binaural tinnitus is off or only one
            // instrument is present. For example, a left device with a single button only and no
            // right device gives true.
            bool rangeReduced = instruments.AsEnumerable().Any(hi => SinglePushButtonOnly(hi.InstrumentKey))
                                && (isBinauralTinnitusOff || !instruments.HasBoth());
            return rangeReduced;

        }
        private static bool SinglePushButtonOnly(HipcConfiguration hipcConfiguration)
        {
            return hipcConfiguration.PushButton() == "HIPC.PushButton.Single" && hipcConfiguration.ControlWheel() == "HIPC.ControlWheel.None";
        }
    }
}
