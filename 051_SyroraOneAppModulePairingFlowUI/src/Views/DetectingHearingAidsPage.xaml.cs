/*
 * Keeps the page's radar animation in step with the view model's progress status, applying each
 * status change on the main thread.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.UI.Core.VisualLayer.ProgressBar;
using Syrora.OneApp.Lib.UI.VisualLayer.Animations;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.PairingFlow.Core.Flow.AndroidFlow;
using DynamicData.Binding;
using ReactiveUI;

namespace Syrora.OneApp.Module.PairingFlow.UI.Views;

public partial class DetectingHearingAidsPage : OneAppContentPage
{
    /// <summary>
    /// Null when the base view model is not a DetectingHearingAidsViewModel, in which case no
    /// subscription is made.
    /// </summary>
    private DetectingHearingAidsViewModel? ViewModel => base.ViewModel as DetectingHearingAidsViewModel;

    public DetectingHearingAidsPage(DetectingHearingAidsViewModel viewModel) : base(viewModel)
    {
        // Must run before subscribing, because the initial status is pushed at once and needs
        // animationView to exist.
        InitializeComponent();

        // The current status is applied immediately, then each change is marshalled to the UI
        // thread before touching the control.
        ViewModel?.WhenValueChanged(vm => vm.ProgressStatus, notifyOnInitialValue: true)
        .ObserveOn(RxApp.MainThreadScheduler)
        .Subscribe(ControlAnimationPlayback);
    }

    private void ControlAnimationPlayback(ProgressState state)
    {
        // Only Failed stops the radar; every other state keeps it playing.
        animationView.IsAnimationEnabled = !(state is ProgressState.Failed);
    }
}
