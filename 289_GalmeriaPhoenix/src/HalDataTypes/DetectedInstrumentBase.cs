using System.Runtime.Serialization;

using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.HalDataTypes
{
    /// <summary>
    /// Base class for instrument representations
    /// </summary>
    [DataContract]
    public class DetectedInstrumentBase
    {
        /// <summary>
        /// Gets the port where the device is detected.
        /// </summary>
        [DataMember]
        public string Port { get; set; }
    }
}
