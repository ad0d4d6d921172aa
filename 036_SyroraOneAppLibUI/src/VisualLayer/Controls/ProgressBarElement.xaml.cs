/*
 * Drives a progress bar's look from its Status value. Each change moves the control to the visual
 * state named after the status. While the status is Active, a background loop fades the whole
 * control out and back in. Any other status cancels that loop through a shared token source.
 */
using Bindables.Maui;

using Syrora.OneApp.Lib.UI.Core.VisualLayer.ProgressBar;

using ReactiveUI;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

public sealed partial class ProgressBarElement
{
    private static readonly ProgressState ProgressStateDefault;
    private Task? _animationTask;
    private CancellationTokenSource? _cancellationTokenSource;

    public ProgressBarElement()
    {
        InitializeComponent();
        SetVisualState(ProgressState.None);
        this.WhenAnyValue(x => x.Status).Subscribe(SetVisualState);
        UpdateFieldAnimation(ProgressState.None);
    }

    /// <summary>
    /// Bindables generates this property; its default is default(ProgressState), and each change
    /// runs OnStatusChanged.
    /// </summary>
    [BindableProperty(typeof(ProgressState), DefaultValueField = nameof(ProgressStateDefault), OnPropertyChanged = nameof(OnStatusChanged))] public static readonly BindableProperty StatusProperty;

    private static void OnStatusChanged(BindableObject bindable, object oldvalue, object newvalue)
    {
        if (bindable is ProgressBarElement progressBarElement && newvalue is ProgressState newState && newvalue != oldvalue)
        {
            progressBarElement.UpdateFieldAnimation(newState);
        }
    }

    private void UpdateFieldAnimation(ProgressState status)
    {
        if (status != ProgressState.Active)
        {
            _cancellationTokenSource?.Cancel();
            return;
        }

        // A new loop starts only if none exists or the last one has completed, so repeated Active
        // values don't stack loops.
        if (_animationTask is not { IsCompleted: false })
        {
            _cancellationTokenSource = new CancellationTokenSource();
            _animationTask = Task.Run(() => RunFieldAnimationAsync(_cancellationTokenSource.Token));
        }
    }

    private async Task RunFieldAnimationAsync(CancellationToken cancellationToken)
    {
        const uint duration = 400;
        // The token is checked only between fade pairs, so a cancelled loop ends after at most 800
        // ms with the control fully visible.
        while (!cancellationToken.IsCancellationRequested)
        {
            await this.FadeTo(0, duration);
            await this.FadeTo(1, duration);
        }
    }

    private void SetVisualState(ProgressState state)
    {
        // The enum member's name, such as Active, serves as the visual state name.
        VisualStateManager.GoToState(this, state.ToString());
    }
}
