/*
 * Shows a vertical layout whose bindable command is forwarded to its TurnOnButton, so binding the
 * command sets what the button runs.
 */
using Bindables.Maui;
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Lib.UI.VisualLayer;
using Syrora.OneApp.Lib.UI.VisualLayer.DarkModeSupport;
using System.Windows.Input;

namespace Syrora.OneApp.Lib.UI.SharedViews;

public sealed partial class TurnBluetoothOnAndroidView : OneAppVerticalLayout
{
    /// <summary>
    /// Each change to this property runs OnTurnItOnCommandChanged, which copies the command onto
    /// the button.
    /// </summary>
    [BindableProperty(typeof(ICommand), OnPropertyChanged = nameof(OnTurnItOnCommandChanged))]
    public static readonly BindableProperty TurnItOnCommandProperty;

    public TurnBluetoothOnAndroidView()
    {
        InitializeComponent();
    }

    private static void OnTurnItOnCommandChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // A null new value is ignored, so clearing the property leaves the button's previous
        // command in place.
        if (bindable is TurnBluetoothOnAndroidView turnBluetoothOnAndroidView &&
            newValue is ICommand turnItOnCommand)
        {
            turnBluetoothOnAndroidView.TurnOnButton.Command = turnItOnCommand;
        }
    }
}
