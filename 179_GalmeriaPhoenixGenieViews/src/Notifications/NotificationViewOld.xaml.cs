using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.Notifications;

/// <summary>
/// Interaction logic for NotificationViewOld.xaml
/// </summary>
public partial class NotificationViewOld : PhoenixDialogBase
{
	public NotificationViewOld()
	{
		// Loads the markup layout, which names this dialog mainDialog for bindings there.
		InitializeComponent();
	}
}
