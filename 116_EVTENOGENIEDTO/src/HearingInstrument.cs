/*
 * One fitted hearing instrument: a configuration and a translation view, each with an optional
 * extended companion from the Extended namespace, plus the side it is fitted on.
 */
using System.Runtime.Serialization;
using EVTENO.GENIE.DTO.Extended;

namespace EVTENO.GENIE.DTO
{
    [DataContract]
    public class HearingInstrument
    {
        [DataMember]
        public HearingInstrumentConfiguration Configuration { get; set; }

        [DataMember]
        public HearingInstrumentTranslation Translation { get; set; }

        [DataMember]
        public HearingInstrumentConfigurationExtended ConfigurationExtended { get; set; }

        [DataMember]
        public HearingInstrumentTranslationExtended TranslationExtended { get; set; }

        [DataMember]
        public Side FittedSide { get; set; }
    }
}
