using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.Notifications;

/// <summary>
/// Interaction logic for NotificationView.xaml
/// </summary>
public partial class NotificationView : PhoenixDialogBase
{
	public NotificationView()
	{
		// Loads the markup layout, which names this dialog mainDialog for bindings there.
		InitializeComponent();
	}
}
