/*
 * Code-behind for a XAML page that takes its view model through the constructor, passes it to the
 * base page, then builds the markup-defined UI.
 */
namespace Syrora.OneApp.Module.Troubleshooting.UI.Views;

using Syrora.OneApp.Lib.UI.AutomationIds;
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;

public partial class PairAgainYourHearingAidsPage : OneAppContentPage
{
    public PairAgainYourHearingAidsPage(PairAgainYourHearingAidsViewModel viewModel)
        : base(viewModel)
    {
        // Creates the XAML-defined elements; this runs only after base(viewModel) has received the
        // view model.
        this.InitializeComponent();
    }
}
