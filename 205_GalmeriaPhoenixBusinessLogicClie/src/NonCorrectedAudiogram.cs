/*
 * Holds the AC, BC and UCL audiograms without correction, as a DataContract; unlike
 * CorrectedAudiogram, it carries no measurement setup.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.ClientManager
{
    [DataContract]
    public class NonCorrectedAudiogram
    {
        [DataMember]
        public Audiogram AC { get; set; }

        [DataMember]
        public Audiogram BC { get; set; }

        [DataMember]
        public Audiogram UCL { get; set; }
    }
}
