/*
 * Requests, closes and queries notifications. Content is given as a resource key or as a resolver
 * function, together with commands, a severity, and optionally a notification name or a Guid
 * token, which CloseNotification, CloseNotifications and IsNotificationOpened then take.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI
{
    public interface INotificationService
    {
        void RequestNotification(IDictionary<string, Action> commands, string contentKey, Severity severity, Guid? notificationToken = default);

        // The resolver parameters are named content, as 174's DemoManagerModuleBase passes them (content: ...)
        void RequestNotification(IDictionary<string, Action> commands, Func<string> content, Severity severity, Guid? notificationToken = default);

        /// <summary>
        /// A call with a name, commands, a key and a severity but no token binds here rather than
        /// to the next overload, because C# prefers the candidate that needs no omitted optional
        /// arguments.
        /// </summary>
        void RequestNotification(string notificationName, IDictionary<string, Action> commands, string contentKey, Severity severity);

        void RequestNotification(string notificationName, IDictionary<string, Action> commands, string contentKey, Severity severity, Guid? notificationToken = default);

        void RequestNotification(string notificationName, IDictionary<string, Action> commands, Func<string> content, Severity severity);

        void CloseNotification(string viewName);

        void CloseNotifications(params Guid[] notificationTokens);

        bool IsNotificationOpened(Guid notificationToken);

        /// <summary>
        /// Sets the comparison used to order notifications; it compares plain objects.
        /// </summary>
        void SetNotificationSortComparison(Comparison<object> sortComparison);
    }
}
