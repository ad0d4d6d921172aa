/*
 * Requests notifications that are shown later, and closes them. Content is given either as a
 * resource key or as a resolver function; each form comes in one overload that takes an optional
 * Guid token and one that takes a notification name.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI
{
    public interface IDeferredNotificationService
    {
        void RequestDeferredNotification(IDictionary<string, Action> commands, string contentKey, Severity severity, Guid? notificationToken = default);

        void RequestDeferredNotification(IDictionary<string, Action> commands, Func<string> contentResolver, Severity severity, Guid? notificationToken = default);

        void RequestDeferredNotification(string notificationName, IDictionary<string, Action> commands, string contentKey, Severity severity);

        void RequestDeferredNotification(string notificationName, IDictionary<string, Action> commands, Func<string> contentResolver, Severity severity);

        /// <summary>
        /// Closes a deferred notification by view name.
        /// </summary>
        void CloseDeferredNotification(string viewName);

        /// <summary>
        /// Closes deferred notifications by token; params lets callers pass several tokens in one
        /// call.
        /// </summary>
        void CloseDeferredNotifications(params Guid[] notificationTokens);
    }
}
