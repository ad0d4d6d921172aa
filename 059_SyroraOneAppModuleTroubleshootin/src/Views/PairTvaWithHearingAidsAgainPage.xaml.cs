/*
 * Code-behind for a page that takes its view model through the constructor and passes it to the
 * base page.
 */
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Views;

public partial class PairTvaWithHearingAidsAgainPage
{
	public PairTvaWithHearingAidsAgainPage(
        PairTvaWithHearingAidsAgainViewModel viewModel)
	    : base(viewModel)
	{
		// Builds the controls declared in this page's XAML markup.
		InitializeComponent();
    }
}
