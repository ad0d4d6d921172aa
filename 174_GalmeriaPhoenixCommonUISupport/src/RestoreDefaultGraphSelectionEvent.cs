/*
 * Event whose only data is a context string for the graph selection.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    using Application.ApplicationCore;

    public class RestoreDefaultGraphSelectionEvent : PhoenixEvent<RestoreDefaultGraphSelectionEvent>
    {
        public string Context { get; set; }
    }
}
