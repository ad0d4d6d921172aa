/*
 * Builds the page, handing the injected view model to the base type.
 */
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Views;

public partial class RestartMobileDevicePage
{
	public RestartMobileDevicePage(RestartMobileDeviceViewModel viewModel)
		: base(viewModel)
	{
		// Loads the layout declared in the page's markup.
		InitializeComponent();
	}
}
