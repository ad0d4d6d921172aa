/*
 * Event payload carrying the new IsInQuickTools state after it changes.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.GenieViews
{
    public class IsInQuickToolsChangedEvent: PhoenixEvent<IsInQuickToolsChangedEvent>
    {
        public bool IsInQuickTools { get; set; }
    }
}
