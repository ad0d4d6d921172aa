/*
 * Page whose constructor passes the injected view model to its base page, then builds the
 * XAML-defined controls.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.AboutTheApp.Core.Notifications;

namespace Syrora.OneApp.Module.AboutTheApp.UI.Notifications;

public partial class NotificationManagementView : OneAppContentPage
{
    public NotificationManagementView(NotificationManagementViewModel notificationManagementViewModel) : base(notificationManagementViewModel)
    {
        // Runs after the base constructor has received the view model.
        InitializeComponent();
    }
}
