/*
 * Code-behind for a XAML popup page: the view model goes to the shared popup base before
 * InitializeComponent builds the compiled XAML content.
 */
using Syrora.OneApp.Lib.InternalFramework;
using Microsoft.Maui.Controls.Xaml;
using Mopups.Animations;
using ReactiveUI;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Page;

[XamlCompilation(XamlCompilationOptions.Compile)]
[Open]
public partial class OneAppBottomSheetPopup : OneAppBasePopupPage
{
    public OneAppBottomSheetPopup(ReactiveObject bottomSheetViewModel)
        : base(bottomSheetViewModel)
    {
        InitializeComponent();
    }
}
