/*
 * Data contract comparing an instrument's release package version and its configuration and
 * platform checksums against those of the available package. It also carries the internal model
 * name, a development-model flag and the conflict type. The checksums are nullable uint values.
 * Explicit Order values fix the sequence of members in the serialized form.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic
{
    [DataContract]
    public class DevelopmentModelConflictDetails
    {
        [DataMember(Order = 10)]
        public System.Version InstrumentReleasePackageVersion { get; set; }

        [DataMember(Order = 20)]
        public System.Version AvailableReleasePackageVersion { get; set; }

        [DataMember(Order = 30)]
        public string InternalInstrumentModel { get; set; }

        [DataMember(Order = 40)]
        public bool IsDevelopmentModel { get; set; }

        [DataMember(Order = 50)]
        public uint? InstrumentConfigurationPackageChecksum { get; set; }

        [DataMember(Order = 60)]
        public uint? InstrumentESPlatformChecksum { get; set; }

        [DataMember(Order = 70)]
        public uint? AvailableConfigurationPackageChecksum { get; set; }

        [DataMember(Order = 80)]
        public uint? AvailableESPlatformChecksum { get; set; }

        [DataMember(Order = 90)]
        public DevelopmentModelConflictType ConflictType { get; set; }
    }
}
