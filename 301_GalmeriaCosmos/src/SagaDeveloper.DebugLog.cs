namespace Galmeria.Cosmos
{
    public partial class SagaDeveloper
    {
        private partial class SagaDebugLog
        {
            /// <summary>
            /// Reads the entries of one debug logger; the device's status byte maps onto
            /// DeveloperLogReadEntriesStatus (0 empty, 1 ok, 2 data lost, 3 bad id).
            /// </summary>
            public bool DebugLogReadEntries(byte Id, out byte[] Data, out byte Entries, out DeveloperLogReadEntriesStatus Status)
            {
                byte status;
                bool result = m_Device.GetProtocol().DebugLoggerReadEntries(Id, out Data, out Entries, out status);
                Status = (DeveloperLogReadEntriesStatus)status;
                return result;
            }
        }
    }
}
