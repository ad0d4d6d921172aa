
/*
 * Holds the shared protocol and device. ClearPairings makes no device call and returns false.
 */
namespace Galmeria.Cosmos
{
    public class EnlilAuroraConnection : IAuroraConnection
    {
        private EnlilDevice m_Device = null;
        private EnlilProtocol m_DeviceProtocol;

        public EnlilAuroraConnection(EnlilProtocol protocol, EnlilDevice device)
        {
            m_DeviceProtocol = protocol;
            m_Device = device;
        }

        public bool ClearPairings()
        {
            return false;
        }
    }
}
