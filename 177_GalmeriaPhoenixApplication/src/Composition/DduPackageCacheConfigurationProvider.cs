using System.IO;
using Galmeria.Phoenix.Composition;
using Syrora.MpConfig;
using Syrora.MpConfig.Core;


namespace Galmeria.Phoenix.Application.Composition
{
    /// <summary>
    /// Compositions to provider of DDU package cache configuration.
    /// Caching is always enabled.
    /// </summary>
    [Export(typeof( IDduPackageCacheConfiguration), IsSingleton = true)]
    public class DduPackageCacheConfigurationProvider : IDduPackageCacheConfiguration
    {
        #region private static

        /// <summary>
        /// Relative folder name, appended to the configuration data address.
        /// </summary>
        private const string DduCacheFolderPath = "ddu";

        #endregion

        #region Constructors

        /// <summary>
        /// The path is computed once here; a null address makes Path.Combine throw.
        /// </summary>
        [ImportingConstructor]
        public DduPackageCacheConfigurationProvider(IConfigurationDataAddressProvider configurationDataAddressProvider)
        {
            CacheFolderPath = Path.Combine(
                configurationDataAddressProvider.ConfigurationDataAddress, DduCacheFolderPath);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether the DDU file cache is turned on or off.
        /// </summary>
        public bool IsCachingEnabled => true;

        /// <summary>
        /// Gets the folder path for the DDU file cache.
        /// </summary>
        public string CacheFolderPath { get; }

        #endregion
    }
}
