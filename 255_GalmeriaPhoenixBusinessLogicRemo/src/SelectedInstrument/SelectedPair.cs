/*
 * Carries the left and right selected instruments as one message body; a side left null is omitted
 * by the sender.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.SelectedInstrument
{
    [DataContract(Namespace  = "")]
    public class SelectedPair
    {
        [DataMember(Order = 0)]
        public SelectedHearingInstrument LeftInstrument { get; set; }
        [DataMember(Order = 1)]
        public SelectedHearingInstrument RightInstrument { get; set; }

    }
}
