/*
 * Shows an update-success page for its view model where, once the confetti animation completes,
 * the confetti is hidden and the tick animation is shown and enabled.
 */
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Lib.UI.VisualLayer.Animations;
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.WFU.Core.ViewModels;

namespace Syrora.OneApp.Module.WFU.UI.Views;

public partial class UpdateSuccessPage : OneAppContentPage
{
    public UpdateSuccessPage(UpdateSuccessViewModel viewModel)
        : base(viewModel)
    {
        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Subscribing here and unsubscribing in OnDisappearing keeps the handler attached only
        // while the page is shown, so repeat visits don't stack duplicate handlers.
        AnimationConfetti.AnimationCompleted += OnConfettiAnimationFinished;
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        AnimationConfetti.AnimationCompleted -= OnConfettiAnimationFinished;
    }

    private void OnConfettiAnimationFinished(object? sender, EventArgs e)
    {
        AnimationConfetti.IsVisible = false;
        AnimationTick.IsVisible = true;
        AnimationTick.IsAnimationEnabled = true;
    }
}
