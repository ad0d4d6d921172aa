/*
 * Builds a view bound to a ReconnectingViewModel that it gets from the current application's
 * services.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Syrora.OneApp.Module.RemoteControl.Core.Auracast;
using Microsoft.Maui.Controls;
using ReactiveUI.Maui;

namespace Syrora.OneApp.Module.RemoteControl.UI.Auracast.StateViews;

public sealed partial class ReconnectingView : ReactiveContentView<ReconnectingViewModel>
{
    /// <summary>
    /// The chained private constructor sets ViewModel first, so the view model is already assigned
    /// when InitializeComponent loads the XAML.
    /// </summary>
    public ReconnectingView() : this(Application.Current.ResolveService<ReconnectingViewModel>())
    {
        InitializeComponent();
    }

    private ReconnectingView(ReconnectingViewModel viewModel)
    {
        ViewModel = viewModel;
    }
}
