using System.Collections.Generic;
using Galmeria.Phoenix.GenieViews.ClientList;

namespace Galmeria.Phoenix.GenieViews.ImportClients
{
    /// <summary>
    /// Tree source for the import dialog; top-level items are the clients read from the import file,
    /// their migration errors are the children shown when a client is expanded.
    /// </summary>
    public class ImportClientSource : TreeSource<ClientData>
    {
        public ImportClientSource() : base(new List<ClientData>())
        {
        }
    }
}
