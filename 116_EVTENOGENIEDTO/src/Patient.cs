/*
 * Patient identity: only PatientNo is required, so the names may be absent but the number must
 * appear.
 */
using System.Runtime.Serialization;

namespace EVTENO.GENIE.DTO
{
    [DataContract]
    public class Patient
    {
        [DataMember(IsRequired = true)]
        public string PatientNo { get; set; }

        [DataMember]
        public string FirstName { get; set; }

        [DataMember]
        public string LastName { get; set; }
    }
}
