using System.ServiceModel;

namespace Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingManager
{
    /// <summary>
    /// Runs the core-dump flow of a connected fitting session (written from its caller, the facade's core-dump logging module).
    /// </summary>
    [ServiceContract]
    public interface ICoreDumpFlowProcessor
    {
        [OperationContract(IsOneWay = true)]
        void StartCoreDumpFlow(string fittingSessionId);
    }
}
