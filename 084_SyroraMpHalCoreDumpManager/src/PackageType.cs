namespace Syrora.MpHal.CoreDumpManager
{
    /// <summary>
    /// Enumeration of package metax packages types
    /// </summary>
    public enum PackageType
    {
        Uninitialized = 0,
        GenericPackage,
        ProductionTestPackage,
        ProductSoftwarePackage,
        ESPlatformPackage,
        CSVerificationPackage,
        /// <summary>
        /// The values are set explicitly because HWRDPackage is 7 and CSSampleAppPackage is 6, in
        /// the opposite order to how they are listed.
        /// </summary>
        HWRDPackage = 7,
        CSSampleAppPackage = 6
    }
}
