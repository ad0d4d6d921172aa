/*
 * Constructs the view by loading its XAML-defined components, then assigning the supplied view
 * model.
 */
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Module.Startup.Core.MenuMore;

namespace Syrora.OneApp.Module.Startup.UI.Views;

public partial class MenuMoreView
{
    public MenuMoreView(MenuMoreViewModel viewModel)
    {
        InitializeComponent();
        ViewModel = viewModel;
    }
}
