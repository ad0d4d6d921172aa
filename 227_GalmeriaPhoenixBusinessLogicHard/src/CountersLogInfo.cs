/*
 * Holds the session counters and times read back from the device log, using the public setters or
 * the nine-argument constructor. The constructor turns raw second counts into local DateTime
 * values, measured from a fixed reference date, and shortens the log contract version to two
 * parts.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// contains restored counter information.
    /// </summary>
    public class CountersLogInfo : ICountersLogInfo
    {
        /// <summary>
        /// Reference point for the raw second counts passed as sessionStart and lastCleared. Its
        /// Kind is Unspecified.
        /// </summary>
        private readonly DateTime jan012015 = new DateTime(2015, 1, 1);

        public CountersLogInfo()
        { 
            
        }

        public CountersLogInfo(int maxDailySessions,
                               int maxMonthlySessions,
                               int maxFittingSessions,
                               int availableDailySessions,
                               int availableMonthlySessions,
                               int availableFittingSessions,
                               int sessionStart,
                               int lastCleared,
                               Version hiLogsVersion)
        {
            this.MaxDailySessions = Convert.ToInt32(maxDailySessions);
            this.MaxMonthlySessions = Convert.ToInt32(maxMonthlySessions);
            this.MaxFittingSessions = Convert.ToInt32(maxFittingSessions);
            this.AvailableDailySessions = Convert.ToInt32(availableDailySessions);
            this.AvailableMonthlySessions = Convert.ToInt32(availableMonthlySessions);
            this.AvailableFittingSessions = Convert.ToInt32(availableFittingSessions);
            // Example: sessionStart = 3600 gives one hour after the reference date. ToLocalTime
            // treats an Unspecified value as UTC and converts it to the machine's time zone.
            this.SessionStart = jan012015.AddSeconds(sessionStart).ToLocalTime();
            this.LastCleared = jan012015.AddSeconds(lastCleared).ToLocalTime();
            this.HiLogsContractVersion = hiLogsVersion.ToString(2);
        }

        public int MaxDailySessions { get; set; }

        public int MaxMonthlySessions { get; set; }

        public int MaxFittingSessions { get; set; }

        public int AvailableDailySessions { get; set; }

        public int AvailableMonthlySessions { get; set; }

        public int AvailableFittingSessions { get; set; }

        public DateTime SessionStart { get; set; }

        public DateTime LastCleared { get; set; }

        public string HiLogsContractVersion { get; set; }
    }
}
