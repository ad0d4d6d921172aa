/*
 * Asynchronously collects one ConflictDecision for the connection conflicts of a session.
 */
using System.Threading.Tasks;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI.Support.ConnectDetect;

namespace Galmeria.Phoenix.CommonUI.Support.ConnectDetect
{
    public interface ISettingsDecisionCollector
    {
        Task<ConflictDecision> Collect(string sessionId, ConnectionConflicts conflicts);
    }
}
