/*
 * Fitting state values, each marked EnumMember so data contract serialization writes the member
 * name.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.SelectedInstrument
{
    [DataContract(Namespace = "")]
    public enum FittingState
    {
        [EnumMember]
        New,
        [EnumMember]
        Incomplete,
        [EnumMember]
        Completed,
        [EnumMember]
        Unknown
    }
}
