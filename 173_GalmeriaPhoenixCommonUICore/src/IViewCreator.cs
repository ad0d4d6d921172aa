namespace Galmeria.Phoenix.CommonUI.Core
{
    /// <summary>
    /// Responsible for generic creation and typing of views.
    /// </summary>
    public interface IViewCreator
    {
        /// <summary>
        /// Creates the specified view.
        /// </summary>
        /// <typeparam name="TView">The type of the view.</typeparam>
        /// <param name="viewModel">The view model.</param>
        /// <param name="viewName">Name of the view.</param>
        IView Create<TView>(IViewModel viewModel, string viewName) where TView : IView, new();
    }
}
