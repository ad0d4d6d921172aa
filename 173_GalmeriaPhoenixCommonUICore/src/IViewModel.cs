namespace Galmeria.Phoenix.CommonUI.Core
{
    using System.ComponentModel;

    /// <summary>
    /// An interface that is used within the UI system to be
    /// implemented by any ViewModel that will handle close requests
    /// centrally.
    /// </summary>
    public interface IViewModel : IClosingAware, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets the name of the ViewModel
        /// This is used by the framework to drive the text
        /// (as is) shown on any window/dialog that the ViewModel
        /// is contained in
        /// </summary>
        string Title { get; set; }

        /// <summary>
        /// Defines the name of the parent view.
        /// This field is used when the chosen IViewFactory implemenation is
        /// ViewFactoryPPX
        /// </summary>
        string ParentViewName { get; set; }

        /// <summary>
        /// Initializes the the ViewModel with the given state
        /// </summary>
        /// <param name="state"></param>
        /// <param name="locale"></param>
        void Initialize(object state, string locale);

        /// <summary>
        /// Requests the ViewModel to attempt to close its associated View while performing
        /// any other cleanup logic
        /// </summary>
        bool TryClose();
    }
}
