namespace Syrora.MpConfig
{
    /// <summary>
    /// Provides settings on how to handle caching of DeviceDataUpdate (ddu) packages
    /// </summary>
    public interface IDduPackageCacheConfiguration
    {
        /// <summary>
        /// Gets a <see cref="bool"/> indicating if downloaded DeviceDataUpdate (ddu) Packages are being cached or not
        /// </summary>
        bool IsCachingEnabled { get; }

        /// <summary>
        /// Gets the path to the location of the local storage of the DeviceDataUpdate (ddu) Package cache
        /// </summary>
        string CacheFolderPath { get; }
    }
}
