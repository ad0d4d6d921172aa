/*
 * Describes one selected hearing instrument as a data contract with no XML namespace, whose Order
 * values fix the element sequence from Port to RecoverableSettingsFound. It is the per-side entry
 * in both the pair message and the connection status message.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.SelectedInstrument
{
    [DataContract(Namespace = "")]
    public sealed class SelectedHearingInstrument
    {
        [DataMember(Order = 0)]
        public string Port { get; set; }
        [DataMember(Order = 1)]
        public string Name { get; set; }
        [DataMember(Order = 2)]
        public string SerialNumber { get; set; }
        [DataMember(Order = 3)]
        public HearingInstrumentSide Side { get; set; }
        [DataMember(Order = 4)]
        public FittingState Fitting { get; set; }
        [DataMember(Order = 5)]
        public string CompanionSerialNumber { get; set; }
        [DataMember(Order = 6)]
        public bool RecoverableSettingsFound { get; set; }


    }
}
