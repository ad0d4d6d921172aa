using System.Runtime.Serialization;

namespace Syrora.MpHal.DeviceSimulationEngine
{
    /// <summary>
    /// Output of a simulation step: the resulting signal plus any probes captured along the way.
    /// </summary>
    [DataContract]
    public class Response
    {
        /// <summary>
        /// Format of the response
        /// </summary>
        [DataMember]
        public Signal Signal { get; set; }

        /// <summary>
        /// Probes of the response
        /// </summary>
        [DataMember]
        public Probe[] Probes { get; set; }
    }
}
