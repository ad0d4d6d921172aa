/*
 * Callback reporting whether the log-on request with this id succeeded.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager
{
    public interface IRemoteAssistanceCloudLogOnCallbacks
    {
        void LogOnRequestCompleted(Guid requestId, bool isSuccessful);
    }
}
