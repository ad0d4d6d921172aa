namespace Syrora.MpHal.LegacyRemoteControlManager
{
    using System;

    /// <summary>
    /// Device usage info
    /// </summary>
    public class UsageInfo
    {
        /// <summary>
        /// Time since boot in seconds
        /// </summary>
        public TimeSpan TimeSinceBoot { get; set; }

        /// <summary>
        /// Total usage time
        /// </summary>
        public TimeSpan TotalUsageTime { get; set; }
    }
}
