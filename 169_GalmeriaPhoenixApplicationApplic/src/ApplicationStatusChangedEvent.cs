/*
 * Event carrying an ApplicationStatus value together with an Exception that may accompany that
 * status.
 */
using System;

namespace Galmeria.Phoenix.Application.ApplicationCore
{
    public class ApplicationStatusChangedEvent : PhoenixEvent<ApplicationStatusChangedEvent>
    {
        public ApplicationStatus Status { get; set; }
        public Exception Exception { get; set; }
    }
}
