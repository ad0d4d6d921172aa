/*
 * A scrolling view that exposes a bindable Command and hands each new command to its
 * updateAppButton, so a binding on the view drives that button.
 */
using System.Windows.Input;

namespace Syrora.OneApp.Module.RemoteControl.UI.Views;

public partial class IncompatibleUtlServicesView : ScrollView
{
	/// <summary>
	/// Setting this property, directly or by binding, runs OnCommandChanged, which copies the value
	/// onto the button.
	/// </summary>
	public static readonly BindableProperty CommandProperty = BindableProperty.Create(
		nameof(Command),
		typeof(ICommand),
		typeof(IncompatibleUtlServicesView), propertyChanged: OnCommandChanged);

	public ICommand Command
	{
		get => (ICommand)GetValue(CommandProperty);
		set => SetValue(CommandProperty, value);
	}

	public IncompatibleUtlServicesView()
	{
		InitializeComponent();
	}

    private static void OnCommandChanged(BindableObject bindable, object oldvalue, object newValue)
    {
		if (bindable is IncompatibleUtlServicesView element &&
			newValue is ICommand command)
		{
			element.updateAppButton.Command = command;
		}
	}
}
