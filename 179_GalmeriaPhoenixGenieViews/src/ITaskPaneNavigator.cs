using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.GenieViews
{
    /// <summary>
    /// Interface for the task pane navigator.
    /// </summary>
    public interface ITaskPaneNavigator
    {
        /// <summary>
        /// Navigates the task pane to the specified view.
        /// </summary>
        /// <param name="rootView">The name of the root view.</param>
        /// <param name="subView">The name of the target view.</param>
        void Navigate(string rootView, string subView);
    }
}
