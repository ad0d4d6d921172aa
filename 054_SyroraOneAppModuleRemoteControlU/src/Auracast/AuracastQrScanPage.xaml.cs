using ReactiveUI;
using ReactiveUI.Maui;
using System.Diagnostics.CodeAnalysis;
using Syrora.OneApp.Module.RemoteControl.Core.Auracast;
using Syrora.OneApp.Lib.UI.VisualLayer;
#if ANDROID
using Syrora.OneApp.Lib.UI.VisualLayer.Page.SystemBars;
#endif
using Syrora.OneApp.Lib.UI.Translations;
namespace Syrora.OneApp.Module.RemoteControl.UI.Auracast;

public sealed partial class AuracastQrScanPage : ReactiveContentPage<AuracastQrScanViewModel>
{
    public AuracastQrScanPage(AuracastQrScanViewModel viewmodel)
    {
        // Assigned before InitializeComponent so the XAML bindings resolve against this view model
        // when first applied.
        ViewModel = viewmodel;
        InitializeComponent();
    }

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);

        // Layout can report zero or negative sizes before the real pass.
        if (height <= 0 || width <= 0)
        {
            return;
        }

        UpdateSafeArea();
    }

    /// <summary>
    /// The page opts out of safe areas, so the title sits below the status bar and the bottom mask
    /// fills the inset.
    /// </summary>
    private void UpdateSafeArea()
    {
#if ANDROID
        int topInset = SystemBars.GetStatusBarHeight();
#else
        int topInset = 0; // the status bar (and its height) is Android's
#endif
        double bottomInset = ScreenInfo.GetSafeArea().Bottom;

        Text.Margin = new Thickness(0, topInset, 0, 0);
        BottomMask.HeightRequest = bottomInset;
    }
}
