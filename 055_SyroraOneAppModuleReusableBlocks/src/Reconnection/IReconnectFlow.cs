/*
 * Reconnect flow exits: close with whether connection returned, or open troubleshooting.
 */
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.ReusableBlocks.Core.Reconnection;

public interface IReconnectFlow
{
    Task Close(bool wasConnectionRestored);

    Task OpenTroubleshooting();
}
