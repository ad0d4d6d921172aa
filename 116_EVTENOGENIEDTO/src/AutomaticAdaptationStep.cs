/*
 * Three adaptation steps valued 1 to 3; Initial, Refining and Ready are aliases holding the same
 * values, so Initial equals One.
 */
using System.Runtime.Serialization;

namespace EVTENO.GENIE.DTO
{
    [DataContract]
    public enum AutomaticAdaptationStep
    {
        [EnumMember]
        One = 1,
        [EnumMember]
        Two,
        [EnumMember]
        Three,
        // Names callers use
        Initial = One,
        Refining = Two,
        Ready = Three,
    }
}
