/*
 * Application kinds, one of which selects a core dump memory map. EnumMember makes
 * DataContractSerializer write each member by name, so renaming a member changes the serialized
 * form.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes
{
    [DataContract]
    public enum ApplicationType
    {
        [EnumMember]
        Primary,
        [EnumMember]
        Maintenance,
        [EnumMember]
        Uninitialized,
        [EnumMember]
        Production,
        [EnumMember]
        Test,
        [EnumMember]
        Service,
    }
}
