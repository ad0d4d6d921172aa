/*
 * Builds and caches definition collections for an interface version, either loaded with mappings
 * for a platform target or loaded from the interface alone. Each method checks its own cache. For
 * a key the cache lacks, it asks the model provider for the compatible interface and loads a new
 * collection from it.
 */
using System;
using System.Xml.Linq;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using Syrora.MpHal.HiidTransformationEngine.HiidInterfaceDefinitions;
using Syrora.MpHal.HearingInstrumentCore.Caching;

namespace Syrora.MpHal.HiidTransformationEngine
{
    internal class HiidCollectionFactory : IHiidCollectionFactory
    {
        private readonly IHiidModelProvider configuration;
        /// <summary>
        /// The key holds the requested version, not the compatible interface version the provider
        /// returns, so requested versions that resolve to the same interface each get their own
        /// collection.
        /// </summary>
        private readonly ConcurrentCache<HiidMapKey, IHiidDefinitionCollection> hiidCollectionsCache = new (5);

        private readonly ConcurrentCache<Version, IHiidDefinitionCollection> hiidInterfaceCollectionsCache = new (5);

        public HiidCollectionFactory(IHiidModelProvider configuration)
        {
            this.configuration = configuration;
        }

        public IHiidDefinitionCollection Create(Version version, int platformTargetUid)
            {
                return this.hiidCollectionsCache.GetValue((new HiidMapKey(version, platformTargetUid)), _ =>
                {
                    IHiidDefinitionCollection collection = new HiidDefinitionDefinitionCollection();
                    HiidInterfaceInfo hiidInterfaceInfo = this.configuration.GetCompatibleHiidInterface(version);
                    // A positive UID selects platform-specific mappings, while zero or a negative
                    // UID uses the interface-wide mappings. Both calls pass the compatible
                    // interface's version, not the requested one.
                    XElement mappings = platformTargetUid > 0 ? this.configuration.GetHiidMappings(hiidInterfaceInfo.Version, platformTargetUid) : this.configuration.GetHiidMappings(hiidInterfaceInfo.Version);
                    collection.Load(hiidInterfaceInfo, mappings, platformTargetUid);
                    return collection;
                });
            }

        public IHiidDefinitionCollection CreateWithoutMappings(Version version)
        {
            // This cache is keyed by version only and is kept apart from Create's cache, so a
            // collection loaded with mappings is never returned here.
            return this.hiidInterfaceCollectionsCache.GetValue(version, _ =>
            {
                IHiidDefinitionCollection collection = new HiidDefinitionDefinitionCollection();
                HiidInterfaceInfo hiidInterfaceInfo = this.configuration.GetCompatibleHiidInterface(version);
                collection.Load(hiidInterfaceInfo);
                return collection;
            });
        }
    }
}
