using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Startup.Core.ViewModels;

namespace Syrora.OneApp.Module.Startup.UI.Views;

/// <summary>
/// The beta builds' first-run consent screen: what the app collects and how it is used, with only
/// an allow action (BeforeWeStartBetaViewModel has no decline).
/// </summary>
public partial class BeforeWeStartBeta : OneAppContentPage
{
    public BeforeWeStartBeta(BeforeWeStartBetaViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
    }
}
