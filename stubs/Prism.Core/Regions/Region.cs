// Stand-in for Prism (Prism.Regions.Region and RegionCollection, in Prism.Wpf): a region keeps its views and which of them are active.
using System.Collections;

namespace Prism.Regions
{
    /// <summary>
    /// A region: the views added to it by name and, among them, the active ones in the order they were activated.
    /// </summary>
    public class Region : IRegion
    {
        private readonly object sync = new object();
        private readonly List<KeyValuePair<string, object>> views = new List<KeyValuePair<string, object>>();
        private readonly List<object> activeViews = new List<object>();

        public string Name { get; set; }

        public IRegionManager RegionManager { get; set; }

        /// <summary>
        /// This is null by default, so views are listed in the order they were added; Prism's
        /// region instead sorts by view sort hint by default.
        /// </summary>
        public Comparison<object> SortComparison { get; set; }

        public IViewsCollection Views
        {
            get
            {
                lock (sync)
                {
                    var ordered = views.Select(v => v.Value).ToList();
                    if (SortComparison != null)
                    {
                        // A stable sort: views the comparison holds equal keep the order they were added in.
                        ordered = ordered.OrderBy(view => view, Comparer<object>.Create(SortComparison)).ToList();
                    }

                    // This is a snapshot, so views added or removed later don't appear in it,
                    // unlike Prism's views collection, which stays live.
                    return new ViewsCollection(ordered);
                }
            }
        }

        public IViewsCollection ActiveViews
        {
            get
            {
                lock (sync)
                {
                    return new ViewsCollection(activeViews.ToList());
                }
            }
        }

        public IRegionManager Add(object view, string viewName)
        {
            if (view == null)
            {
                throw new ArgumentNullException(nameof(view));
            }

            lock (sync)
            {
                if (views.Any(v => ReferenceEquals(v.Value, view)))
                {
                    throw new InvalidOperationException("The view is already in the region '" + Name + "'.");
                }

                if (viewName != null && views.Any(v => v.Key == viewName))
                {
                    throw new InvalidOperationException("A view named '" + viewName + "' is already in the region '" + Name + "'.");
                }

                views.Add(new KeyValuePair<string, object>(viewName, view));
            }

            return RegionManager;
        }

        public void Remove(object view)
        {
            lock (sync)
            {
                var index = views.FindIndex(v => ReferenceEquals(v.Value, view));
                if (index < 0)
                {
                    throw new ArgumentException("The view is not in the region '" + Name + "'.", nameof(view));
                }

                activeViews.Remove(view);
                views.RemoveAt(index);
            }
        }

        public void Activate(object view)
        {
            lock (sync)
            {
                if (!views.Any(v => ReferenceEquals(v.Value, view)))
                {
                    throw new ArgumentException("The view is not in the region '" + Name + "'.", nameof(view));
                }

                if (!activeViews.Contains(view))
                {
                    activeViews.Add(view);
                }
            }
        }

        public void Deactivate(object view)
        {
            lock (sync)
            {
                // A view that is not in the region is ignored here, while Prism's region throws
                // for it.
                activeViews.Remove(view);
            }
        }

        /// <summary>
        /// A null name here returns the first view that was added without a name; Prism throws an
        /// ArgumentException for a null or empty name.
        /// </summary>
        public object GetView(string viewName)
        {
            lock (sync)
            {
                return views.FirstOrDefault(v => v.Key == viewName).Value;
            }
        }

        private sealed class ViewsCollection : IViewsCollection
        {
            private readonly List<object> items;

            public ViewsCollection(List<object> items)
            {
                this.items = items;
            }

            public bool Contains(object value) => items.Contains(value);

            public IEnumerator<object> GetEnumerator() => items.GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }

    /// <summary>The regions of one region manager by name; an added region belongs to that manager.</summary>
    public class RegionCollection : IRegionCollection
    {
        private readonly IRegionManager regionManager;
        private readonly Dictionary<string, IRegion> regions = new Dictionary<string, IRegion>();

        public RegionCollection(IRegionManager regionManager)
        {
            this.regionManager = regionManager;
        }

        public IRegion this[string regionName]
        {
            get
            {
                lock (regions)
                {
                    if (!regions.TryGetValue(regionName, out var region))
                    {
                        throw new KeyNotFoundException("The region manager does not contain the region '" + regionName + "'.");
                    }

                    return region;
                }
            }
        }

        /// <summary>
        /// This collection raises no CollectionChanged on add or remove, unlike Prism's region
        /// collection.
        /// </summary>
        public void Add(IRegion region)
        {
            if (region?.Name == null)
            {
                throw new InvalidOperationException("A region needs a name to be added to the region manager.");
            }

            lock (regions)
            {
                if (regions.ContainsKey(region.Name))
                {
                    throw new ArgumentException("A region named '" + region.Name + "' is already registered.");
                }

                regions.Add(region.Name, region);
            }

            region.RegionManager = regionManager;
        }

        public bool Remove(string regionName)
        {
            IRegion region;
            lock (regions)
            {
                if (!regions.TryGetValue(regionName, out region))
                {
                    return false;
                }

                regions.Remove(regionName);
            }

            region.RegionManager = null;
            return true;
        }

        public bool ContainsRegionWithName(string regionName)
        {
            lock (regions)
            {
                return regions.ContainsKey(regionName);
            }
        }

        public IEnumerator<IRegion> GetEnumerator()
        {
            lock (regions)
            {
                return regions.Values.ToList().GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
