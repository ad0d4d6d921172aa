namespace Galmeria.Cosmos
{
    partial class LunaUsageLog
    {
        /// <summary>
        /// Reads the entries of one usage log; the device's status byte maps onto
        /// DeveloperLogReadEntriesStatus (0 empty, 1 ok, 2 data lost, 3 bad id).
        /// </summary>
        public bool UsageLogReadEntries(byte Id, out byte[] Data, out DeveloperLogReadEntriesStatus Status)
        {
            byte entries;
            byte status;
            bool result = m_Device.GetProtocol().UsageLoggerReadLog(Id, out Data, out entries, out status);
            Status = (DeveloperLogReadEntriesStatus)status;
            return result;
        }
    }
}
