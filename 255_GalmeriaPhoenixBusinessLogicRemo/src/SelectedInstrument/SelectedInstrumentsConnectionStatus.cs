/*
 * Holds the per-side programming states plus optional per-side instrument data, sent as the
 * selected instruments connection status. The class is internal and is serialized with no XML
 * namespace, in the Order given.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.SelectedInstrument
{
    [DataContract(Namespace = "")]
    class SelectedInstrumentsConnectionStatus
    {
        [DataMember(Order = 0)]
        public HearingInstrumentProgrammingState LeftConnectionStatus { get; set; }
        [DataMember(Order = 1)]
        public HearingInstrumentProgrammingState RightConnectionStatus { get; set; }
        [DataMember(Order = 2)]
        public SelectedHearingInstrument LeftInstrument { get; set; }
        [DataMember(Order = 3)]
        public SelectedHearingInstrument RightInstrument { get; set; }

    }
}
