/*
 * Event carrying the office client identifiers now selected; the property accepts any enumerable,
 * so consumers may receive a lazily evaluated sequence.
 */
#region
using System.Collections.Generic;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.Office;
#endregion

namespace Galmeria.Phoenix.GenieViews
{
    public class ClientsSelectionChangedEvent : PhoenixEvent<ClientsSelectionChangedEvent>
    {
        public IEnumerable<OfficeClientId> SelectedClients { get; set; }
    }
}
