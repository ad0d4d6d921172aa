/*
 * A MAUI grid control that shows one hearing-aid program name and lets the user step through the
 * bound Programs list with arrow buttons or swipes, or choose from a popup opened by the down
 * arrow. Arrow and swipe changes show the new name at once with a slide animation, but reach
 * ProgramChangedCommand only after a 500 ms debounce; popup choices reach the command directly. An
 * external SelectedProgram change resyncs the shown name and closes any open popup, while a
 * Programs change updates arrow visibility and refreshes or closes the popup.
 * IsProgramPickerVisible fades and slides the controls in or out and disables the arrow commands
 * while hidden.
 */
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Bindables.Maui;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Lib.UI.VisualLayer.Animations;
// using Syrora.OneApp.Module.RemoteControl.UI.Program.Picker.Popup;
using Microsoft.Maui.Devices;
using Mopups.Services;
using ReactiveUI;

namespace Syrora.OneApp.Module.RemoteControl.UI.Program.Picker;

public partial class ProgramPicker : Grid
{
    /// <summary>
    /// Durations in milliseconds, passed as the length argument of Animation.Commit.
    /// </summary>
    private const uint VisibilityAnimationDuration = 250;
    private const uint ProgramSwitchAnimationDuration = 300;

    /// <summary>
    /// Every use goes through the null-conditional operator, so timing is skipped when no service
    /// is given.
    /// </summary>
    private readonly IPerformanceMeasurementService? _performanceMeasurementService;
    /// <summary>
    /// Timing for the current program switch; each new switch disposes the previous sensor before
    /// starting another.
    /// </summary>
    private IPerformanceSensor? _programChangeSensor;

    [BindableProperty(typeof(ICommand))]
    public static readonly BindableProperty ProgramChangedCommandProperty;

    [BindableProperty(typeof(ICommand))]
    public static readonly BindableProperty NotificationClickedCommandProperty;

    [BindableProperty(
        typeof(HearingAidProgram),
        OnPropertyChanged = "OnSelectedProgramChanged",
        BindingMode = BindingMode.TwoWay
    )]
    public static readonly BindableProperty SelectedProgramProperty;

    [BindableProperty(typeof(IReadOnlyList<HearingAidProgram>), OnPropertyChanged = "OnProgramsChanged")]
    public static readonly BindableProperty ProgramsProperty;

    [BindableProperty(typeof(bool))]
    public static readonly BindableProperty IsNotificationVisibleProperty;

    [BindableProperty(typeof(bool), OnPropertyChanged = "OnIsProgramPickerVisiblePropertyChanged")]
    public static readonly BindableProperty IsProgramPickerVisibleProperty;

    /// <summary>
    /// The program whose name is on screen; during the debounce window it runs ahead of
    /// SelectedProgram, and arrow navigation steps from it so repeated taps keep moving.
    /// </summary>
    [ReactiveUI.Fody.Helpers.Reactive]
    public HearingAidProgram? CurrentlyDisplayedProgram { get; set; }

    /// <summary>
    /// True while the picker is hidden; feeds the arrow commands' can-execute stream.
    /// </summary>
    [ReactiveUI.Fody.Helpers.Reactive]
    private bool IgnoreInteractions { get; set; }

    /// <summary>
    /// Each SelectItem call cancels the previous delay, so among quick successive taps only the
    /// last choice is sent.
    /// </summary>
    private CancellationTokenSource? _debounceTokenSource = null;
    /// <summary>
    /// Non-null only while a popup is open; the popup's close callback clears it, and
    /// OpenPickerPopup refuses to open a second one.
    /// </summary>
    private ProgramPickerPopup? _pickerPopup;

    private ProgramPicker(IPerformanceMeasurementService performanceMeasurementService)
    {
        _performanceMeasurementService = performanceMeasurementService;

        // Enables the arrow commands only when Programs has items and the picker is visible, e.g.
        // an empty list or IgnoreInteractions true gives false.
        var canExecuteArrowationCommands = this.WhenAnyValue(
                x => x.Programs,
                x => x.IgnoreInteractions
            )
            .Select(p => !p.Item1.IsNullOrEmpty() && !p.Item2);

        // Must run before the button fields below are used, since it creates them.
        InitializeComponent();

        LeftArrowButton.Command = ReactiveCommand.Create(
            SelectLeftItem,
            canExecuteArrowationCommands
        );
        RightArrowButton.Command = ReactiveCommand.Create(
            SelectRightItem,
            canExecuteArrowationCommands
        );
        DownArrowButton.Command = ReactiveCommand.CreateFromTask(
            OpenPickerPopup,
            canExecuteArrowationCommands
        );

        // Swiping left reuses the right arrow's command (next program) and swiping right the left
        // arrow's, so both share the same can-execute rules.
        GestureRecognizers.Add(
            new SwipeGestureRecognizer
            {
                Command = RightArrowButton.Command,
                Direction = SwipeDirection.Left,
            }
        );

        GestureRecognizers.Add(
            new SwipeGestureRecognizer
            {
                Command = LeftArrowButton.Command,
                Direction = SwipeDirection.Right,
            }
        );
    }

    /// <summary>
    /// Parameterless constructor for XAML use; resolves the measurement service from the current
    /// application.
    /// </summary>
    public ProgramPicker()
        : this(Application.Current.ResolveService<IPerformanceMeasurementService>()) { }

    private void SelectLeftItem()
    {
        // Measurement starts even when no previous program exists and nothing changes.
        StartProgramChangePerformanceMeasurement();
        if (
            !Programs.IsNullOrEmpty()
            && CurrentlyDisplayedProgram is not null
            && Programs.TryGetPreviousProgram(CurrentlyDisplayedProgram, out var newSelectedItem)
        )
        {
            // Not awaited, so the command returns at once while the debounce delay runs on.
            SelectItem(newSelectedItem).ConfigureAwait(false);
        }
    }

    private void SelectRightItem()
    {
        StartProgramChangePerformanceMeasurement();
        if (
            !Programs.IsNullOrEmpty()
            && CurrentlyDisplayedProgram is not null
            && Programs.TryGetNextProgram(CurrentlyDisplayedProgram, out var newSelectedItem)
        )
        {
            SelectItem(newSelectedItem).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Updates the display immediately, then waits 500 ms before sending the program; if another
    /// call cancels the token meanwhile, Task.Delay throws and the empty catch ends this call
    /// without sending. Example: three taps within 500 ms send only the third program.
    /// </summary>
    private async Task SelectItem(HearingAidProgram? program)
    {
        CurrentlyDisplayedProgram = program;
        ApplySelectedItem(program, true);

        _debounceTokenSource?.Cancel();
        _debounceTokenSource = new CancellationTokenSource();
        try
        {
            await Task.Delay(500, _debounceTokenSource.Token);
            if (ProgramChangedCommand?.CanExecute(program) is true)
            {
                ProgramChangedCommand?.Execute(program);
            }
        }
        catch { }
    }

    /// <summary>
    /// Resyncs the display to a new SelectedProgram: same Id as before or no programs means nothing
    /// to do; an Id missing from the list falls back to the first program; animation runs only when
    /// the displayed text actually changes.
    /// </summary>
    private void ReapplySelectedItemOrApplyDefault(
        HearingAidProgram newSelectedItem,
        HearingAidProgram? oldSelectedItem
    )
    {
        if (Programs.IsNullOrEmpty() || newSelectedItem?.Id == oldSelectedItem?.Id)
        {
            return;
        }

        // Matches by Id; SingleOrDefault throws if two programs share the requested Id.
        var item = Programs.SingleOrDefault(x => x.Id == newSelectedItem?.Id);

        if (item is null)
        {
            var firstItem = Programs[0];
            ApplySelectedItem(firstItem, firstItem.Name != ProgramName.Text);
            return;
        }

        ApplySelectedItem(item, newSelectedItem?.Name != ProgramName.Text);
    }

    /// <summary>
    /// Three paths: animated swap, instant swap, or clearing the label when there is no list or no
    /// program.
    /// </summary>
    private void ApplySelectedItem(HearingAidProgram? newSelectedItem, bool withAnimation)
    {
        if (!Programs.IsNullOrEmpty() && newSelectedItem is not null)
        {
            if (withAnimation)
            {
                // Slides the label down by its own height, and its finished callback swaps the
                // text while it is out of view; the slide-in then returns it to offset 0.
                var slideOutAnimation = new Animation(
                    v => ProgramName.TranslationY = v,
                    ProgramName.TranslationY,
                    ProgramName.Height,
                    Easing.SinIn,
                    () => ProgramName.Text = newSelectedItem.Name
                );
                var slideInAnimation = new Animation(
                    v => ProgramName.TranslationY = v,
                    ProgramName.TranslationY,
                    0,
                    Easing.SinOut
                );

                var programNameAnimation = new Animation();
                // Each half takes 150 ms of the 300 ms total.
                programNameAnimation.Add(0, 0.5, slideOutAnimation);
                programNameAnimation.Add(0.5, 1, slideInAnimation);

                // Aborting by name first lets a rapid second switch restart from the label's
                // current offset instead of running two animations at once.
                ProgramName.AbortAnimation("ProgramNameAnimation");
                programNameAnimation.Commit(
                    ProgramName,
                    "ProgramNameAnimation",
                    DeviceDisplay.MainDisplayInfo.GetAnimationRate(),
                    ProgramSwitchAnimationDuration
                );
            }
            else
            {
                ProgramName.AbortAnimation("ProgramNameAnimation");
                ProgramName.TranslationY = 0;
                ProgramName.Text = newSelectedItem.Name;
            }
        }
        else
        {
            ProgramName.AbortAnimation("ProgramNameAnimation");
            ProgramName.TranslationY = 0;
            ProgramName.Text = string.Empty;
        }
    }

    /// <summary>
    /// The sensor starts before the guard and is handed to the popup.
    /// </summary>
    private async Task OpenPickerPopup()
    {
        var sensor = _performanceMeasurementService?.StartMeasurement(
            "UX.RemoteControl.ProgramPicker.DisplayList"
        );
        if (
            Programs.IsNullOrEmpty()
            || SelectedProgram is null
            || _pickerPopup is not null
        )
            return;

        _pickerPopup = new ProgramPickerPopup(
            Programs,
            SelectedProgram,
            OnProgramSelectedAction,
            () => _pickerPopup = null,
            sensor
        );
        await MopupService.Instance.PushAsync(_pickerPopup).ConfigureAwait(false);
    }

    /// <summary>
    /// Picking the already selected program ends the timing without a command; otherwise the
    /// command runs directly, without the arrows' debounce.
    /// </summary>
    private void OnProgramSelectedAction(HearingAidProgram selectedItem)
    {
        StartProgramChangePerformanceMeasurement();
        if (selectedItem.Id == SelectedProgram?.Id)
        {
            _programChangeSensor?.Dispose();
            return;
        }
        ProgramChangedCommand?.Execute(selectedItem);
    }

    private static void OnIsProgramPickerVisiblePropertyChanged(
        BindableObject bindable,
        object oldValue,
        object newValue
    )
    {
        // Dispatches to the instance only when the new value is a bool.
        if (bindable is ProgramPicker programPicker && newValue is bool isVisible && newValue != oldValue)
            programPicker.SetVisibility(isVisible);
    }

    private void SetVisibility(bool isVisible)
    {
        // Set before animating so the arrow commands are disabled as soon as hiding starts.
        IgnoreInteractions = !isVisible;
        if (isVisible)
        {
            AnimateVisibility(1, 0, 0, 0, 0);
        }
        else
        {
            // Hidden state: transparent, name pushed down by its own height, left arrow 20 left,
            // right arrow 20 right, down arrow 20 down.
            AnimateVisibility(0, ProgramName.Height, -20, 20, 20);
        }
    }

    private void AnimateVisibility(
        double newOpacity,
        double newProgramNameTranslationY,
        double newLeftArrowTranslationX,
        double newRightArrowTranslationX,
        double newDownArrowTranslationY
    )
    {
        // Start values are read from the current properties, so an interrupted animation continues
        // from where it stopped; one opacity start, taken from ProgramName, drives all elements.
        var opacityAnimationParameters = CalculateAnimationParameters(
            ProgramName.Opacity,
            newOpacity
        );
        var programNameAnimationParameters = CalculateAnimationParameters(
            ProgramName.TranslationY,
            newProgramNameTranslationY
        );
        var leftArrowAnimationParameters = CalculateAnimationParameters(
            LeftArrowButton.TranslationX,
            newLeftArrowTranslationX
        );
        var rightArrowAnimationParameters = CalculateAnimationParameters(
            RightArrowButton.TranslationX,
            newRightArrowTranslationX
        );
        var downArrowAnimationParameters = CalculateAnimationParameters(
            DownArrowButton.TranslationY,
            newDownArrowTranslationY
        );

        var arrowAnimation = new Animation(progress =>
        {
            LeftArrowButton.Opacity = CalculateAnimationStep(progress, opacityAnimationParameters);
            LeftArrowButton.TranslationX = CalculateAnimationStep(
                progress,
                leftArrowAnimationParameters
            );

            RightArrowButton.Opacity = CalculateAnimationStep(progress, opacityAnimationParameters);
            RightArrowButton.TranslationX = CalculateAnimationStep(
                progress,
                rightArrowAnimationParameters
            );

            DownArrowButton.Opacity = CalculateAnimationStep(progress, opacityAnimationParameters);
            DownArrowButton.TranslationY = CalculateAnimationStep(
                progress,
                downArrowAnimationParameters
            );
        });

        var programNameAnimation = new Animation(progress =>
        {
            ProgramTitle.Opacity = CalculateAnimationStep(progress, opacityAnimationParameters);
            ProgramName.Opacity = CalculateAnimationStep(progress, opacityAnimationParameters);
            ProgramName.TranslationY = CalculateAnimationStep(
                progress,
                programNameAnimationParameters
            );
        });

        var translationAnimation = new Animation();
        translationAnimation.Add(0, 1, arrowAnimation);
        // The name and title finish within the first 60% (150 ms of 250), while the arrows use the
        // full duration.
        translationAnimation.Add(0, 0.6, programNameAnimation);

        this.AbortAnimation("VisibilityAnimation");
        translationAnimation.Commit(
            this,
            "VisibilityAnimation",
            DeviceDisplay.MainDisplayInfo.GetAnimationRate(),
            VisibilityAnimationDuration
        );
    }

    private void StartProgramChangePerformanceMeasurement()
    {
        _programChangeSensor?.Dispose();
        // Uses Guid.Empty as the identifier passed to StartOrContinueMeasurement.
        _programChangeSensor = _performanceMeasurementService?.StartOrContinueMeasurement(
            "UX.RemoteControl.ProgramPicker.SwitchProgram", Guid.Empty
        );
    }

    private static (double Value, double Difference) CalculateAnimationParameters(double value, double newValue) =>
        (value, newValue - value);

    /// <summary>
    /// Linear interpolation: start 0.4, target 1 gives difference 0.6, and progress 0.5 yields 0.4
    /// + 0.3 = 0.7.
    /// </summary>
    private static double CalculateAnimationStep(
        double progress,
        (double Value, double Difference) animationParameters
    ) => animationParameters.Value + (progress * animationParameters.Difference);

    private static void OnSelectedProgramChanged(
        BindableObject bindable,
        object oldValue,
        object newValue
    )
    {
        // A null new value is ignored, leaving the current display unchanged.
        if (bindable is ProgramPicker programPicker && newValue is HearingAidProgram newSelectedItem)
        {
            // Navigation resumes from the confirmed selection.
            programPicker.CurrentlyDisplayedProgram = newSelectedItem;
            programPicker.ReapplySelectedItemOrApplyDefault(
                newSelectedItem,
                oldValue as HearingAidProgram
            );
            // An outside selection change closes any open popup.
            programPicker._pickerPopup?.ClosePopupCommand.Execute(null);
        }
    }

    private static void OnProgramsChanged(
        BindableObject bindable,
        object oldValue,
        object newValue
    )
    {
        if (bindable is not ProgramPicker programPicker || newValue is not IReadOnlyList<HearingAidProgram>)
            return;

        programPicker.RefreshProgramList();
    }

    private void RefreshProgramList()
    {
        // Arrows are shown only for two or more programs; with one program they are hidden.
        var hasMoreThanOneOption = Programs is { Count: > 1 };
        LeftArrowButton.IsVisible = hasMoreThanOneOption;
        DownArrowButton.IsVisible = hasMoreThanOneOption;
        RightArrowButton.IsVisible = hasMoreThanOneOption;
        if (!Programs.IsNullOrEmpty())
        {
            // An open popup gets the new list and selection; an empty or null list closes it
            // instead.
            _pickerPopup?.ApplyNewPrograms(Programs, SelectedProgram);
        }
        else
        {
            _pickerPopup?.ClosePopupCommand.Execute(null);
        }
    }
}
