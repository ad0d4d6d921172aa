using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// Names one GATT characteristic by service and characteristic uid and carries its raw bytes,
    /// with no conversion.
    /// </summary>
    [DataContract]
    public class CharacteristicValue
    {
        /// <summary>
        /// The Stack Uid of the GATT Service
        /// </summary>
        [DataMember]
        public string ServiceUid { get; set; }

        /// <summary>
        /// The Stack UID of the GATT characteristic within the service.
        /// </summary>
        [DataMember]
        public string CharacteristicUid { get; set; }

        /// <summary>
        /// The value of the characteristic. 
        /// </summary>
        [DataMember]
        public byte[] Value { get; set; }
    }
}
