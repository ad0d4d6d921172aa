/*
 * Keeps the XML names as compile-time string constants, one per element or attribute, in ordinal
 * order of the constant names. Each value is the constant's name without its XName suffix, except
 * the two dotted values noted below. Const values are copied into the calling code when it
 * compiles, so code in another assembly that uses them keeps the old value until it is rebuilt
 * too.
 */
namespace Syrora.MpConfig
{
    /// <summary>
    /// Element and attribute names of the HIPC portfolio, generic model and style relation documents.
    /// </summary>
    internal static class HipcXml
    {
        internal const string AttachmentMethodXName = "AttachmentMethod";
        internal const string AudiologicalStyleXName = "AudiologicalStyle";
        internal const string AudiologicalStyleIdXName = "AudiologicalStyleId";
        /// <summary>
        /// Unlike the plain names around it, this value carries the "HIPC." prefix that also starts
        /// the entity and property names HipcConfigurationManager formats. It therefore does not
        /// match the bare "AudiologicalStyle" of AudiologicalStyleXName.
        /// </summary>
        internal const string AudiologicalStyleVariationXName = "HIPC.AudiologicalStyle";
        internal const string ChecksumsXName = "Checksums";
        /// <summary>
        /// The value has a dot between its words although the constant's name has none, so an
        /// element named ConfigurationMetadata would not match it.
        /// </summary>
        internal const string ConfigurationMetadataXName = "Configuration.Metadata";
        internal const string ConfigurationPackageChecksumXName = "ConfigurationPackageChecksum";
        internal const string DependencyXName = "Dependency";
        internal const string ESPlatformChecksumXName = "ESPlatformChecksum";
        internal const string EarpieceXName = "Earpiece";
        internal const string FittingLevelIdXName = "FittingLevelId";
        internal const string GenerationXName = "Generation";
        internal const string GenericModelXName = "GenericModel";
        internal const string HardwarePlatformXName = "HardwarePlatform";
        internal const string HardwarePlatformsXName = "HardwarePlatforms";
        internal const string HearingDeviceTypeXName = "HearingDeviceType";
        internal const string HookXName = "Hook";
        internal const string HookRelationXName = "HookRelation";
        internal const string HookRelationsXName = "HookRelations";
        internal const string IdXName = "Id";
        internal const string InternalInstrumentBrandXName = "InternalInstrumentBrand";
        internal const string InternalInstrumentFamilyXName = "InternalInstrumentFamily";
        /// <summary>
        /// This value has no prefix, unlike
        /// HipcConfigurationManager.InternalInstrumentModelProperty, whose value is this name after
        /// "HIPC.". The two strings differ, so one cannot stand in for the other as a lookup key.
        /// </summary>
        internal const string InternalInstrumentModelXName = "InternalInstrumentModel";
        internal const string ReleasePackageXName = "ReleasePackage";
        internal const string ReleasePackageVersionXName = "ReleasePackageVersion";
        internal const string RestrictionXName = "Restriction";
        internal const string StyleXName = "Style";
        internal const string StyleAttachmentMethodRelationsXName = "StyleAttachmentMethodRelations";
        internal const string StyleCategoryXName = "StyleCategory";
        internal const string StyleRelationsXName = "StyleRelations";
        internal const string TubingXName = "Tubing";
        internal const string TubingRelationsXName = "TubingRelations";
        internal const string UidXName = "Uid";
        internal const string VariantXName = "Variant";
        internal const string VariantsXName = "Variants";
        internal const string VariationXName = "Variation";
        internal const string VentXName = "Vent";
        internal const string VentRelationsXName = "VentRelations";
        internal const string VersionXName = "Version";
    }
}
