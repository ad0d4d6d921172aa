using System.Runtime.Serialization;

namespace Syrora.MpHal.WorkflowProcessor
{
    [DataContract]
    public enum ProgramSlot
    {
        [EnumMember]
        ActualSlot = 0,
        [EnumMember]
        P1,
        [EnumMember]
        P2,
        [EnumMember]
        P3,
        [EnumMember]
        P4,
        [EnumMember]
        P5,
        [EnumMember]
        P6,
        [EnumMember]
        P7,
        [EnumMember]
        P8
    }
}
