using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Views
{
    /// <summary>
    /// Displays the general troubleshooting pages as links to each topic.
    /// </summary>
    public partial class RootTroubleshootingPage : OneAppContentPage
    {
        /// <summary>
        /// The view model is handed to the base page, so XAML bindings resolve against it once
        /// InitializeComponent builds the topic list.
        /// </summary>
        public RootTroubleshootingPage(RootTroubleshootingViewModel viewModel) :
            base(viewModel)
        {
            InitializeComponent();
        }
    }
}
