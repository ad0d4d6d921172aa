/*
 * Registers a Notification subclass in DryIoc under the base Notification type, keyed by its model
 * type.
 */
using DryIoc;
using Syrora.OneApp.Lib.UI.Core.Notifications;

namespace Syrora.OneApp.Lib.UI.Notifications;

public static class RegistratorExtensions
{
    public static void RegisterNotification<TNotification, TModel>(this IRegistrator registrator)
        where TNotification : Notification<TModel>
        where TModel : INotificationModel
        => registrator.Register<Notification, TNotification>(serviceKey: typeof(TModel));
}
