using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// published when a requested notification's window has been rendered to the user (by the popup window action);
    /// names the notification's view.
    /// </summary>
    public class NotificationRenderedToUserEvent : PhoenixEvent<NotificationRenderedToUserEvent>
    {
        public string ViewName { get; set; }
    }
}
