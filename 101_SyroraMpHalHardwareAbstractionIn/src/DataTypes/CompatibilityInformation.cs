/*
 * Holds the version numbers that IRuntimeModelProvider.GetCompatibilityInformation returns for a
 * hiidProperties dictionary. All thirteen properties are DataMembers, so every one of them is
 * serialized. The Version properties stay null until they are set.
 */
using System;
using System.Runtime.Serialization;

namespace Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes
{
    [DataContract]
    public class CompatibilityInformation
    {
        [DataMember]
        public Version Generation { get; set; }
        [DataMember]
        public Version ProdRegsMapVersion { get; set; }
        [DataMember]
        public Version FinalImageVersion { get; set; }
        [DataMember]
        public Version ReleasePackageVersion { get; set; }
        [DataMember]
        public Version RuntimeMemoryMapVersion { get; set; }
        [DataMember]
        public Version RuntimeCommandMapVersion { get; set; }
        /// <summary>
        /// This and GenericModel are plain uint values, each beside a matching Version property.
        /// Unlike the Version properties, they default to zero rather than null.
        /// </summary>
        [DataMember]
        public uint HardwarePlatformConfiguration { get; set; }
        [DataMember]
        public Version HardwarePlatformConfigurationVersion { get; set; }
        [DataMember]
        public Version PrimaryAppVersion { get; set; }
        [DataMember]
        public Version MaintenanceAppVersion { get; set; }
        [DataMember]
        public uint GenericModel { get; set; }
        [DataMember]
        public Version GenericModelVersion { get; set; }
        [DataMember]
        public Version HiidInterfaceVersion { get; set; }
    }
}
