/*
 * A page that receives its view model through the constructor and passes it to the base page
 * before its markup loads.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.RemoteAssistance.Core.ViewModels;

namespace Syrora.OneApp.Module.RemoteAssistance.UI;

public partial class EndVisitPage : OneAppContentPage
{
    public EndVisitPage(EndVisitViewModel viewModel)
        : base(viewModel)
    {
        InitializeComponent();
    }
}
