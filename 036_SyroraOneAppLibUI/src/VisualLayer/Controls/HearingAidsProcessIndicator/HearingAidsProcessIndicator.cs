/*
 * Draws a centred name over two progress bars and redraws every part whenever any of the five
 * bindable properties changes. Each property's change callback goes to OnChanged, which calls
 * Update; Update sets the name and passes each side's state and percent to Show, which fills and
 * dims that side's bar. The control keeps no state beyond its three child views, and every update
 * rewrites all of them from the current property values, so the order in which a binding sets the
 * properties does not change the result.
 */
using Bindables.Maui;
using Microsoft.Maui.Controls;
using Syrora.OneApp.Lib.UI.Core.VisualLayer.HearingAidsProcessIndicator;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls.HearingAidsProcessIndicator;

/// <summary>
/// The pairing/recovery progress of the left and right hearing aid: the aids' name over one
/// progress bar per side (progress in percent). A side that succeeded shows full, a failed side
/// is dimmed, a side not started shows empty.
/// </summary>
public sealed partial class HearingAidsProcessIndicator : ContentView
{
    private readonly Label _name = new() { HorizontalTextAlignment = TextAlignment.Center };
    private readonly ProgressBar _left = new();
    private readonly ProgressBar _right = new();

    [BindableProperty(typeof(string), OnPropertyChanged = nameof(OnChanged))]
    public static readonly BindableProperty HearingAidsNameProperty;

    [BindableProperty(typeof(int), OnPropertyChanged = nameof(OnChanged))]
    public static readonly BindableProperty LeftHearingAidProgressProperty;

    [BindableProperty(typeof(int), OnPropertyChanged = nameof(OnChanged))]
    public static readonly BindableProperty RightHearingAidProgressProperty;

    [BindableProperty(typeof(HearingAidProcessIndicatorState), OnPropertyChanged = nameof(OnChanged))]
    public static readonly BindableProperty LeftHearingAidStateProperty;

    [BindableProperty(typeof(HearingAidProcessIndicatorState), OnPropertyChanged = nameof(OnChanged))]
    public static readonly BindableProperty RightHearingAidStateProperty;

    public HearingAidsProcessIndicator()
    {
        // Two equal star columns, one per side; row 0 holds the name and row 1 the two bars.
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Star)),
            RowDefinitions = new RowDefinitionCollection(new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto)),
            ColumnSpacing = 16,
            RowSpacing = 8
        };
        grid.Children.Add(_name);
        // Spanning both columns lets the centred name sit over the middle of the pair of bars.
        Grid.SetColumnSpan((BindableObject)_name, 2);
        grid.Children.Add(_left);
        Grid.SetRow((BindableObject)_left, 1);
        grid.Children.Add(_right);
        Grid.SetRow((BindableObject)_right, 1);
        Grid.SetColumn((BindableObject)_right, 1);
        Content = grid;
    }

    /// <summary>
    /// One callback serves all five properties: any change redraws both sides and the name, not
    /// just the part that changed.
    /// </summary>
    private static void OnChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is HearingAidsProcessIndicator indicator)
        {
            indicator.Update();
        }
    }

    private void Update()
    {
        _name.Text = HearingAidsName;
        Show(_left, LeftHearingAidState, LeftHearingAidProgress);
        Show(_right, RightHearingAidState, RightHearingAidProgress);
    }

    private static void Show(ProgressBar bar, HearingAidProcessIndicatorState state, int progress)
    {
        // Success forces a full bar and None an empty one whatever the percent says; any other
        // state shows the percent clamped to 0..100 and scaled to 0..1, e.g. 42 gives 0.42, 150
        // gives 1.0 and -5 gives 0.
        bar.Progress = state switch
        {
            HearingAidProcessIndicatorState.Success => 1d,
            HearingAidProcessIndicatorState.None => 0d,
            _ => Math.Clamp(progress, 0, 100) / 100d
        };
        // Failed only dims the bar; its fill still follows the clamped percent, and every other
        // state restores full opacity.
        bar.Opacity = state is HearingAidProcessIndicatorState.Failed ? 0.4 : 1d;
    }
}
