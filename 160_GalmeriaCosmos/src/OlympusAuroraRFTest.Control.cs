namespace Galmeria.Cosmos
{
    public partial class OlympusAuroraRFTest
    {
        /// <summary>
        /// Polls the Aurora control FSM until it reports ready (status 0x01).
        /// </summary>
        public bool AuroraWaitForReady(int NumberOfWaitForReadyRetries, int TimeBetweenRetries)
        {
            return WaitForReady(m_Device.GetOlympusProtocol().AuroraControlFSMIsReady, NumberOfWaitForReadyRetries, TimeBetweenRetries);
        }

        /// <summary>
        /// Closes the Aurora control FSM; Status tells the outcome as text.
        /// </summary>
        public bool CloseAuroraControl(out string Status)
        {
            byte status;
            if (!m_Device.GetOlympusProtocol().AuroraControlFSMClose(out status))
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
