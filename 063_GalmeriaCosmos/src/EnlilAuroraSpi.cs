/*
 * Implements the SPI-side Aurora calls on the shared protocol object. The chip-ID, SPI-status and
 * system-status reads return a bool and fill their out values. Start and Stop send their protocol
 * commands and discard the result. The chip-ID and SPI-status reads treat a zero status byte from
 * the protocol as failure.
 */
using System.ComponentModel.Composition;
using System.IO;

namespace Galmeria.Cosmos
{
    public class EnlilAuroraSpi : IAuroraSpi
    {
        private EnlilDevice m_Device = null;
        private EnlilProtocol m_DeviceProtocol;

        public EnlilAuroraSpi(EnlilProtocol protocol, EnlilDevice device)
        {
            m_DeviceProtocol = protocol;
            m_Device = device;
        }

        /// <summary>
        /// Throws IOException if the call got no response or its status differs from expected; the
        /// status value goes into the message.
        /// </summary>
        protected void ValidateNautilus(bool nautilusStatus, byte status, byte expected)
        {
            if (!nautilusStatus)
                throw new IOException("No Nautilus response");

            if (status != expected)
            {
                throw new IOException("Nautilus status " + status);
            }
        }

        public bool SpiGetId(out byte[] data)
        {
            byte status;
            // Eleven bytes, one for each out value of AuroraReadChipId. Data gets this buffer on
            // both paths, so it holds whatever the protocol wrote; check the return value before
            // using it.
            byte[] tempdata = new byte[11];

            if (!m_DeviceProtocol.AuroraReadChipId(out status, out tempdata[0], out tempdata[1], out tempdata[2], out tempdata[3], out tempdata[4], out tempdata[5], out tempdata[6], out tempdata[7], out tempdata[8], out tempdata[9], out tempdata[10]) ||
                status == 0)
            {
                data = tempdata;
                return false;
            }

            data = tempdata;
            return true;
        }

        public bool GetSpiStatus(out uint status0, out uint status1)
        {
            byte status;

            if (!m_DeviceProtocol.AuroraReadStatus(out status0, out status1, out status) ||
                status == 0)
            {
                return false;
            }

            return true;
        }

        public bool ReadSystemStatus(out byte status)
        {
            if (m_DeviceProtocol.AuroraSystemGetStatus(out status))
            {
                return true;
            }

            // Sets status to 0 on failure so the out value does not keep whatever the protocol
            // wrote.
            status = 0;
            return false;
        }

        public void Start()
        {
            byte status;
            // The bool result and status are dropped, so the caller gets no sign of success or
            // failure; the same holds for Stop.
            m_DeviceProtocol.AuroraStart(out status);
        }

        public void Stop()
        {
            byte status;
            m_DeviceProtocol.AuroraStop(out status);
        }

    }
}
