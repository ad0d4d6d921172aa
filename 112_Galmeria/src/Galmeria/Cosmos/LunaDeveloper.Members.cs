namespace Galmeria.Cosmos
{
    public partial class LunaDeveloper
    {
        private partial class LunaDebugLog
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

        private partial class LunaAuroraRFTest
        {
            /// <summary>
            /// Polls the Aurora control FSM until it reports ready (status 0x01).
            /// </summary>
            public bool AuroraWaitForReady(int NumberOfWaitForReadyRetries, int TimeBetweenRetries)
            {
                return WaitForReady(m_Device.GetProtocol().AuroraControlFSMIsReady, NumberOfWaitForReadyRetries, TimeBetweenRetries);
            }

            /// <summary>
            /// Closes the Aurora control FSM; Status tells the outcome as text.
            /// </summary>
            public bool CloseAuroraControl(out string Status)
            {
                byte status;
                if (!m_Device.GetProtocol().AuroraControlFSMClose(out status))
                {
                    Status = "AuroraControlFSMClose failed";
                    return false;
                }
                if (status != (byte)0x01)
                {
                    Status = "AuroraControlFSMClose status " + status;
                    return false;
                }
                Status = "OK";
                return true;
            }
        }
    }
}
