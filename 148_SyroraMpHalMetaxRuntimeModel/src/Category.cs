/*
 * Gives each memory segment category a fixed numeric value and, through XmlEnum attributes, the
 * snake_case text that XmlSerializer reads and writes for it. Members 29 to 32 carry no such text.
 */
namespace Syrora.MpHal.MetaxRuntimeModel
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Enumeration of all known Memory Segment Categories.
    /// Please note names and values should match <see cref="Name">Names</see>.
    /// </summary>
    /// <remarks>
    /// Derived from MP-SW-META.5.0.0, .\Documentation\MetaXmlSchema.html.
    /// </remarks>
    [Serializable]
    internal enum Category
    {
        /// <summary>
        /// Zero is default(Category), so a field that is never assigned reads as Undefined. With no
        /// XmlEnum name, XmlSerializer uses the member name itself.
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// The Name string, not the member name, is what XmlSerializer reads and writes: element
        /// text scope_vector_instance_pack parses to 1.
        /// </summary>
        [XmlEnum(Name = @"scope_vector_instance_pack")]
        ScopeVectorInstancePack = 1,

        [XmlEnum(Name = @"scope_vector_view")]
        ScopeVectorView = 2,

        [XmlEnum(Name = @"buildtime_region_instance_pack")]
        BuildtimeRegionInstancePack = 3,

        [XmlEnum(Name = @"runtime_region_instance_pack")]
        RuntimeRegionInstancePack = 4,

        [XmlEnum(Name = @"buildtime_region_view")]
        BuildtimeRegionView = 5,

        [XmlEnum(Name = @"runtime_region_view")]
        RuntimeRegionView = 6,

        [XmlEnum(Name = @"buildtime_vector_instance_pack")]
        BuildtimeVectorInstancePack = 7,

        [XmlEnum(Name = @"runtime_vector_instance_pack")]
        RuntimeVectorInstancePack = 8,

        [XmlEnum(Name = @"buildtime_vector_view")]
        BuildtimeVectorView = 9,

        [XmlEnum(Name = @"runtime_vector_view")]
        RuntimeVectorView = 10,

        [XmlEnum(Name = @"runtime_control_view")]
        RuntimeControlView = 11,

        [XmlEnum(Name = @"runtime_config_view")]
        RuntimeConfigView = 12,

        [XmlEnum(Name = @"buildtime_pointer_view")]
        BuildtimePointerView = 13,

        [XmlEnum(Name = @"runtime_pointer_view")]
        RuntimePointerView = 14,

        [XmlEnum(Name = @"buildtime_auxiliary_view")]
        BuildtimeAuxiliaryView = 15,

        [XmlEnum(Name = @"buildtime_filler_view")]
        BuildtimeFillerView = 16,

        [XmlEnum(Name = @"program_cycle_config")]
        ProgramCycleConfig = 17,

        [XmlEnum(Name = @"program_cycle_control")]
        ProgramCycleControl = 18,

        [XmlEnum(Name = @"runtime_memory_instance_pack")]
        RuntimeMemoryInstancePack = 19,

        [XmlEnum(Name = @"runtime_action_instance_pack")]
        RuntimeActionInstancePack = 20,

        [XmlEnum(Name = @"runtime_memory_view")]
        RuntimeMemoryView = 21,

        [XmlEnum(Name = @"runtime_action_view")]
        RuntimeActionView = 22,

        [XmlEnum(Name = @"device_id_table_pack")]
        DeviceIdTablePack = 23,

        [XmlEnum(Name = @"device_info_entry_pack")]
        DeviceInfoEntryPack = 24,

        [XmlEnum(Name = @"coredump_meta_instance_pack")]
        CoreDumpMetaInstancePack = 25,

        [XmlEnum(Name = @"coredump_data_instance_pack")]
        CoreDumpDataInstancePack = 26,

        /// <summary>
        /// The XML name says application meta, while the member name says MetaData. Parsing goes by
        /// the Name string, so match on that string.
        /// </summary>
        [XmlEnum(Name = @"coredump_application_meta_instance_pack")]
        CoreDumpMetaDataInstancePack = 27,

        /// <summary>
        /// Numbered 28 although the other buildtime members sit lower. Each value is explicit, so
        /// moving lines changes nothing, but renumbering changes what a cast integer means.
        /// </summary>
        [XmlEnum(Name = @"buildtime_config_view")]
        BuildtimeConfigView = 28,

        /// <summary>
        /// Categories the region locators ask for (effect and system-effect regions, program cycle
        /// definitions). They have no XML name in this schema, so the parsers never set them.
        /// </summary>
        Effect = 29,

        SystemEffect = 30,

        ProgramCycleConfigurationDefinition = 31,

        /// <summary>
        /// Highest value, so a new member needs 33 or another unused number.
        /// </summary>
        ProgramCycleControlDefinition = 32,
    }
}
