using System.ComponentModel.Composition;
namespace EnlilOBLEMaster {
    /// <summary>
    /// Exported under contract name "Enlil", so hosts must import by that name.
    /// </summary>
    [Export("Enlil", typeof (Galmeria.Cosmos.IOBLEMaster))]
    public class EnlilOBLEMaster : Galmeria.Cosmos.IOBLEMaster {
        private Galmeria.Cosmos.EnlilDevice m_Device;
        private Galmeria.Cosmos.EnlilProtocol m_DeviceProtocol;

        [ImportingConstructor]
        public EnlilOBLEMaster([Import]Galmeria.Cosmos.EnlilProtocol protocol, [Import]Galmeria.Cosmos.EnlilDevice device) {
            m_Device = device;
            m_DeviceProtocol = protocol;
        }
        
        /// <summary>
        /// Returns only the protocol's success flag for clearing stored pairings; the response
        /// object is discarded, so callers never see device detail. The device's current protocol
        /// is used: a reconnect (another image started) replaces it.
        /// </summary>
        public bool GenerateNewRandomBroadcastKey() {
            object responceObject;
            return m_Device.GetProtocol().BLEControlClearPairings(out responceObject);
        }
       
    }
}
