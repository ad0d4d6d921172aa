using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Authentication.Core.Flows.DataLocation.ViewModels;

namespace Syrora.OneApp.Module.Authentication.UI.Flows.DataLocation.Views;

public partial class DataLocationPage : OneAppContentPage
{
    /// <summary>
    /// The country the account's data is kept in; another country chosen goes on to the confirmation.
    /// </summary>
    public DataLocationPage(DataLocationViewModel viewModel)
        : base(viewModel)
    {
        InitializeComponent();
    }
}
