/*
 * Sends a localized on-hold chat message to the HCP and then writes a debug log entry. The
 * constructor stores the injected logger, messenger and localizer. NotifyHcp looks up the text by
 * key, passes it to the text chat messenger, and logs only after SendMessage returns.
 */
using System.Text;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication;
using Syrora.OneApp.Lib.UI.Translations.Contracts;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared
{
    public sealed class HcpNotificationAboutCallReceivedAboutCallReceivedService : IHcpNotificationAboutCallReceivedService
    {
        private readonly IAppLogger<HcpNotificationAboutCallReceivedAboutCallReceivedService> logger;
        private readonly ITextChatMessenger textChatMessenger;
        private readonly ILocalizer localizer;

        public HcpNotificationAboutCallReceivedAboutCallReceivedService(IAppLogger<HcpNotificationAboutCallReceivedAboutCallReceivedService> logger, ITextChatMessenger textChatMessenger, ILocalizer localizer)
        {
            this.logger = logger;
            this.textChatMessenger = textChatMessenger;
            this.localizer = localizer;
        }
        

        public void NotifyHcp()
        {
            // The text is looked up by key on every call rather than cached in the constructor.
            textChatMessenger.SendMessage(localizer.GetString("RemoteAssistance_ChatMessages_OnHold"));
            ((IAppLogger)logger).Debug("Warning about being on hold send to HCP", 
                nameof(NotifyHcp));
        }
    }
}
