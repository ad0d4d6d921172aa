/*
 * Carries a request to show a notification view as a PhoenixEvent payload, with optional modality,
 * host name and callback.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI.Core
{
    using System;

    public class NotificationRequestedEvent : PhoenixEvent<NotificationRequestedEvent>
    {
        /// <summary>
        /// Defaults to true, so a publisher must set it false to opt out.
        /// </summary>
        public bool CenterToMainAppWindow { get; set; } = true;
        public IView NotificationView { get; set; }
        public Action Callback { get; set; }
        public bool IsModal { get; set; }
        public string HostName { get; set; }
    }
}
