using System.Windows.Markup;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// A panel (tab) of the preferences dialog that the composition creates: it loads its page and takes the view
    /// model the <see cref="IViewModelLocator"/> finds for it.
    /// </summary>
    public class PreferencePanelView : TabPanelViewBase
    {
        /// <summary>
        /// A panel a module's view factory creates: the factory sets its view model.
        /// </summary>
        protected PreferencePanelView()
        {
            (this as IComponentConnector)?.InitializeComponent();
        }

        protected PreferencePanelView(IViewModelLocator viewModelLocator)
        {
            // The derived page's markup (the panels' code-behind does not load it itself).
            (this as IComponentConnector)?.InitializeComponent();
            base.ViewModel = viewModelLocator.GetViewModel(GetType());
        }

        /// <summary>
        /// The panel's view model (its help id names the panel's help topic).
        /// </summary>
        public new PhoenixViewModelBase ViewModel
        {
            get => base.ViewModel as PhoenixViewModelBase;
            set => base.ViewModel = value;
        }
    }
}
