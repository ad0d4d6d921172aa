namespace Galmeria.Phoenix.CommonUI.Core
{
    /// <summary>
    /// Defines a data structure that creates an IView instances.
    /// </summary>
    public interface IViewFactory
    {
        /// <summary>
        /// Delegate the host invokes with a view name, state and locale to build the view.
        /// </summary>
        ViewFactoryConstructor Constructor { get; }
        /// <summary>
        /// Identifies the region where created views are placed.
        /// </summary>
        string RegionId { get; }
        string HostViewName { get; set; }
    }

    /// <summary>
    /// Function that is called to create a concrete view.
    /// </summary>
    /// <param name="viewName">The view name.</param>
    /// <param name="state">The state to be passed to the view.</param>
    /// <param name="locale">The user's locale string.</param>
    /// <returns>The new view</returns>
    public delegate IView ViewFactoryConstructor(string viewName, object state, string locale);
}
