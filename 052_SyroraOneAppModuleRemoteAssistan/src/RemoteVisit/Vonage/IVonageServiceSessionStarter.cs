/*
 * Declares a session start attempt that also handles permissions and reports success.
 */
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Vonage;

public interface IVonageServiceSessionStarter
{
    Task<bool> TryStartSessionWithPermissionHandling();
}
