/*
 * Single-method contract for notifying the HCP; implementations choose the message and the
 * channel.
 */
namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared
{
    public interface IHcpNotificationAboutCallReceivedService
    {
        void NotifyHcp();
    }
}
