/*
 * Event carrying a list of organizer steps; subscribers receive the same list reference that was
 * set.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    using System.Collections.Generic;

    using Galmeria.Phoenix.Application.ApplicationCore;

    public class OrganizerChangedEvent:PhoenixEvent<OrganizerChangedEvent>
    {
        public IList<OrganizerStep> Steps { get; set; }
    }
}
