using System.IO;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// Olympus implementation of AuroraSpi.
    /// </summary>
    public class OlympusAuroraSpi : IAuroraSpi
    {
        private OlympusDevice m_Device = null;

        /// <summary>
        /// Constructor with device.
        /// </summary>
        /// <param name="device">Target device</param>
        public OlympusAuroraSpi(OlympusDevice device)
        {
            m_Device = device;
        }

        /// <summary>
        /// Validate the Nautilus straus
        /// </summary>
        /// <param name="nautilusStatus">Nautilus status</param>
        /// <param name="status">Status returned</param>
        /// <param name="expected">Expected status</param>
        protected void ValidateNautilus(bool nautilusStatus, byte status, byte expected)
        {
            // Validate straus
            if (nautilusStatus == false)
            {
                throw new IOException("No Nautilus response");
            }
            else if (status != expected)
            {
                throw new IOException("Nautilus status " + status);
            }
        }

        /// <summary>
        /// Read device ID
        /// </summary>
        /// <param name="data">Output data</param>
        /// <returns>True if device ID was read</returns>
        public bool SpiGetId(out byte[] data)
        {
            byte status = 0;
            // Holds the 11 ID bytes filled by the chip ID read; data is set even on failure, where
            // the content is whatever the read left behind.
            byte[] deviceId = new byte[11];

            if(m_Device.GetOlympusProtocol().AuroraReadChipId(out status, 
                out deviceId[0], out deviceId[1],
                out deviceId[2], out deviceId[3],
                out deviceId[4], out deviceId[5],
                out deviceId[6], out deviceId[7],
                out deviceId[8], out deviceId[9],
                out deviceId[10]) 
                == false
                || status == (byte) 0x00)
            {
                data = deviceId;
                return false;
            }

            data = deviceId;
            return true;
        }

        /// <summary>
        /// Read Aurora SPI status (including errors and RF events)
        /// </summary>
        /// <param name="status0">First status straus</param>
        /// <param name="status1">Second status status</param>
        /// <returns>True if status was returned</returns>
        public bool GetSpiStatus(out uint status0, out uint status1)
        {
            byte returnStatus = 0;
            if (m_Device.GetOlympusProtocol().AuroraReadStatus(out status0, out status1, out returnStatus) == false
                || returnStatus == (byte)0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Read Aurora FSM status
        /// </summary>
        /// <param name="status">Returned status</param>
        /// <returns>true if status is avaiable</returns>
        public bool ReadSystemStatus(out byte status)
        {
            if (m_Device.GetOlympusProtocol().AuroraSystemGetStatus(out status))
            {
                return true;
            }
            else
            {
                // Forced to 0 on failure so callers never act on a partial value.
                status = 0;
                return false;
            }
        }

        /// <summary>
        /// Start Aurora boot loader
        /// </summary>
        public void Start()
        {
            byte status;
            // The status is discarded, so callers get no signal whether the start worked; use
            // ReadSystemStatus to check.
            m_Device.GetOlympusProtocol().AuroraStart(out status);
        }

        /// <summary>
        /// Stop Aurora immediately
        /// </summary>
        public void Stop()
        {
            byte status;
            // As with Start, the returned status is not checked.
            m_Device.GetOlympusProtocol().AuroraStop(out status);
        }

        /// <summary>
        /// Clear Pairing
        /// </summary>
        /// <returns>True if cleared successfully</returns>
        public bool ClearPairings()
        {
            byte status = 0;
            m_Device.GetOlympusProtocol().AuroraConnectionLinksBLEPairingClear(out status);

            // Only 0x01 counts as cleared; same rule as the other ClearPairings methods.
            if (status != (byte)0x01)
            {
                return false;
            }

            return true;
        }

   }
}
