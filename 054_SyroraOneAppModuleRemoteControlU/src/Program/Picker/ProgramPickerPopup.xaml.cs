using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.RemoteControl.UI.Program.Picker;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Mopups.Animations.Base;
using Mopups.Services;
using ReactiveUI;
using ReactiveUI.Maui;
using Microsoft.Maui.Dispatching;

namespace Syrora.OneApp.Module.RemoteControl.UI.Program.Picker;

/// <summary>
///     Popup for Program Picker.
/// </summary>
public sealed partial class ProgramPickerPopup : ReactivePopupPage<ReactiveObject>
{
    /// <summary>Opacity of a program row before the appearing animation fades it in.</summary>
    public const double UnchosenProgramOpacity = 0;

    #region Fields
    private const uint OpenCloseAnimationDuration = 600;

    // In opening animation: From halfway until end.
    private const double FrameAppearingAnimationEndPoint = 0.5;

    // In opening animation: From 70% until end.
    private const double ArrowButtonAppearingAnimationStartPoint = 0.7;

    // Using closing animation: From halfway until end.
    private const double FrameDisappearingAnimationStartPoint = 0.5;

    // Using closing animation: From 30% until end.
    private const double ArrowButtonDisappearingAnimationEndPoint = 0.3;

    // Determines Y-placement of popup frame before appearing animation.
    // Will be adjusted for this signature-specific Popup Frame.
    private const double OpenCloseAnimationTranslationYBasicOffset = -20;

    // Used when closing the Popup. 
    private const double OpenCloseAnimationArrowTranslationY = 10;

    private readonly Action _onPopupClosingAction;

    private readonly IPerformanceSensor _displayListSensor;

    // Use when animating popup opening/closing.
    // Determines Y-placement of popup frame before appearing animation.
    // Default is OpenCloseAnimationTranslationYBasicOffset,
    // but it will be adjusted in the constructor for this signature-specific Popup Frame.
    private readonly double _frameYAnimationOffset;

    // Defines row height for programs list
    // based on ProgramSelectionPopup_ProgramHeight resource value.
    private readonly double _labelRowHeight;

    // Use to know that the list of programs is appearing on screen,
    // so we can animate new programs appearing after being replaced.
    private bool _isAppearingAnimationEnded;

    // Stores all UI items in order to handle animation over items list,
    // and their state
    private ProgramPickerPopupUiItems? _items;
    #endregion fields

    #region ProgramPickerPopup

    public ProgramPickerPopup(IReadOnlyList<HearingAidProgram> programs, HearingAidProgram selectedProgram,
        Action<HearingAidProgram> onProgramSelectedAction, Action onPopupClosingAction, IPerformanceSensor? displayListSensor = null)
    {
        InitializeComponent();
        
        _onPopupClosingAction = onPopupClosingAction;
        _displayListSensor = displayListSensor;
        
        // Row height is read once, so every item set later through SetItems gets the same height.
        _labelRowHeight = (double)Application.Current.GetResource<double>("ProgramSelectionPopup_ProgramHeight");

        Animation = new ProgramPickerPopupAnimation();
        _frameYAnimationOffset = OpenCloseAnimationTranslationYBasicOffset;

        // If we don't have space above popup start position, translate Y by the amount we can
        //  in order to fit popup frame as much as possible.
        if (PopupFrame.Margin.Top < Math.Abs(OpenCloseAnimationTranslationYBasicOffset))
        {
            // Margin.Top is below the 20 unit basic offset, so the slide is limited to the space
            // available. A top margin of 8 gives an offset of -8 instead of -20.
            _frameYAnimationOffset = -PopupFrame.Margin.Top;
        }

        // The selection is forwarded before the close is requested, so the caller receives the
        // program while the popup is still on screen.
        ProgramSelectedCommand = ReactiveCommand.Create<ProgramPickerPopupItemUiModel>(parameter =>
        {
            // Forward program selection
            onProgramSelectedAction(parameter.PickerItem);

            // Close current popup
            ClosePopupCommand.Execute(null);
        });
        // Tapping the arrow closes the popup the same way a selection does, through the Mopups
        // stack.
        DownArrowButton.Command = ClosePopupCommand;


        var newItems = ProgramPickerPopupUiItems.Create(programs, selectedProgram);
        SetItems(newItems);
    }
    #endregion ProgramPickerPopup

    #region Properties

    public ICommand ProgramSelectedCommand { get; }

    #endregion Properties

    #region Commands

    public ICommand ClosePopupCommand =>
        new Command(() =>
        {
            Dispatcher.DispatchAsync(async () =>
            {
                await MopupService.Instance.PopAsync();
            });
        });

    #endregion Commands

    #region Methods
    /// <summary>
    /// The base is called first, then the opening animation plays. Because the method is async
    /// void, callers do not wait for the animation to finish.
    /// </summary>
    protected override async void OnAppearing()
    {
        base.OnAppearing();

        await RunAppearingAnimationAsync();
    }

    /// <summary>
    /// The closing callback runs only after the disappearing animation has been awaited, about 600
    /// ms after the popup starts to disappear.
    /// </summary>
    protected override async void OnDisappearing()
    {
        base.OnDisappearing();

        await RunDisappearingAnimationAsync();

        _onPopupClosingAction.Invoke();
    }

    protected override Task OnAppearingAnimationBeginAsync()
    {
        // Records the start of the appearing animation. Nothing is recorded when no sensor was
        // passed.
        _displayListSensor?.RecordStep("Popup appearing animation started", SensorExecutionMode.Sequential);
        return base.OnAppearingAnimationBeginAsync();
    }

    protected override void OnAppearingAnimationEnd()
    {
        base.OnAppearingAnimationEnd();

        // From here on, SetItems animates list height and new items itself. Before this point,
        // RunAppearingAnimationAsync fades the items in as part of the opening animation.
        _isAppearingAnimationEnded = true;

        // The measurement ends when the appearing animation ends, not when the list is bound.
        _displayListSensor?.Finish();
    }

    /// <summary>
    /// Can be called while the popup is open. The list then grows or shrinks to the new count
    /// instead of jumping.
    /// </summary>
    public void ApplyNewPrograms(IReadOnlyList<HearingAidProgram> newPrograms, HearingAidProgram selectedProgram)
    {
        var newItems = ProgramPickerPopupUiItems.Create(newPrograms, selectedProgram);
        SetItems(newItems);
    }
    #endregion Methods

    #region Animation

    /// <summary>
    ///     Running appearing animation
    /// </summary>
    internal async Task RunAppearingAnimationAsync()
    {
        // Set programs list height.
        ProgramsList.HeightRequest = GetProgramsListContentHeight();

        // Create animation container
        var animationContainer = new Animation();

        //Set Frame Animation
        animationContainer.Add(0, FrameAppearingAnimationEndPoint,
            new Animation(v => PopupFrame.Opacity = v, 0, 1)
        );
        
        // Animate the Popup to Appear
        animationContainer.Add(0, FrameAppearingAnimationEndPoint,
            new Animation(v => PopupFrame.TranslationY = v, _frameYAnimationOffset, 0));
        
        // Animate the Down Arrow Button to Appear
        animationContainer.Add(ArrowButtonAppearingAnimationStartPoint, 1,
            new Animation(v => DownArrowButton.Opacity = v, 0, 1)
        );
        // The arrow starts 10 units below its final place and rises during the last 30% of the
        // opening animation.
        animationContainer.Add(ArrowButtonAppearingAnimationStartPoint, 1,
            new Animation(v => DownArrowButton.TranslationY = v, OpenCloseAnimationArrowTranslationY, 0));
        
        // Animate programs
        if (_items != null)
        {
            for (var i = 0; i < _items.Count; i++)
            {
                var itemToAnimate = _items[i];
                // Items share the half of the timeline after the frame has faded in. With 4 items
                // p = 0.125, so item 0 fades in over 0.5–0.625 and item 3 over 0.875–1.0, which is
                // 75 ms each of the 600 ms.
                var p = (1 - FrameAppearingAnimationEndPoint) / _items.Count;

                // Animate item's Opacity from 0 to 1
                // Each item gets its index proportion of the animation
                animationContainer.Add(
                    beginAt: p * i + FrameAppearingAnimationEndPoint,
                    finishAt: FrameAppearingAnimationEndPoint + p * (i + 1),
                    animation: new Animation(v => itemToAnimate.Opacity = v, 0, 1));
            }
        }

        // Commit animation
        animationContainer.Commit(this, nameof(RunAppearingAnimationAsync), length: OpenCloseAnimationDuration,
            easing: Easing.SinInOut);

        // Wait for animation to finish
        await Task.Delay(600);
    }

    /// <summary>
    ///     Running disappearing animation
    /// </summary>
    internal async Task RunDisappearingAnimationAsync()
    {
        // Create animation container
        var animationContainer = new Animation();

        //Set Frame Animation
        animationContainer.Add(FrameDisappearingAnimationStartPoint, 1,
            new Animation(v => PopupFrame.Opacity = v, 1, 0)
        );
        
        // Animate the Popup to Disappear
        animationContainer.Add(FrameDisappearingAnimationStartPoint, 1,
            new Animation(v => PopupFrame.TranslationY = v, 0, _frameYAnimationOffset));
        
        // Animate the Down Arrow Button to Disappear
        animationContainer.Add(0, ArrowButtonDisappearingAnimationEndPoint,
            new Animation(v => DownArrowButton.Opacity = v, 1, 0)
        );
        // When closing, the arrow sinks by the same 10 units during the first 30% of the timeline,
        // before the frame starts to fade out.
        animationContainer.Add(0, ArrowButtonDisappearingAnimationEndPoint,
            new Animation(v => DownArrowButton.TranslationY = v, 0, OpenCloseAnimationArrowTranslationY));
        
        // Animate programs
        if (_items != null)
        {
            for (var i = _items.Count - 1; i >= 0; i--)
            {
                var itemToAnimate = _items[i];
                var p = (1 - FrameDisappearingAnimationStartPoint) / _items.Count;

                // Animate item's Opacity from 1 to 0
                // Each item gets its index proportion of the animation
                animationContainer.Add(
                    beginAt: FrameDisappearingAnimationStartPoint - i * p,
                    finishAt: FrameDisappearingAnimationStartPoint - (i - 1) * p,
                    animation: new Animation(v => itemToAnimate.Opacity = v, 1, 0));
            }
        }

        // Commit animation
        animationContainer.Commit(this, nameof(RunAppearingAnimationAsync), length: OpenCloseAnimationDuration,
            easing: Easing.SinInOut);

        // Wait for animation to finish
        await Task.Delay(600);
    }
    #endregion Animation

    #region Helpers
    private void SetItems(ProgramPickerPopupUiItems newItems)
    {
        // _items must be assigned before the height is computed and before the animations read it.
        _items = newItems;

        ProgramsList.ItemsSource = _items;

        foreach (var item in _items)
        {
            // Each row binds its height to this value in the item template, so it is set before
            // the rows are laid out.
            item.HeightRequest = _labelRowHeight;
        }

        // Before the appearing animation ends, new items are only bound. The opening animation
        // fades them in.
        if (_isAppearingAnimationEnded)
        {
            AnimateNewItemsAppearance();
        }
    }

    private void AnimateNewItemsAppearance()
    {
        // Get programs list new height based on the amount of the items
        var newProgramsListHeight = GetProgramsListContentHeight();

        // Animates from the height currently laid out to count × row height. It runs over 250 ms
        // with a 16 ms tick.
        ProgramsList.Animate(
            name: nameof(SetItems) + "_" + nameof(ProgramsList.HeightRequest),
            callback: y => ProgramsList.HeightRequest = y,
            start: ProgramsList.Height,
            end: newProgramsListHeight,
            rate: 16u,
            length: 250u
        );

        foreach (var item in _items)
        {
            // Rows that are already fully opaque keep their state, so only rows below full opacity
            // fade in.
            if (item.Opacity >= 1)
            {
                continue;
            }

            // The animation name is unique per program Id, so several rows can fade in at the same
            // time without sharing one animation handle.
            var id = "ItemAppearingAnimation_" + item.PickerItem.Id;

            new Animation(@as => item.Opacity = @as, 0, 1)
                .Commit(this, id, length: OpenCloseAnimationDuration, easing: Easing.SinInOut);
        }
    }

    /// <summary>
    /// Yields 0 when no items are set; otherwise row height times count, e.g. 48 × 4 items = 192.
    /// </summary>
    private double GetProgramsListContentHeight() => _labelRowHeight * _items?.Count ?? 0;
    #endregion Helpers
}
