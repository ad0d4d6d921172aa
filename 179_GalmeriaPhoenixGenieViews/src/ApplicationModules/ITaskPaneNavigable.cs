namespace Galmeria.Phoenix.GenieViews.ApplicationModules
{
    /// <summary>
    /// Lets a view be given the root view that its task pane navigation starts from.
    /// </summary>
    public interface ITaskPaneNavigable
    {
        /// <summary>
        /// Gets or sets the name of the navigation root view.
        /// </summary>
        /// <value>A <see cref="string"/> that is the name of the navigation root view.</value>
        string NavigationRoot { set; get;}
    }
}
