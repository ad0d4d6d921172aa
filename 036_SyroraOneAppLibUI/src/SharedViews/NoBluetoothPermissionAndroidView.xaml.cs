/*
 * Declares a view with two bindable properties and passes each command assigned to its settings
 * command property on to its settings button.
 */
using Bindables.Maui;
using Microsoft.Maui.Controls;
using ICommand = System.Windows.Input.ICommand;

namespace Syrora.OneApp.Lib.UI.SharedViews;

public sealed partial class NoBluetoothPermissionAndroidView
{
  [BindableProperty(typeof(bool))]
  public static readonly BindableProperty GoToSettingsOptionsProperty;

  [BindableProperty(typeof(ICommand), OnPropertyChanged = nameof(OnOpenSettingsCommandChanged))]
  public static readonly BindableProperty OpenSettingsCommandProperty;

  /// <summary>
  /// A null or non-command new value is ignored, so the button keeps whatever command it already
  /// had.
  /// </summary>
  private static void OnOpenSettingsCommandChanged(BindableObject bindable, object oldValue, object newValue) {
    if (bindable is NoBluetoothPermissionAndroidView view && newValue is ICommand command) {
      view.OpenSettingsButton.Command = command;
    }
  }

  public NoBluetoothPermissionAndroidView() {
    InitializeComponent();
  }
}
