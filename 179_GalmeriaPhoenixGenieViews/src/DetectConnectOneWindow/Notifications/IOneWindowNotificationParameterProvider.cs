/*
 * Adds format arguments, taken from the instrument, to a notification's message.
 */
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications
{
    public interface IOneWindowNotificationParameterProvider : IOneWindowNotification
    {
        object[] GetParameters(IInstrumentData instrumentData);
    }
}
