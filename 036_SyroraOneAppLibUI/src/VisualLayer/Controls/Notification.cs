/*
 * Renders a rounded badge whose label shows a count or short text, and hides the badge whenever
 * that text is empty. A string display value that parses as an integer is capped for display,
 * while other strings pass through unchanged, and every change refreshes visibility. Visibility
 * combines the control's own IsVisible bindable property with the label's text and is written to
 * base.IsVisible, so the badge stays hidden while either says no. Setting a command attaches a tap
 * recognizer on demand, and each size change reshapes the border into a pill.
 */
using Microsoft.Maui.Controls.Shapes;
using Syrora.OneApp.Lib.UI.VisualLayer.DarkModeSupport;
using System.Windows.Input;
using Bindables.Maui;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

public sealed partial class Notification : Border
{
    private const bool DefaultFontScalingEnabled = true;
    private const bool DefaultIsVisible = true;
    /// <summary>
    /// Integers below this show nothing, which hides the badge; integers above MaximumValue show as
    /// MaximumValue followed by a plus sign.
    /// </summary>
    private const int MinimumValue = 1;
    private const int MaximumValue = 9;

    [BindableProperty(typeof(string), OnPropertyChanged = nameof(OnDisplayValueChanged))]
    public static readonly BindableProperty DisplayValueProperty;
    
    private TapGestureRecognizer? TapRecognizer { get; set; }
    private Label LabelText { get; } = CreateLabel();

    [BindableProperty(typeof(ICommand), OnPropertyChanged = nameof(OnCommandPropertyChanged))]
    public static readonly BindableProperty CommandProperty;
    
    [BindableProperty(typeof(bool), DefaultValueField = nameof(DefaultFontScalingEnabled), OnPropertyChanged = nameof(OnFontScalingEnabledChanged))]
    public static readonly BindableProperty FontAutoScalingEnabledProperty;
    
    [BindableProperty(typeof(bool), OnPropertyChanged = nameof(OnIsVisiblePropertyChanged), DefaultValueField = nameof(DefaultIsVisible))]
    public static readonly BindableProperty IsVisibleProperty;

    public Notification()
    {
        SetVisualParameters();
        this.Content = LabelText;
        this.SizeChanged += OnSizeChanged;
        // Runs after the label is installed; the label text is empty until a display value
        // arrives, so the badge starts hidden.
        RefreshVisibility();
    }

    private void SetVisualParameters()
    {
        
        this.MinimumWidthRequest = 24;
        this.MinimumHeightRequest = 24;
        this.Padding = new Thickness(8.0d, 0d);
        this.VerticalOptions = LayoutOptions.Center;
        this.SetAppThemeBackgroundColor(darkResource: "Error_03_Dark_Color", lightResource: "Error_03_Light_Color");
    }

    private void OnSizeChanged(object? sender, EventArgs e)
    {
        // Half the height gives fully round ends, so a height of 24 yields radius 12; recomputing
        // on every resize keeps the shape matched to the current height.
        this.StrokeShape = new RoundRectangle() { CornerRadius = (float)this.Height / 2.0d };
    }

    private static Label CreateLabel()
    {
        var labelControl = new Label
        {
            AutomationId = "Controls_Notification_Value_Label",
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            Style = Application.Current.GetResource<Style>("Text_Label_Strong")
        };

        labelControl.SetAppThemeTextColor(darkResource: "Theme_06_Dark_Color", lightResource: "Theme_06_Light_Color");
        
        return labelControl;
    }

    private static void OnCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if(bindable is not Notification self)
        {
            return;
        }

        if(newValue is ICommand command)
        {
            // The recognizer is created once and then reused, so later command changes only swap
            // its Command.
            if(self is {TapRecognizer: null})
            {
                self.TapRecognizer = new TapGestureRecognizer();
                self.GestureRecognizers.Add(self.TapRecognizer);
            }

            self.TapRecognizer.Command = command;
        }
        else
        {
            // A value that is not a command, such as null, drops the recognizer so taps stop
            // firing; the next command builds a new one.
            self.GestureRecognizers.Remove(self.TapRecognizer);
            self.TapRecognizer = null;
        }
    }
    
    private static void OnIsVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if(bindable is Notification notification)
        {
            notification.RefreshVisibility();
        }
    }

    private static void OnFontScalingEnabledChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if(bindable is Notification notification && newValue is bool isFontScalingEnabled)
        {
            notification.LabelText.FontAutoScalingEnabled = isFontScalingEnabled;
        }
    }

    private static void OnDisplayValueChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if(bindable is Notification notification)
        {
            // For example, "5" stays "5", "12" becomes "9+", and "0" or "-3" become empty and hide
            // the badge; "new" is shown as is, and null becomes empty.
            string? newDisplayValue = newValue is string rawValue ?
                int.TryParse(rawValue, out int parsedValue)
                    ? ClampIntValue(parsedValue)
                    : rawValue
                : string.Empty;

            notification.LabelText.Text = newDisplayValue;
            notification.RefreshVisibility();
        }
    }

    private void RefreshVisibility()
    {
        // Writes the base property directly because this class's IsVisible is its own bindable
        // property, which holds the requested visibility rather than the actual one.
        base.IsVisible = this.IsVisible && CanNotificationBeDisplayed();
    }

    private static string ClampIntValue(int number)
    {
        return number switch
        {
            > MaximumValue => $"{MaximumValue}+",
            >= MinimumValue => number.ToString(),
            _ => string.Empty
        };
    }

    private bool CanNotificationBeDisplayed()
    {
        return !string.IsNullOrEmpty(LabelText.Text);
    }
}
