/*
 * Clears the device's BLE pairings through the Olympus protocol and reports whether the device
 * confirmed the clear.
 */
namespace Galmeria.Cosmos
{
    /// <summary>
    /// Olympus implementation of AuroraConnection.
    /// </summary>
    public class OlympusAuroraConnection : IAuroraConnection
    {
        private OlympusDevice m_Device = null;

        /// <summary>
        /// Constructor with device.
        /// </summary>
        /// <param name="device">Target device</param>
        public OlympusAuroraConnection(OlympusDevice device)
        {
            m_Device = device;
        }

        public bool ClearPairings()
        {
            byte status = 0;
            m_Device.GetOlympusProtocol().AuroraConnectionLinksBLEPairingClear(out status);

            // Success depends only on the status being exactly 0x01; the bool returned by the
            // protocol call is not consulted.
            if (status != (byte)0x01)
            {
                return false;
            }

            return true;
        }
    }
}
