/*
 * Page that receives its view model through the constructor and hands it to the base page before
 * loading its XAML layout.
 */
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels.ConnectToTv;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Views.ConnectToTv;

public partial class ConnectTvaScartPage : OneAppContentPage
{
	public ConnectTvaScartPage(ConnectTvaScartViewModel viewModel) : base(viewModel)
	{
		InitializeComponent();
	}
}
