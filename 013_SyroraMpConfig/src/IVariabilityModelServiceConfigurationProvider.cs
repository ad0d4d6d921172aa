namespace Syrora.MpConfig
{
    /// <summary>
    /// Provides options for configuring the IQueryVariabilityModel implementation
    /// </summary>
    public interface IVariabilityModelServiceConfigurationProvider
    {
        /// <summary>
        /// The number of options that this cache model can cache at any time before starting to delete old entries. If null, disable this cache.
        /// </summary>
        int? NumberOfCachedModels { get; }
    }
}
