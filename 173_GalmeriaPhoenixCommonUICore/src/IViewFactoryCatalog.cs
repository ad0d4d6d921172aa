namespace Galmeria.Phoenix.CommonUI.Core
{
    using System.Collections.Generic;

    /// <summary>
    /// The view factory is used as a central repository of named views, defines a view with a logical "name" and
    /// allows it to be added to a dictionary of views.
    /// </summary>
    public interface IViewFactoryCatalog
    {
        /// <summary>
        /// Returns null instead of throwing when no factory is registered under viewName, unlike
        /// the indexer.
        /// </summary>
        IViewFactory GetOrNull(string viewName);

        /// <summary>
        /// Returns true if [viewName] exists and the matching value if it does. If it does not exist, null is returned.
        /// </summary>
        /// <param name="viewName"></param>
        /// <param name="value"></param>
        bool TryGetValue(string viewName, out IViewFactory value);

        /// <summary>
        /// Find the specified viewName and return the destination view.
        /// </summary>
        /// <param name="viewName">The viewName to look up in the catalog.</param>
        /// <returns>The destinationview found in the catalog.</returns>
        IViewFactory this[string viewName] { get; }

        /// <summary>
        /// Adds a Viewfactory onto an existing catalog.
        /// </summary>
        /// <param name="viewName">the viewname this factory is for</param>
        /// <param name="factory">the factory for creating the concreted view</param>
        void Add(string viewName, IViewFactory factory);

        /// <summary>
        /// Gets the registered view names that are currently added to this dictionary.
        /// </summary>
        /// <value>
        /// The registered view names.
        /// </value>
        IEnumerable<KeyValuePair<string, IViewFactory>> RegisteredFactories { get; }
    }
}
