/*
 * Page that passes its view model to the base page, then builds its compiled XAML layout.
 */
namespace Syrora.OneApp.Module.ReusableBlocks.UI.Update;

using Core.Update;
using Lib.UI.VisualLayer.Page;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class UpdateAppPage
{
    public UpdateAppPage(UpdateAppViewModel viewModel)
        : base(viewModel)
    {
        // Runs after the base constructor has received the view model.
        this.InitializeComponent();
    }
}
