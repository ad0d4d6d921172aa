/*
 * Data-contract response carrying a status, its description and a string-to-string map of GATT
 * characteristics, all assigned by the constructor.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Syrora.MpHal.MediumService
{
    [DataContract]
    public class GattMediumResponse
    {
        public GattMediumResponse(MediumResponseStatus status, string statusDescription, IReadOnlyDictionary<string, string> gattCharacteristics)
        {
            this.Status = status;
            this.StatusDescription = statusDescription;
            this.GattCharacteristics = gattCharacteristics;
        }

        /// <summary>
        /// Setters are private, so only the constructor and a data-contract serializer, which can
        /// write non-public setters of DataMember properties, assign these values.
        /// </summary>
        [DataMember]
        public MediumResponseStatus Status { get; private set; }

        [DataMember]
        public string StatusDescription { get; private set; }

        [DataMember]
        public IReadOnlyDictionary<string, string> GattCharacteristics { get; private set; }
    }
}
