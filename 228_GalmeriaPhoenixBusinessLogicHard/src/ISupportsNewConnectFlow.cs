/*
 * One-way WCF notifications, so the caller gets no reply, for preparing for and finishing a
 * connect flow.
 */
using System.ServiceModel;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    [ServiceContract]
    public interface ISupportsNewConnectFlow
    {
        [OperationContract(IsOneWay = true)]
        void PrepareForConnectFlow();

        [OperationContract(IsOneWay = true)]
        void ConnectFlowFinished();
    }
}
