namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Constants for Data logging prototype.
    /// </summary>
    public static class DataLoggingTrimmerConstants
    {
        /// <summary>
        /// Data logging trimmer unit.
        /// </summary>
        public const string DataLoggingUnit = "DataLoggingAndLearning";

        /// <summary>
        /// Data logging trimmer name.
        /// </summary>
        public const string DataLoggingTrimmerName = "DataLoggingOnOff";

        /// <summary>
        /// Data Logging Trimmer Value Enabled.
        /// </summary>
        public const string DataLoggingTrimmerValueEnable = "Enable";

        /// <summary>
        /// Data Logging Trimmer Value Disabled.
        /// </summary>
        public const string DataLoggingTrimmerValueDisable = "Disable";
    }
}
