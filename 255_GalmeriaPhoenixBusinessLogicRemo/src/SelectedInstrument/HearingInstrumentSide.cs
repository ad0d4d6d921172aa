/*
 * Hearing instrument side for data contract serialization: Left, Right or Unknown.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.SelectedInstrument
{
    [DataContract(Namespace = "")]
    public enum HearingInstrumentSide
    {
        [EnumMember]
        Left,
        [EnumMember]
        Right,
        [EnumMember]
        Unknown
    }
}
