/*
 * A serializable set of three boolean options, named for tinnitus, frequency lowering and BC
 * represcription.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic
{
    [DataContract]
    public class ReprescriptionOptions
    {
        [DataMember]
        public bool ReprescribeTinnitus { get; set; }

        [DataMember]
        public bool ReprescribeFrequencyLowering { get; set; }

        [DataMember]
        public bool IncludeBC { get; set; }
    }
}
