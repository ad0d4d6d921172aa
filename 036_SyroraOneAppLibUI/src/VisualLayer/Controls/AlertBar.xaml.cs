/*
 * Shows an alert bar whose content follows the view model's PriorityAlert, plus a toggle that runs
 * the view model's AlertInteraction command. Alerts flow from the subscription made in
 * OnBindingContextChanged into _transitionTrigger. The constructor's pipeline then maps each alert
 * to a UI description, cancels the previous transition and runs the new one on the main thread.
 * Nothing runs until a handler has been set. OnNavigatedTo and BeforeNavigatedFrom flip
 * _isActiveStream, which switches the source between a throttled animated stream and an immediate
 * unanimated one. Dispose tears down all three subscriptions.
 */
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Bindables.Maui;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar;
using Syrora.OneApp.Lib.UI.VisualLayer.Controls.Transitions;
using ReactiveUI;
using Splat;
using Color = Microsoft.Maui.Graphics.Color;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

/// <summary>
/// Control that displays an alert bar. The view model must be set as the binding context.
/// </summary>
public sealed partial class AlertBar : INavigationAware, IDisposable
{
    private IDisposable? _subscription;
    private IDisposable? _toggleResetSubscription;
    private readonly ISubject<(AppMessage? alert, bool animated)> _transitionTrigger = new Subject<(AppMessage? alert, bool animated)>();
    /// <summary>
    /// A ReplaySubject, so the subscription created later in OnBindingContextChanged still receives
    /// the initial false and any navigation values pushed before it.
    /// </summary>
    private readonly ISubject<bool> _isActiveStream = new ReplaySubject<bool>();
    private readonly ISubject<bool> _isHandlerSetStream = new Subject<bool>();
    private IDisposable? _transitionTriggerDisposable;

    [BindableProperty(typeof(double))]
    internal static readonly BindablePropertyKey CurrentOffsetPropertyKey;

    [BindableProperty(typeof(View))]
    public static readonly BindableProperty ContentBelowProperty;

    private IAlertBarViewModel? ViewModel => BindingContext as IAlertBarViewModel;

    /// <summary>
    /// Initializes a new instance of the <see cref="AlertBar"/> class.
    /// </summary>
    public AlertBar()
        : this(Locator.Current.GetService<IAlertBarUiDescriptionMap>())
    {
    }

    private AlertBar(IAlertBarUiDescriptionMap uiDescriptionMap)
    {
        // Seeded before any subscriber exists, so the first active/inactive decision is always
        // "inactive" until OnNavigatedTo runs.
        _isActiveStream.OnNext(false); // Initial state
        var transitionFactory = new TransitionFactory(this);

        InitializeComponent();

        // Makes the alert bar react to changes in the view model.
        _transitionTriggerDisposable =
            _transitionTrigger
                .DistinctUntilChanged(r => r.alert)
                .Select(r => (description: uiDescriptionMap.Map(r.alert), r.animated))
                .Select(r => new TransitionRequest(r.description, transitionFactory.GetTransition(IsVisible, r.description), r.animated))
                .PairWithPrevious()
                .Where(request => request.current != request.previous)
                .Do(r => r.previous?.Transition.Cancel())
                .Select(r => r.current)
                .WithValue()
                .CombineLatest(_isHandlerSetStream.DistinctUntilChanged(), (request, _) => request)
                .ObserveOn(RxApp.MainThreadScheduler)
                .DoAsync(r => r.Transition.Run(r.Description, r.Animated))
                .Subscribe();
    }

    protected override void OnHandlerChanged()
    {
        base.OnHandlerChanged();

        // Only a non-null handler is signalled, so losing the handler does not pause transitions.
        if (Handler != null)
        {
            _isHandlerSetStream.OnNext(true);
        }
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();

        if ((BindingContext is IContainAlertBar { AlertBarViewModel: {} viewModel }))
        {
            BindingContext = viewModel;

            var priorityAlert =
                viewModel
                    .WhenAnyValue(vm => vm.PriorityAlert)
                    .Throttle(TimeSpan.FromMilliseconds(120), RxApp.TaskpoolScheduler)
                    .Select(m => (alert: m, animated: true));
                
            var impatientAlert =
                viewModel
                    .WhenAnyValue(vm => vm.PriorityAlert)
                    .Select(m => (alert: m, animated: false));

            // The null-coalescing assignment creates the subscription only once, so a later
            // binding context does not resubscribe to a different view model.
            _subscription ??=
                _isActiveStream
                    .DistinctUntilChanged()
                    .SwitchStream(b => b, priorityAlert, impatientAlert)
                    .Subscribe(_transitionTrigger);
        }
    }

    /// <summary>
    /// Called when the page is navigated to, so the alert bar can react to changes in the view model.
    /// </summary>
    public void OnNavigatedTo()
    {
        _isActiveStream.OnNext(true);
    }

    /// <summary>
    /// Called before the page is navigated from, so the alert bar can pause reactions to changes in the view model.
    /// </summary>
    public void BeforeNavigatedFrom()
    {
        _isActiveStream.OnNext(false);
    }

    internal void TapGestureRecognizer_OnTapped(object sender, TappedEventArgs e)
    {
        // The tap runs the interaction only when the toggle is effectively invisible (opacity
        // below 0.0001), leaving visible-toggle taps to AlertToggle_OnToggled.
        if (AlertToggle.Opacity < 0.0001) ViewModel?.AlertInteraction.Execute(default);
    }

    private void AlertToggle_OnToggled(object sender, ToggledEventArgs e)
    {
        if (!e.Value)
            return; // ignore off transitions

        if (_toggleResetSubscription != null)
        {
            _toggleResetSubscription.Dispose();
        }

        // Input is blocked while the interaction runs, and Finally restores the toggle after 2500
        // ms. Finally also runs when the subscription is disposed, either by a new toggle or by
        // Dispose.
        _toggleResetSubscription = Observable.Return(Unit.Default)
            .ObserveOn(RxApp.MainThreadScheduler)
            .Do(_ => AlertToggle.InputTransparent = true)
            .Do(_ => ViewModel?.AlertInteraction.Execute(default))
            .Delay(TimeSpan.FromMilliseconds(2500), RxApp.TaskpoolScheduler)
            .Finally(ResetToggleState)
            .Subscribe();
    }

    private void ResetToggleState()
    {
        // Finally can fire on the task pool thread after Delay, so the UI changes are marshalled
        // to the main thread.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            AlertToggle.InputTransparent = false;
            AlertToggle.IsToggled = false;
        });
    }

    /// <summary>
    /// Each field is nulled after disposal, so a second call does nothing.
    /// </summary>
    public void Dispose()
    {
        _subscription?.Dispose();
        _subscription = null;

        _toggleResetSubscription?.Dispose();
        _toggleResetSubscription = null;

        _transitionTriggerDisposable?.Dispose();
        _transitionTriggerDisposable = null;
    }

    private void OnMarkerPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Repositioning happens only once the toggle is visible and laid out, because
        // AdjustTogglePosition depends on real heights.
        if (e.PropertyName == nameof(Height) && 
            AlertToggle.IsVisible && 
            AlertToggle.Height > 0)
        {
            AdjustTogglePosition();
        }
    }

    internal void AdjustTogglePosition()
    {
        double verticalPadding = 0;
        
        // Use the current height if available, otherwise measure the natural height
        var markerHeight = Marker.Height > 0 ? Marker.Height : Marker.Measure(double.PositiveInfinity, double.PositiveInfinity).Height;
        var markerHeightWithMargins = Marker.Margin.VerticalThickness + markerHeight;
        var toggleHeight = AlertToggle.HeightRequest;
        
        // This centres the toggle against the marker. For example, a marker height of 40 plus 8 of
        // margin gives 48; with a toggle height of 32, the padding is 8 above and below. When the
        // toggle is taller, the padding stays 0.
        if (markerHeightWithMargins > toggleHeight)
        {
            verticalPadding = (markerHeightWithMargins - toggleHeight) / 2;
        }
        AlertToggle.Margin = new Thickness(0, verticalPadding, 16, verticalPadding);
    }
}
