/*
 * Page that passes its view model to the OneAppContentPage base constructor, then builds the
 * layout declared in its XAML markup.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Views
{
    public partial class TroubleshootingSolutionsGroupPage : OneAppContentPage
    {
        public TroubleshootingSolutionsGroupPage(TroubleshootingSolutionsGroupViewModel viewModel) : base(viewModel)
        {
            // Runs after the base constructor has received the view model, so the XAML controls
            // are created second.
            InitializeComponent();
        }
    }
}
