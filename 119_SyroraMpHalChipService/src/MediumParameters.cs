using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// This class used to hold special parameters related to each medium.
    /// </summary>
    [DataContract]
    public class MediumParameters
    {
        /// <summary>
        /// The advertisement process delay for medium in milliseconds. This is the max duration for the client to expect between a call to NegotiateConnectionAsync and
        /// the DetectedNewClient on the server. This may be dependent on phases of the moon and other things but if you implement this statically it should work in most cases.
        /// Typical values: TCP/IP CM00/CM07: 8000, TCP/IP (Legacy): 12000, HIPnet: 7550, HiPro: 3000 ms (before chip detection has finished, it is not known what medium will be used)  
        /// </summary>
        [DataMember]
        public uint AdvertisementProcessDelay { get; set; }

        /// <summary>
        /// The medium's detection timeout
        /// </summary>
        [DataMember]
        public uint? DetectionTimeout { get; set; }

        /// <summary>
        /// Indicates whether the medium is BLE or NFMI to enable specific client behavior for these communication types
        /// </summary>
        [DataMember]
        public bool SupportsWireless { get; set; }

        /// <summary>
        /// Indicates the maximum concurrent connections medium can support during detection. If detection support returns true HIPro with CM light is supported
        /// </summary>
        [DataMember]
        public int? MaxConnectionsWhileDetecting { get; set; }

        /// <summary>
        /// Indicates the programming medium type.
        /// Typical values: CM00, CM07, HiPro, PPP, CM24, CM10, HiProCmLight, BleDirectConnection, CM09, CM29, HiproCmLight+... and more    
        /// </summary>
        [DataMember]
        public string ProgrammingMediumType { get; set; }
    }
}
