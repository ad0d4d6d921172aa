namespace Galmeria.Phoenix.GenieViews.UsageLogging
{
    using System.Collections.Generic;

    /// <summary>
    /// Usage logging data for the side.
    /// </summary>
    public class UsageLoggingData
    {
        public IEnumerable<double> Values { get; set; }
        /// <summary>
        /// Null when the value is not available for this side.
        /// </summary>
        public double? UsageTime { get; set; }
        public double? WearingTime { get; set; }
    }
}
