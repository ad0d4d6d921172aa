/*
 * Exposes a device's Aurora features as one MEF export under the contract name "Enlil". The
 * constructor imports the protocol and device, then builds Pif2, SPI and connection handlers that
 * share them. Each getter hands out its handler only while the device reports Feitian mode.
 * ReconnectNotification re-reads the protocol from the device and rebuilds only the Pif2 and SPI
 * handlers.
 */
using System.ComponentModel.Composition;

namespace Galmeria.Cosmos
{
    [Export("Enlil", typeof(IAurora))]
    public class EnlilAurora : IAurora
    {
        private EnlilAuroraPif2 m_AuroraPif2 = null;
        private EnlilAuroraSpi m_AuroraSpi = null;
        private EnlilAuroraConnection m_AuroraConnection = null;

        private EnlilDevice m_Device = null;
        private EnlilProtocol m_DeviceProtocol;

        [ImportingConstructor()]
        public EnlilAurora([Import()] EnlilProtocol protocol, [Import()] EnlilDevice device)
        {
            m_Device = device;
            m_DeviceProtocol = protocol;

            m_AuroraPif2 = new EnlilAuroraPif2(protocol, device);
            m_AuroraSpi = new EnlilAuroraSpi(protocol, device);
            m_AuroraConnection = new EnlilAuroraConnection(protocol, device);
        }

        public IAuroraPif2 GetAuroraPif2
        {
            get
            {
                // The cast needs the imported device to be a CosmosDevice, or it throws
                // InvalidCastException. In any mode other than Feitian the getter returns null, so
                // callers must check for it.
                return (((CosmosDevice)m_Device).DeviceMode == EDeviceMode.Feitian) ? m_AuroraPif2 : null;
            }
        }

        public IAuroraSpi GetAuroraSpi
        {
            get
            {
                return (((CosmosDevice)m_Device).DeviceMode == EDeviceMode.Feitian) ? m_AuroraSpi : null;
            }
        }

        public IAuroraConnection GetAuroraConnection
        {
            get
            {
                return (((CosmosDevice)m_Device).DeviceMode == EDeviceMode.Feitian) ? m_AuroraConnection : null;
            }
        }

        public void ReconnectNotification()
        {
            m_DeviceProtocol = m_Device.GetProtocol();

            m_AuroraPif2 = new EnlilAuroraPif2(m_DeviceProtocol, m_Device);
            m_AuroraSpi = new EnlilAuroraSpi(m_DeviceProtocol, m_Device);
        }

    }
}
