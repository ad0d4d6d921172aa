/*
 * Serializable CROS mode of a program, valued 0 to 3; the names after them are aliases sharing
 * those values, so NotAssociated equals None.
 */
using System.Runtime.Serialization;

namespace EVTENO.GENIE.DTO
{
    [DataContract]
    public enum CrosProgramSetting
    {
        [EnumMember]
        None = 0,

        [EnumMember]
        BiCros = 1,

        [EnumMember]
        Cros = 2,

        [EnumMember]
        CrosAndBiCrosDisabled = 3,
        // Names callers use
        NotAssociated = None,
        MicAndStream = BiCros,
        StreamOnly = Cros,
        MicOnly = CrosAndBiCrosDisabled,
    }
}
