/*
 * Runs the sound control screen's transition when the selected program changes. A null selection
 * while interactions are enabled starts the "off" transition: the program picker is disabled, the
 * toolbox, segmented control and notice fade and shift down, the volume controls hide, and a busy
 * spinner appears. The next non-null selection reverses this. A semaphore and a flag, both
 * captured by the program subscription, keep these transitions one at a time and paired. The
 * spinner is also cleared when interactions become disabled or the app regains focus, and all
 * subscriptions live in one composite disposable that Dispose clears.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.Services;
using Syrora.OneApp.Lib.UI.VisualLayer.Animations;
using Syrora.OneApp.Module.RemoteControl.Core.SoundControl;
using Syrora.OneApp.Module.RemoteControl.UI.Program;
using Syrora.OneApp.Module.RemoteControl.UI.Program.Picker;
using Syrora.OneApp.Module.RemoteControl.UI.Toolbox;
using Syrora.OneApp.Module.RemoteControl.UI.Volume;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using ReactiveUI;
using ReactiveUI.Maui;
using IDeviceInfo = Syrora.OneApp.Lib.MobileDevice.Contracts.IDeviceInfo;
using Platform = Syrora.OneApp.Lib.MobileDevice.Contracts.Platform;

namespace Syrora.OneApp.Module.RemoteControl.UI.SoundControl;

/// <summary>
/// Main sound control view.
/// </summary>
public sealed partial class SoundControlView : ReactiveContentView<SoundControlViewModel>, INavigationAware, IDisposable
{
    /// <summary>
    /// Downward offsets that the off transition moves each element to, and that the on transition
    /// moves it back from.
    /// </summary>
    private const int ProgramChangingAnimationToolboxTranslationY = 10;
    private const int ProgramChangingAnimationSegmentedControlTranslationY = 8;
    private const int ProgramChangingAnimationNoticeTranslationY = 8;
    /// <summary>
    /// Length in milliseconds passed to Commit; divided by 500.0 it also gives the 0.6 split point
    /// between the two transitions' child animations.
    /// </summary>
    private const int ProgramChangingAnimationContentAnimationDuration = 300;

    /// <summary>
    /// The same handler name is used by both Commit calls and by AbortAnimation, so a new selection
    /// can stop whichever transition is running.
    /// </summary>
    private const string ProgramChangeAnimationHandler = "ProgramChangeAnimationHandler";

    private readonly Lib.UI.Core.Services.IAppLifetimeEventsSource _appLifetimeEventsSource;
    private readonly IPerformanceMeasurementService _performanceMeasurementService;

    /// <summary>
    /// Owns every subscription made by this view, so Dispose can end them all at once.
    /// </summary>
    private readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();
    private bool _disposed;
    /// <summary>
    /// Set from IsInBackground; while true, transitions skip their animations but still toggle the
    /// picker and the spinner.
    /// </summary>
    private bool _isAppInBackground;

    /// <summary>
    /// Creates a new instance of SoundControlView.
    /// </summary>
    public SoundControlView() : this(
        Application.Current.ResolveService<SoundControlViewModel>(),
        Application.Current.ResolveService<Lib.UI.Core.Services.IAppLifetimeEventsSource>(),
        Application.Current.ResolveService<IPerformanceMeasurementService>(),
        Application.Current.ResolveService<IDeviceInfo>())
    {
        // This is an empty constructor because we need to have a paremeterless public constructor for compatibility with ViewMapper
    }

    /// <summary>
    /// Creates a new instance of SoundControlView.
    /// </summary>
    private SoundControlView(SoundControlViewModel viewModel,
        Lib.UI.Core.Services.IAppLifetimeEventsSource appLifetimeEventsSource,
        IPerformanceMeasurementService performanceMeasurementService,
        IDeviceInfo deviceInfo)
    {
        _appLifetimeEventsSource = appLifetimeEventsSource;
        _performanceMeasurementService = performanceMeasurementService;
        InitializeComponent();
        // ViewModel must be set before the subscriptions below, because the animation methods read
        // ViewModel.SoundControl.SelectedProgram.
        ViewModel = viewModel;

        ConfigureSoundControlInitialization(viewModel);

        // WhenAnyValue also emits the current VolumeSource on subscription, so the volume
        // components are hidden and shown once at startup and again on each change.
        _compositeDisposable.Add(ViewModel.SoundControl.WhenAnyValue(vc => vc.VolumeSource)
            .DoAsync(async vs =>
            {
                await VolumeControlsContainer.HideComponents();
                await VolumeControlsContainer.ShowComponents();
            })
            .Subscribe());

        if (deviceInfo.GetPlatform() == Platform.Ios)
        { // This is workaround for scrollview on iOS to go on whole available cell height instead of staying on its defualt size (half of screen width)
            // HeightRequest follows the rendered Height of the scroll's content, so the scroll
            // view grows with its content.
            NoticeScroll.SetBinding(HeightRequestProperty,
                new Binding
                {
                    Source = NoticeScroll.Content,
                    Path = nameof(Height)
                });
        }
    }

    /// <summary>
    /// The semaphore and flag are locals captured by the lambda, so each view instance has its own
    /// transition state.
    /// </summary>
    private void ConfigureSoundControlInitialization(SoundControlViewModel viewModel)
    {
        var semaphore = new SemaphoreSlim(1, 1);
        // True from the start of an off transition until the matching on transition has finished.
        // A program arriving with no off before it, for example after a null seen while
        // interactions were disabled, is therefore ignored.
        var programChangingOffWasStarted = false;

        // Program
        _compositeDisposable.Add(viewModel.WhenAnyValue(vm => vm.SoundControl.SelectedProgram)
            .ObserveOn(RxApp.MainThreadScheduler)
            .DistinctUntilChanged()
            .DoAsync(async data =>
            {
                // The finally block always releases the semaphore, even if a transition throws, so
                // later selections cannot block forever.
                try
                {
                    // Makes possible to cancel the previous animation we cannot wait for this semaphore because 
                    // we need to be able to cancel the previous animation immediately
                    this.AbortAnimation(ProgramChangeAnimationHandler);

                    await semaphore.WaitAsync();

                    // This watch started after user clicked on the program picker - it is a signal that user started changing the program
                    if (data == null && viewModel.SoundControl.InteractionsEnabled)
                    {
                        // The flag is set before awaiting, so the next non-null selection runs the
                        // on transition even if this animation was aborted.
                        programChangingOffWasStarted = true;

                        await PrepareAndStartProgramChangingOff();
                    }
                    else if (programChangingOffWasStarted) // We want to run this only if the previous action started this animation programChangingOff
                    {
                        await PrepareAndStartProgramChangingOn();
                        // The reset comes only after the on transition completes, so a repeated
                        // non-null value does not replay it.
                        programChangingOffWasStarted = false; // Reset the flag
                    }
                }
                finally
                {
                    semaphore.Release();
                }
            }).Subscribe());

        // Busy state after interactions are disabled and after application focus gained
        _compositeDisposable.Add(viewModel.WhenAnyValue(sc => sc.SoundControl.InteractionsEnabled)
            .Where(ie => !ie)
            .ObserveOn(RxApp.MainThreadScheduler)
            .Do(_ => SetBusySpinner(false))
            .Subscribe());

        // Regaining focus clears the spinner and finishes any pending switch measurement, even if
        // no program has arrived yet.
        _compositeDisposable.Add(_appLifetimeEventsSource.FocusGained
           .ObserveOn(RxApp.MainThreadScheduler)
           .Do(_ => SetBusySpinner(false))
           .Subscribe());

        // No ObserveOn here, because the handler only stores a flag and touches no UI.
        _compositeDisposable.Add(_appLifetimeEventsSource.IsInBackground
            .Do(isInBackground => _isAppInBackground = isInBackground)
            .Subscribe());
    }

    /// <summary>
    /// The order matters: the picker is locked first, then the content leaves, and only then does
    /// the spinner appear in the emptied space.
    /// </summary>
    private async Task PrepareAndStartProgramChangingOff()
    {
        // Disable during the programChanging animation slider (after the animation slider gets disabled in the same cycle as the sliderStateChanged so it is slider still enabled)
        ProgramPicker.IsEnabled = false;

        if (!_isAppInBackground)
        {
            await AnimateProgramChangingOff();
        }

        SetBusySpinner(isActive: true);
    }

    /// <summary>
    /// This mirrors the off order: the spinner goes first and the picker is re-enabled last, so it
    /// cannot be used mid-animation.
    /// </summary>
    private async Task PrepareAndStartProgramChangingOn()
    {
        SetBusySpinner(false);

        if (!_isAppInBackground)
        {
            await AnimateProgramChangingOn();
        }

        ProgramPicker.IsEnabled = true;
    }

    /// <summary>
    /// Each hide also ends the program-switch measurement, so a measurement started elsewhere is
    /// finished by whichever hiding path comes first.
    /// </summary>
    private void SetBusySpinner(bool isActive)
    {
        IsBusySpinner.IsVisible = isActive;
        IsBusySpinner.IsRunning = isActive;

        // End performance measuring only if there is a measuring session in queue
        if (!isActive)
        {
            // The null-conditional makes this a no-op when ContinueMeasurement returns null.
            _performanceMeasurementService.ContinueMeasurement("UX.RemoteControl.ProgramPicker.SwitchProgram")?.Finish();
        }
    }

    /// <summary>
    /// All children run over fractions 0 to 0.6 of the 300 ms, about the first 180 ms, and then
    /// hold their end values. The segmented control and notice start fully visible only if the
    /// selected program supports special mode; otherwise they start from opacity 0.
    /// </summary>
    private Task AnimateProgramChangingOff()
    {
        var animationEndCompletionSource = new TaskCompletionSource();
        var animation = new Animation();

        animation.Add(0, ProgramChangingAnimationContentAnimationDuration / 500.0,
            new Animation(v => ToolboxView.TranslationY = v,
                0,
                ProgramChangingAnimationToolboxTranslationY));

        animation.Add(0, ProgramChangingAnimationContentAnimationDuration / 500.0,
            new Animation(v => ToolboxView.Opacity = v,
                1,
                0));

        // animate segmentedControl and notice only if in the next state (when the slider is disabled) the tips section will be visible
        animation.Add(0, ProgramChangingAnimationContentAnimationDuration / 500.0,
            new Animation(v => SegmentedControl.TranslationY = v,
                0,
                ProgramChangingAnimationSegmentedControlTranslationY));

        animation.Add(0, ProgramChangingAnimationContentAnimationDuration / 500.0,
            new Animation(v => SegmentedControl.Opacity = v,
                ViewModel.SoundControl.SelectedProgram.SupportsSpecialMode() ? 1 : 0,
                0));

        animation.Add(0, ProgramChangingAnimationContentAnimationDuration / 500.0,
            new Animation(v => UniversalNotice.TranslationY = v,
                0,
                ProgramChangingAnimationNoticeTranslationY));

        animation.Add(0, ProgramChangingAnimationContentAnimationDuration / 500.0,
            new Animation(v => UniversalNotice.Opacity = v,
                ViewModel.SoundControl.SelectedProgram.SupportsSpecialMode() ? 1 : 0,
                0));

        // The animation rate comes from the main display. The finished callback completes the task
        // source that the caller awaits.
        animation.Commit(this, ProgramChangeAnimationHandler,
            DeviceDisplay.MainDisplayInfo.GetAnimationRate(),
            ProgramChangingAnimationContentAnimationDuration,
            Easing.SinInOut, (_, _) => animationEndCompletionSource.SetResult());

        // The returned task finishes only when both the content animation and the volume-control
        // hide have finished.
        return Task.WhenAll(animationEndCompletionSource.Task, VolumeControlsContainer.HideVolumeControls());
    }

    /// <summary>
    /// Children run over fractions 0.6 to 1, about the last 120 ms of the 300 ms. The toolbox and
    /// segmented control always return to opacity 1, while the notice ends visible only if the
    /// selected program supports special mode.
    /// </summary>
    private Task AnimateProgramChangingOn()
    {
        var animationEndCompletionSource = new TaskCompletionSource();
        var animation = new Animation();

        animation.Add(ProgramChangingAnimationContentAnimationDuration / 500.0, 1,
            new Animation(v => ToolboxView.TranslationY = v,
                ProgramChangingAnimationToolboxTranslationY,
                0));

        animation.Add(ProgramChangingAnimationContentAnimationDuration / 500.0, 1,
            new Animation(v => ToolboxView.Opacity = v,
                0,
                1));

        animation.Add(ProgramChangingAnimationContentAnimationDuration / 500.0, 1,
            new Animation(v => SegmentedControl.TranslationY = v,
                ProgramChangingAnimationSegmentedControlTranslationY,
                0));

        animation.Add(ProgramChangingAnimationContentAnimationDuration / 500.0, 1,
            new Animation(v => SegmentedControl.Opacity = v,
                0,
                1));

        animation.Add(ProgramChangingAnimationContentAnimationDuration / 500.0, 1,
            new Animation(v => UniversalNotice.TranslationY = v,
                ProgramChangingAnimationNoticeTranslationY,
                0));

        animation.Add(ProgramChangingAnimationContentAnimationDuration / 500.0, 1,
            new Animation(v => UniversalNotice.Opacity = v,
                0,
                ViewModel.SoundControl.SelectedProgram.SupportsSpecialMode() ? 1 : 0));

        animation.Commit(this, ProgramChangeAnimationHandler,
            DeviceDisplay.MainDisplayInfo.GetAnimationRate(),
            ProgramChangingAnimationContentAnimationDuration,
            Easing.SinInOut, (_, _) => animationEndCompletionSource.SetResult());

        // The returned task completes after both the volume controls are shown and the content
        // animation has finished.
        return Task.WhenAll(VolumeControlsContainer.ShowVolumeControls(), animationEndCompletionSource.Task);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Repeated calls return early. Subscriptions are cleared only on the disposing path.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (_disposed)
        {
            return;
        }

        if (disposing)
        {
            // Clear disposes every held subscription, which stops all reactions to the view model
            // and lifetime events.
            _compositeDisposable.Clear();
        }

        _disposed = true;
    }
}
