using System.Threading.Tasks;

namespace Galmeria.Phoenix.Application.ApplicationCore
{
    public interface IViewController: IUserInteractionController
    {
        /// <summary>
        /// Gets or sets the region resolver.
        /// </summary>
        /// <value>
        /// The region resolver.
        /// </value>
        IRegionResolver RegionResolver { get; set; }

        /// <summary>
        /// Returns whether and active view can be deactivated based on the applications active state.
        /// </summary>
        /// <param name="statesToEnter">The final states of the application action flow.</param>
        /// <returns>True if the active view can be deactivate, otherwise false.</returns>
        bool CanDeactivateActiveView(string[] statesToEnter);

        /// <summary>
        /// Closes the view that is currently presented in the given <paramref name="regionName"/>.
        /// </summary>
        /// <param name="regionName">The region name, to close the view, for example "DataContainer".</param>
        void CloseViewInRegion(string regionName);

        /// <summary>
        /// Request a view by its registered name and region, to open the view in the specified region.
        /// </summary>
        /// <param name="regionName">The region name, to get the view, for example "DataContainer".</param>
        /// <returns></returns>
        string GetViewInRegion(string regionName);

        /// <summary>
        /// Gets whether the active view is busy
        /// </summary>
        /// <returns></returns>
        bool IsActiveViewBusy();

        /// <summary>
        /// Activates the specified view and does not set the application status
        /// </summary>
        /// <param name="viewName"></param>
        void ActivateView(string viewName);

        /// <summary>
        /// Activates the specified view
        /// </summary>
        /// <param name="viewName">name of the view</param>
        Task ActivateViewAsync(string viewName);

        /// <summary>
        /// Activates the specified view with the state
        /// </summary>
        /// <param name="viewName">name of the view</param>
        /// <param name="state">view data context state</param>
        Task ActivateViewAsync(string viewName, object state);

        /// <summary>
        /// Activates the specified view. This one excepts an application state, that is supposed to be set, then the view is activated.
        /// </summary>
        /// <param name="viewName"></param>
        /// <param name="applicationState"></param>
        void ActivateView(string viewName, string[] applicationState, object state = null);

        /// <summary>
        /// Closes the specified view.
        /// </summary>
        /// <param name="viewName"></param>
        void CloseView(string viewName);

        /// <summary>
        /// Shutdowns this instance.
        /// Attention: After starting the same application instance again may lead to errors, when specific instances are created only once.
        /// </summary>
        void Shutdown();

        /// <summary>
        /// Shuts down the dispatchers of the views.
        /// </summary>
        void ShutdownDispatchers();

        /// <summary>
        /// Queries active views and view models on new UI threads, by view name.
        /// </summary>
        bool IsInActiveViews(string viewName);
        /// <summary>
        /// Covers view models that run on their own UI thread.
        /// </summary>
        bool IsInActiveNewUIThreadViewModels(string viewName);
        /// <summary>
        /// Reports whether any popup is currently open.
        /// </summary>
        bool IsAnyPopupActive();
    }
}
