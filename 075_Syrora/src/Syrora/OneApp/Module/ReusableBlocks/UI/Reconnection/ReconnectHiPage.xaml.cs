/*
 * Defines a page whose constructor hands the supplied ReconnectViewModel to its base page, then
 * builds its XAML layout.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.ReusableBlocks.Core.Reconnection;

namespace Syrora.OneApp.Module.ReusableBlocks.UI.Reconnection;

public partial class ReconnectHiPage : OneAppContentPage
{
    public ReconnectHiPage(ReconnectViewModel viewModel) : base(viewModel)
    {
        // Runs after the base constructor has received the view model.
        InitializeComponent();
    }
}
