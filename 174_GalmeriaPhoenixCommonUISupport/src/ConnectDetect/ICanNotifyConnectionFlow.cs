/*
 * Asynchronously announces the start of a session's connection flow, with connect info for each
 * side, and the end of that flow.
 */
using System.Threading.Tasks;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;


namespace Galmeria.Phoenix.CommonUI.Support.ConnectDetect
{
    public interface ICanNotifyConnectionFlow
    {
        Task NotifyConnectionFlowStarted(string fittingSessionId, Sideable<ConnectInfo> info);

        Task NotifyConnectionFlowEnded(string fittingSessionId);
    }
}
