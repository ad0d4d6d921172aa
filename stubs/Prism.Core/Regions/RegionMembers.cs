// Stand-in for Prism (Prism.Regions, in Prism.Wpf): only the members the project calls.
namespace Prism.Regions
{
    /// <summary>A region of the shell (the views shown in one place).</summary>
    public interface IRegion
    {
        /// <summary>The region's name, under which the region manager holds it.</summary>
        string Name { get; set; }

        /// <summary>The views the region holds, in the order they were added.</summary>
        IViewsCollection Views { get; }

        /// <summary>The views shown now, in the order they were activated.</summary>
        IViewsCollection ActiveViews { get; }

        IRegionManager RegionManager { get; set; }

        /// <summary>Adds a view under a name (unique in the region).</summary>
        IRegionManager Add(object view, string viewName);

        /// <summary>Removes a view (it is deactivated first).</summary>
        void Remove(object view);

        /// <summary>Marks a view the region holds as active.</summary>
        void Activate(object view);

        /// <summary>Marks a view as not active; the region keeps it.</summary>
        void Deactivate(object view);

        /// <summary>The view added under the name; null when there is none.</summary>
        object GetView(string viewName);

        /// <summary>The order of <see cref="Views"/>; null for the order they were added.</summary>
        Comparison<object> SortComparison { get; set; }
    }

    /// <summary>A read-only sequence of views.</summary>
    public interface IViewsCollection : IEnumerable<object>
    {
        bool Contains(object value);
    }

    /// <summary>A view or view model that says whether the region keeps it after it is deactivated.</summary>
    public interface IRegionMemberLifetime
    {
        bool KeepAlive { get; }
    }
}
