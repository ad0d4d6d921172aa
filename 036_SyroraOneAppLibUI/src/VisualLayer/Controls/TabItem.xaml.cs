/*
 * Switches a tab between selected and unselected and between pressed and unpressed visual states.
 * Touch events arrive through OnTabItemTouched: a press shows the pressed look, a cancel restores
 * the unpressed look, and a release plays a short ripple animation first. Changing IsSelected
 * reapplies the unpressed state for the new selection.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Syrora.OneApp.Lib.UI.VisualLayer.Touch;
using Bindables.Maui;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

public sealed partial class TabItem : ContentView
{
    /// <summary>
    /// State names combine the press with IsSelected, so pressing an unselected tab gives
    /// "PressedNormal" and releasing a selected one gives "Selected".
    /// </summary>
    private string PressedState => IsSelected ? "PressedSelected" : "PressedNormal";
    private string UnpressedState => IsSelected ? "Selected" : "Normal";

    /// <summary>
    /// A change here calls OnIsSelectedChanged, which refreshes the visual state so the tab matches
    /// its new selection.
    /// </summary>
    [BindableProperty(typeof(bool), OnPropertyChanged = nameof(OnIsSelectedChanged))]
    public static readonly BindableProperty IsSelectedProperty;

    [BindableProperty(typeof(string))]
    public static readonly BindableProperty TextProperty;

    [BindableProperty(typeof(ImageSource))]
    public static readonly BindableProperty IconSourceProperty;

    [BindableProperty(typeof(string))]
    public static readonly BindableProperty BadgeTextProperty;

    public TabItem() => InitializeComponent();

    private static void OnIsSelectedChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is TabItem tabItem && newValue is bool isSelected)
        {
            tabItem.SelectionChanged();
        }
    }

    private void SelectionChanged() => GoToUnpressedState();

    public void OnTabItemTouched(TouchedEventArgs e)
    {
        // A selected tab ignores presses and never shows a pressed state, but its releases still
        // play the animation.
        if (IsSelected && e.TouchType is TouchType.Pressed)
        {
            return;
        }

        // Touch types other than pressed, released or cancelled map to an empty action, so nothing
        // changes.
        Action newState = e.TouchType switch
        {
            TouchType.Pressed => GoToPressedState,
            TouchType.Released => GoToUnpressedStateWithAnimation,
            TouchType.Cancelled => GoToUnpressedState,
            _ => () => { }
        };

        newState();
    }

    private void GoToUnpressedState()
    {
        VisualStateManager.GoToState(this, UnpressedState);
    }

    private void GoToPressedState()
    {
        VisualStateManager.GoToState(this, PressedState);
    }

    private void GoToUnpressedStateWithAnimation()
    {
        const uint animationDurationMilliseconds = 200;
        // A 16 ms frame interval gives about 12 frames over the 200 ms animation.
        const uint rate = 16;

        var animation = PrepareAnimation();
        // The tab returns to its unpressed state only in the finished callback, after the ripple
        // ends.
        animation.Commit(this, $"RippleAnimation", rate: rate, length: animationDurationMilliseconds, finished: (d, b) => GoToUnpressedState());
    }

    private Animation PrepareAnimation()
    {
        var animation = new Animation();

        var scaleAnimation = new Animation(d => PressedIconBackgroundRipple.Scale = d, 1.0, 1.1);
        var strokeAnimation = new Animation(d => PressedIconBackgroundRipple.StrokeThickness = d, 2, 4);
        var selectedScaleAnimation = new Animation(d => SelectedIconBackground.Scale = d, 1.0, 1.05);

        var scaleBackAnimation = new Animation(d => PressedIconBackgroundRipple.Scale = d, 1.1, 1.0);
        var strokeBackAnimation = new Animation(d => PressedIconBackgroundRipple.StrokeThickness = d, 4, 2);
        var selectedScaleBackAnimation = new Animation(d => SelectedIconBackground.Scale = d, 1.05, 1.0);

        // Fractions of 200 ms: for the first 100 ms both backgrounds grow. The selected background
        // shrinks back from 100 to 200 ms. The ripple stays enlarged until 160 ms, then shrinks
        // back over the last 40 ms.
        animation.Add(0.0, 0.5, scaleAnimation);
        animation.Add(0.0, 0.5, strokeAnimation);
        animation.Add(0.0, 0.5, selectedScaleAnimation);
        animation.Add(0.5, 1.0, selectedScaleBackAnimation);
        animation.Add(0.8, 1.0, scaleBackAnimation);
        animation.Add(0.8, 1.0, strokeBackAnimation);

        return animation;
    }
}
