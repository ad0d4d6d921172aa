/*
 * Code-behind that gives the consumer support view model to the base class and loads the XAML
 * layout.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.ReusableBlocks.Core.ConsumerSupport;

namespace Syrora.OneApp.Module.ReusableBlocks.UI.ConsumerSupport;

public partial class ConsumerSupportView
{
    public ConsumerSupportView(ConsumerSupportViewModel viewModel) : base(viewModel)
    {
        // Runs after the base constructor has already received the view model.
        InitializeComponent();
    }
}
