// Stand-in for Prism (Prism.Regions, in Prism.Wpf): only the members the project calls.
using Prism.Ioc;

namespace Prism.Regions
{
    /// <summary>Adapts a host control to a region.</summary>
    public interface IRegionAdapter
    {
    }

    /// <summary>Creates the behaviours attached to a region.</summary>
    public interface IRegionBehaviorFactory
    {
        /// <summary>
        /// These region services only hold the arguments they are given. No behaviour is created,
        /// no adapter adapts a control and no view is created through the stored container, whereas
        /// Prism's classes do this work.
        /// </summary>
        void AddIfMissing<TBehavior>(string behaviorKey);
    }

    public class RegionBehaviorFactory : IRegionBehaviorFactory
    {
        private readonly IContainerExtension container;
        private readonly Dictionary<string, Type> registeredBehaviors = new Dictionary<string, Type>();

        public RegionBehaviorFactory(IContainerExtension container)
        {
            this.container = container;
        }

        public void AddIfMissing<TBehavior>(string behaviorKey)
        {
            if (!registeredBehaviors.ContainsKey(behaviorKey))
            {
                registeredBehaviors.Add(behaviorKey, typeof(TBehavior));
            }
        }
    }

    /// <summary>Which adapter serves which kind of host control.</summary>
    public class RegionAdapterMappings
    {
        private readonly Dictionary<Type, IRegionAdapter> mappings = new Dictionary<Type, IRegionAdapter>();

        public void RegisterMapping(Type controlType, IRegionAdapter adapter)
        {
            // A second mapping for the same control type silently replaces the first here, whereas
            // Prism's RegisterMapping throws when that type is already mapped.
            mappings[controlType] = adapter;
        }
    }

    public abstract class RegionAdapterBase : IRegionAdapter
    {
        protected RegionAdapterBase(IRegionBehaviorFactory regionBehaviorFactory)
        {
            RegionBehaviorFactory = regionBehaviorFactory;
        }

        public IRegionBehaviorFactory RegionBehaviorFactory { get; }
    }

    public class SelectorRegionAdapter : RegionAdapterBase
    {
        public SelectorRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory)
        {
        }
    }

    public class ItemsControlRegionAdapter : RegionAdapterBase
    {
        public ItemsControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory)
        {
        }
    }

    public class ContentControlRegionAdapter : RegionAdapterBase
    {
        public ContentControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory)
        {
        }
    }

    /// <summary>The regions of the shell by name.</summary>
    public interface IRegionManager
    {
        /// <summary>The regions this manager holds.</summary>
        IRegionCollection Regions { get; }
    }

    public partial class RegionManager : IRegionManager
    {
        public RegionManager()
        {
            Regions = new RegionCollection(this);
        }

        public IRegionCollection Regions { get; }
    }

    /// <summary>Regions by name.</summary>
    public interface IRegionCollection : IEnumerable<IRegion>
    {
        /// <summary>The region of that name; <see cref="KeyNotFoundException"/> when there is none.</summary>
        IRegion this[string regionName] { get; }

        void Add(IRegion region);

        bool Remove(string regionName);

        bool ContainsRegionWithName(string regionName);
    }

    /// <summary>The views registered for a region by name, created through the container when the region is shown.</summary>
    public interface IRegionViewRegistry
    {
    }

    public class RegionViewRegistry : IRegionViewRegistry
    {
        private readonly IContainerExtension container;

        public RegionViewRegistry(IContainerExtension container)
        {
            this.container = container;
        }
    }

    public interface IRegionNavigationJournalEntry
    {
    }

    public class RegionNavigationJournalEntry : IRegionNavigationJournalEntry
    {
    }

    public interface IRegionNavigationJournal
    {
    }

    public class RegionNavigationJournal : IRegionNavigationJournal
    {
    }

    /// <summary>Creates the view a region navigates to.</summary>
    public interface IRegionNavigationContentLoader
    {
    }

    public class RegionNavigationContentLoader : IRegionNavigationContentLoader
    {
        private readonly IContainerExtension container;

        public RegionNavigationContentLoader(IContainerExtension container)
        {
            this.container = container;
        }
    }
}

namespace Prism.Regions.Behaviors
{
    public class AutoPopulateRegionBehavior
    {
        public AutoPopulateRegionBehavior(IRegionViewRegistry regionViewRegistry)
        {
            RegionViewRegistry = regionViewRegistry;
        }

        public IRegionViewRegistry RegionViewRegistry { get; }
    }

    public class BindRegionContextToDependencyObjectBehavior
    {
    }

    public class ClearChildViewsRegionBehavior
    {
    }

    public class RegionActiveAwareBehavior
    {
    }

    public class RegionManagerRegistrationBehavior
    {
        public const string BehaviorKey = "RegionManagerRegistration";
    }

    public class RegionMemberLifetimeBehavior
    {
    }

    public class SelectorItemsSourceSyncBehavior
    {
    }

    public class SyncRegionContextWithHostBehavior
    {
        public const string BehaviorKey = "SyncRegionContextWithHost";
    }

    public class DelayedRegionCreationBehavior
    {
        public DelayedRegionCreationBehavior(RegionAdapterMappings regionAdapterMappings)
        {
            RegionAdapterMappings = regionAdapterMappings;
        }

        public RegionAdapterMappings RegionAdapterMappings { get; }
    }
}
