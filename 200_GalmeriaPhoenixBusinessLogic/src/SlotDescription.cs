/*
 * Data contract describing one program slot by id, with a comment, an extra explanation for the
 * client, a label and a flag marking the label as default.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic
{
    [DataContract]
    public class SlotDescription
    {
        [DataMember]
        public ProgramSlot SlotId { get; set; }
        [DataMember]
        public string Comment { get; set; }
        [DataMember]
        public string AdditionalExplanationForClient { get; set; }
        [DataMember]
        public string Label { get; set; }
        [DataMember]
        public bool IsLabelDefault { get; set; }
    }
}
