/*
 * Immutable description of a trimmer: its name, whether it applies to the whole system rather than
 * one side, and the processing unit it belongs to, all fixed at construction.
 */
namespace Galmeria.Phoenix.GenieViews.PediatricSettings
{
    public class TrimmerParameter
    {
        public TrimmerParameter(
            string trimmerName,
            bool isScopeWholeSystem,
            TrimmerUnit unit)
        {
            this.TrimmerName = trimmerName;
            this.IsScopeWholeSystem = isScopeWholeSystem;
            this.Unit = unit;
        }

        public string TrimmerName { get; }

        public bool IsScopeWholeSystem { get; }

        public TrimmerUnit Unit { get; }

        /// <summary>
        /// PediatricsSettingsSide handles only NoiseSuppression and BinauralProcessing; the other
        /// units create no settings there.
        /// </summary>
        public enum TrimmerUnit
        {
            NoiseSuppression,

            BinauralProcessing,

            LocalControl,

            IndicatorVisual,

            IndicatorGeneral
        }
    }
}
