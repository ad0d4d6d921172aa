/*
 * Holds the AC, BC and UCL audiograms after correction, together with the Audiometry setup used,
 * as a DataContract so WCF can serialize it.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.ClientManager
{
    [DataContract]
    public class CorrectedAudiogram
    {
        [DataMember]
        public Audiogram ACCorrected { get; set; }

        [DataMember]
        public Audiogram BCCorrected { get; set; }

        [DataMember]
        public Audiogram UCLCorrected { get; set; }

        [DataMember]
        public Audiometry MeasurementSetup { get; set; }
    }
}
