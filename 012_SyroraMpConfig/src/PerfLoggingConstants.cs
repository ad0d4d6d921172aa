namespace Syrora.MpConfig
{
    /// <summary>
    /// Parts of the performance sensor descriptions.
    /// </summary>
    internal static class PerfLoggingConstants
    {
        /// <summary>
        /// Appended to the method name of queries that take the HIID properties.
        /// </summary>
        internal const string HiidPropertiesArgument = "(hiidProperties)";
    }
}
