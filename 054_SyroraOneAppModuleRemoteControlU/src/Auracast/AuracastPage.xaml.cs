/*
 * XAML-compiled page whose constructor passes the injected Auracast view model to the shared
 * content page base.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.UI.Core;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.RemoteControl.Core.Auracast;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Module.RemoteControl.UI.Auracast;

[XamlCompilation(XamlCompilationOptions.Compile)]
public sealed partial class AuracastPage : OneAppContentPage
{
    public AuracastPage(AuracastViewModel viewModel) : base(viewModel)
    {
        // Builds the controls declared in the page's XAML markup.
        InitializeComponent();
    }
}
