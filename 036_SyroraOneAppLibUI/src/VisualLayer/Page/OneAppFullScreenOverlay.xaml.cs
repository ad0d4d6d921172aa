/*
 * Pairs compiled XAML with the shared popup base, handing the view model to the base before
 * InitializeComponent loads the layout.
 */
using Syrora.OneApp.Lib.InternalFramework;
using Microsoft.Maui.Controls.Xaml;
using Mopups.Animations;
using ReactiveUI;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Page;

[XamlCompilation(XamlCompilationOptions.Compile)]
[Open]
public partial class OneAppFullScreenOverlay : OneAppBasePopupPage
{
    public OneAppFullScreenOverlay(ReactiveObject viewModel)
        : base(viewModel)
    {
        InitializeComponent();
    }
}
