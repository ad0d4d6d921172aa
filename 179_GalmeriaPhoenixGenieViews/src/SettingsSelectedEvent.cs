/*
 * Event payload carrying the chosen SettingSelection values, wrapped in Sideable.
 */
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.GenieViews
{
    public class SettingsSelectedEvent: PhoenixEvent<SettingsSelectedEvent>
    {
        public Sideable<SettingSelection> SelectedSettings { get; set; }
    }
}
