/*
 * Lays out a view whose bindable open-settings command, whenever it changes, is copied onto the
 * OpenSettingsButton defined in its markup.
 */
using System.Windows.Input;
using Bindables.Maui;
using Syrora.OneApp.Lib.UI.VisualLayer;

namespace Syrora.OneApp.Lib.UI.SharedViews;

[XamlCompilation(XamlCompilationOptions.Compile)]
public sealed partial class NoBluetoothPermissionIosView : OneAppVerticalLayout
{
    /// <summary>
    /// The attribute routes every change of this property to OnOpenSettingsCommandChanged.
    /// </summary>
    [BindableProperty(typeof(ICommand), OnPropertyChanged = nameof(OnOpenSettingsCommandChanged))]
    public static readonly BindableProperty OpenSettingsCommandProperty;

    public NoBluetoothPermissionIosView()
    {
        InitializeComponent();
    }

    private static void OnOpenSettingsCommandChanged(BindableObject bindable, object? oldValue, object? newValue)
    {
        // A null new value fails the pattern match, so the button keeps its previous command.
        if (bindable is NoBluetoothPermissionIosView view && newValue is ICommand command)
            view.OpenSettingsButton.Command = command;
    }
}
