/*
 * Singleton module that receives every exported INotificationLifetimeManager as an array. It hands
 * that array, together with the module support, to the shared closing module base and adds no
 * behavior of its own.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support.Notifications;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Notifications;

[Export(typeof(IPhoenixModule), IsSingleton = true)]
public class NotificationsClosingModule : NotificationsClosingModuleBase
{
    [ImportingConstructor]
    public NotificationsClosingModule(
        INotificationLifetimeManager[] closeNotifications,
        IModuleSupport moduleSupport) :
        base(closeNotifications, moduleSupport)
    {
    }
}
