namespace Syrora.MpConfig.Core;

/// <summary>
/// The interface that provides input for the connection cache (i.e. settings for the connection cache.)
/// These input methods should be done with configuration.
/// </summary>
public interface IConnectionCacheInputProvider
{
    /// <summary>
    /// To avoid limiting the FAO connection we do not preset this value, but if it has a value we will limit
    /// connection cache to the number.
    /// </summary>
    int? CacheSize { get; }
}
