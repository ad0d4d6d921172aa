/*
 * Event published when a client migration finishes, carrying the identifiers of the clients that
 * were migrated.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.Office;

namespace Galmeria.Phoenix.GenieViews
{
    public class ClientsMigrationFinished : PhoenixEvent<ClientsMigrationFinished>
    {
        public IEnumerable<OfficeClientId> MigratedClients { get; set; }
    }
}
