namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Constants for PowerManagement
    /// </summary>
    public static class PowerManagementTrimmerConstants
    {
        /// <summary>
        /// Power Management trimmer unit.
        /// </summary>
        public const string PowerManagementUnit = "PowerManagement";

        /// <summary>
        /// The Startup Delay trimmer name
        /// </summary>
        public const string StartupDelayTrimmerName = "StartupDelay";
    }
}
