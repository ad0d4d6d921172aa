/*
 * A scroll view that forwards a bindable command to its settings button; the Bindables attribute
 * generates the Command property, and each change calls OnCommandChanged to assign it.
 */
using Bindables.Maui;
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Microsoft.Maui.Controls;
using System.Windows.Input;

namespace Syrora.OneApp.Module.RemoteControl.UI.Views;

public partial class GoToPairingFlowView : ScrollView
{
    [BindableProperty(typeof(ICommand), OnPropertyChanged = nameof(OnCommandChanged))]
    public static readonly BindableProperty CommandProperty;

    public GoToPairingFlowView()
    {
        InitializeComponent();
    }

    private static void OnCommandChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // A null new value fails this check, so the button keeps its previous command.
        if(bindable is GoToPairingFlowView view && newValue is ICommand command)
        {
            view.settingsButton.Command = command;
        }
    }
}
