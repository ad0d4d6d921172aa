/*
 * Single save step that receives the stored and processed session data, either synchronously or
 * asynchronously with commit settings.
 */
#nullable enable
using System.ServiceModel;
using System.Threading.Tasks;

namespace Galmeria.Phoenix.BusinessLogic.SessionStorage;

public interface ISaveSessionPipelineItem
{
    void Process(SessionData storedSessionData, SessionData processedSessionData);

    Task ProcessAsync(SessionData storedSessionData, SessionData processedSessionData, CommitSessionDataTransactionSettings commitSettings);
}
