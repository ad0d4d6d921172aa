/*
 * Constructs a page for an uncompleted update, handing its view model to the base page, then
 * building the XAML-declared layout.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.WFU.Core.ViewModels;

namespace Syrora.OneApp.Module.WFU.UI.Views
{
    public partial class UncompletedUpdatePage : OneAppContentPage
    {
        public UncompletedUpdatePage(UncompletedUpdateViewModel viewModel)
            : base(viewModel)
        {
            // Builds the controls declared in the page's XAML markup.
            InitializeComponent();
        }
    }
}
