/*
 * WCF service contract that takes the stored and new session data either synchronously, or
 * asynchronously with commit settings under the explicit operation name ProcessAsync.
 */
#nullable enable
using System.ServiceModel;
using System.Threading.Tasks;

namespace Galmeria.Phoenix.BusinessLogic.SessionStorage;

[ServiceContract]
public interface ISaveSessionPipeline
{
    [OperationContract]
    void Process(SessionData storedSessionData, SessionData newSessionData);

    [OperationContract(Name = "ProcessAsync")]
    Task ProcessAsync(SessionData storedSessionData, SessionData newSessionData, CommitSessionDataTransactionSettings commitSettings);
}
