/*
 * Code-behind for a ReactiveUI MAUI content view that gets its view model from the running
 * application's services.
 */
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Lib.UI.VisualLayer;
using Syrora.OneApp.Lib.UI.VisualLayer.Animations;
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Syrora.OneApp.Module.RemoteControl.Core.Auracast;
using Syrora.OneApp.Module.RemoteControl.UI.Auracast.Converters;

using ReactiveUI.Maui;

namespace Syrora.OneApp.Module.RemoteControl.UI.Auracast.StateViews;

public sealed partial class AuracastControlsView : ReactiveContentView<AuracastControlsViewModel>
{
    /// <summary>
    /// Lets the view be created without arguments and relies on Application.Current being set.
    /// </summary>
    public AuracastControlsView() : this(Microsoft.Maui.Controls.Application.Current!.ResolveService<AuracastControlsViewModel>()) { }

    private AuracastControlsView(AuracastControlsViewModel viewModel)
    {
        // Assigned before InitializeComponent so the view model already exists when the XAML
        // content is built.
        this.ViewModel = viewModel;
        this.InitializeComponent();
    }
}
