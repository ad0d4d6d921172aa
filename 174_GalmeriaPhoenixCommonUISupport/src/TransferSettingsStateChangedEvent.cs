/*
 * Event carrying a new TransferSettings.TransferSettingsState value to subscribers of this event
 * type.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI.Support
{
    public class TransferSettingsStateChangedEvent : PhoenixEvent<TransferSettingsStateChangedEvent>
    {
        public TransferSettings.TransferSettingsState State { get; set; }
    }
}
