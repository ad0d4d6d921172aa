namespace Syrora.MpConfig
{
    /// <summary>
    /// Provides options for configuring the IQueryConstantsModel implementation
    /// </summary>
    public interface IConstantsModelServiceConfigurationProvider
    {
        /// <summary>
        /// The number of options that this cache model can cache at any time before starting to delete old entries. If null, disable this cache.
        /// </summary>
        int? NumberOfCachedModels { get; }

        /// <summary>
        /// The number of hardware platforms that this cache model can cache at any time before starting to delete old entries. If null, disable this cache.
        /// </summary>
        int? NumberOfCachedHardwarePlatforms { get; }
    }
}
