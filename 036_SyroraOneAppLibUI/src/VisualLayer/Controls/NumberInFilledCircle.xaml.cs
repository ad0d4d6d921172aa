/*
 * Shows a step number as an image: when OrderNumber changes, the handler builds an image name from
 * it and passes that name to the theme helper.
 */
using Bindables.Maui;
using Syrora.OneApp.Lib.UI.VisualLayer.DarkModeSupport;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

public sealed partial class NumberInFilledCircle : ContentView
{
    [BindableProperty(typeof(string), OnPropertyChanged = nameof(OnNumberPropertyChanged))]
    public static readonly BindableProperty OrderNumberProperty;

    public NumberInFilledCircle()
    {
        InitializeComponent();
    }

    private static void OnNumberPropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
    {
        // A null or non-string value leaves the current image unchanged.
        if (bindable is NumberInFilledCircle selfReference && newValue is string number)
        {
            // For example, "3" becomes "display_stepper_3_SVG".
            DarkThemeSupport.SetAppThemeImage(selfReference.number, $"display_stepper_{number}_SVG");
        }
    }
}
