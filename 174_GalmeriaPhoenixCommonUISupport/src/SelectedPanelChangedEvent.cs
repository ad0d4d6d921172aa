/*
 * Event whose only data is a panel name as a string.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    using Application.ApplicationCore;

    public class SelectedPanelChangedEvent: PhoenixEvent<SelectedPanelChangedEvent>
    {
        public string Panel { get; set; }
    }
}
