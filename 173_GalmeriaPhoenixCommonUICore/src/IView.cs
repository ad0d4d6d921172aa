namespace Galmeria.Phoenix.CommonUI.Core
{
    using System.Windows;

    /// <summary>
    /// This is a empty interface that defines a View in the Phoenix context
    /// The interface is currently empty because the the 'fields' needed would be
    /// WPF specific, and the intent is to try to keep Phoenix implementation
    /// independent.
    /// </summary>
    public interface IView
    {
        /// <summary>
        /// Links the view to its view model, which also carries the closing contract.
        /// </summary>
        IViewModel ViewModel { get; set; }
        string Name { get; set; }
        /// <summary>
        /// Flag a host can read to hide the view's logical children.
        /// </summary>
        bool LogicalChildrenHidden { get; set; }
    }
}
