namespace Syrora.OneApp.Module.Troubleshooting.UI.Views;

using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;

/// <summary>
/// Syrora.OneApp.Module.Troubleshooting.UI.Views.PlaySoundPage
/// </summary>
public partial class PlaySoundPage : OneAppContentPage
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PlaySoundPage"/> class.
    /// </summary>
    /// <param name="viewModel">View Model.</param>
    public PlaySoundPage(PlaySoundViewModel viewModel)
        : base(viewModel)
    {
        // InitializeComponent builds the XAML tree and assigns EmbeddedContent, so it must run
        // after the base constructor has set up the page with its view model.
        this.InitializeComponent();
    }
}
