using System.ComponentModel.Composition;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// Olympus specific implementation of Aurora.
    /// </summary>
    [Export("Olympus", typeof(IAurora))]
    public class OlympusAurora : IAurora
   {
        /// <summary>
        /// The three sub-objects are built once and reused; the getters below only decide whether
        /// to hand them out, so state they hold survives mode changes.
        /// </summary>
        private OlympusAuroraPif2 m_AuroraPif2 = null;
        private OlympusAuroraSpi m_AuroraSpi = null;
        private OlympusAuroraConnection m_AuroraConnection = null;
        private OlympusDevice m_Device = null;

       /// <summary>
       /// Constructor with Device
       /// </summary>
       /// <param name="device">Active device for the Aurora</param>
        [ImportingConstructor]
        public OlympusAurora([Import]OlympusDevice device)
        {
            m_Device = device;
            m_AuroraPif2 = new OlympusAuroraPif2(device);
            m_AuroraSpi = new OlympusAuroraSpi(device);
            m_AuroraConnection = new OlympusAuroraConnection(device);
      }

        /// <summary>
        /// Pif2 interface, only when in boot lab mode
        /// </summary>
        public IAuroraPif2 GetAuroraPif2
        {
            get
            {
                // Returns null outside boot-lab mode, so every caller must null-check before use.
                // The cast throws if the device is not a CosmosDevice.
                return (((CosmosDevice)m_Device).DeviceMode == EDeviceMode.BootLab) ? m_AuroraPif2 : null;
            }
        }

        /// <summary>
        /// SPI interface, only when in boot lab mode
        /// </summary>
        public IAuroraSpi GetAuroraSpi
        {
            get
            {
                return (((CosmosDevice)m_Device).DeviceMode == EDeviceMode.BootLab) ? m_AuroraSpi : null;
            }
        }

        /// <summary>
        /// Same rule as the other getters: the connection object is exposed only while the device
        /// mode is BootLab, otherwise null.
        /// </summary>
        public IAuroraConnection GetAuroraConnection
        {
            get
            {
                return (((CosmosDevice)m_Device).DeviceMode == EDeviceMode.BootLab) ? m_AuroraConnection : null;
            }
        }

        /// <summary>
        /// No cached state depends on the connection, so a reconnect needs no work here; the mode
        /// is re-read on every getter call.
        /// </summary>
        public void ReconnectNotification()
        {
            // Nothing to do
        }
  }
}
