namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Well-known constants related to InSituSpokenNotificationHelper.
    /// </summary>
    public static class SpokenNotificationConstants
    {
        /// <summary>
        /// Demo id of Battery Pre-Warning.
        /// </summary>
        public const string BatteryPreWarningDemoId = "battery_pre_warning";
    }
}
