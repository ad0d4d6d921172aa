namespace Galmeria.Phoenix.GenieViews.UsageLogging
{
    using System;

    /// <summary>
    /// Usage logging data for the side for using in Views.
    /// </summary>
    public class UsageLoggingSideData
    {
        public UsageLoggingData ProgramUsage { get; set; }
        public UsageLoggingData TimeUsage { get; set; }
        public UsageLoggingData AccessoriesUsage { get; set; }

        /// <summary>
        /// All three parts start out non-null, so the indexer never returns null unless a caller
        /// sets a part to null.
        /// </summary>
        public UsageLoggingSideData()
        {
            ProgramUsage = new UsageLoggingData();
            TimeUsage = new UsageLoggingData();
            AccessoriesUsage = new UsageLoggingData();
        }

        /// <summary>
        /// Gets the <see cref="UsageLoggingData"/> with the specified usage logging type for this side.
        /// </summary>
        public UsageLoggingData this[UsageLoggingType usageLoggingType]
        {
            get
            {
                switch (usageLoggingType)
                {
                    case UsageLoggingType.Programs:
                        return ProgramUsage;
                    case UsageLoggingType.Time:
                        return TimeUsage;
                    case UsageLoggingType.Accessories:
                        return AccessoriesUsage;
                    default:
                        // Only Programs, Time and Accessories are mapped. Any other value of the
                        // enum throws, so a new usage type needs a case here.
                        throw new ArgumentOutOfRangeException(nameof(usageLoggingType), usageLoggingType, null);
                }
            }
        }
    }
}
