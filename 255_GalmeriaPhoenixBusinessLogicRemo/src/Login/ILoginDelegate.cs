/*
 * Contract for starting a log-on identified by a caller-chosen request id.
 */
using System;
using System.Threading.Tasks;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.Login
{
    public interface ILoginDelegate
    {
        Task LogOnWithRequestId(Guid requestId);
    }
}
