/*
 * Adds GATT service UIDs to MediumResponse; instances created with new start with an empty array
 * rather than null.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.MediumService
{
    [DataContract]
    public class GattServicesMediumResponse : MediumResponse
    {
        [DataMember]
        public string[] GattServicesUids { get; set; } = new string[] { };
    }
}
