using System;

namespace Galmeria.Phoenix.ApplicationService.UsageLoggingService
{
    /*
     * We want to attach a session id to events. We do not want to expose all of
     * ApplicationUsageLogging to all services.
     */
    public interface IUsageLoggingSessionProvider
    {
        /// <summary>
        /// Lets events receive a session id through UsageLoggingEventBase.AttachSession without
        /// handing them the whole logging service.
        /// </summary>
        Guid SessionId { get; }
    }
}
